// Stand-in for the game's stage server and score server (not shipped): command line of the GameServer program.
using System;
using System.Collections.Generic;
using System.Threading;

static class Program
{
	/// <summary>GameServer [--port N] [--account ID:PASSWORD]... [--group NAME]...; accounts also from GAMESERVER_ACCOUNTS="id:pw,id2:pw2".</summary>
	static int Main(string[] args)
	{
		int port = 8765;
		List<KeyValuePair<string, string>> accounts = new List<KeyValuePair<string, string>>();
		List<string> groups = new List<string>();
		string env = Environment.GetEnvironmentVariable("GAMESERVER_ACCOUNTS");
		if (!string.IsNullOrEmpty(env))
			foreach (string pair in env.Split(',', StringSplitOptions.RemoveEmptyEntries)) AddAccount(accounts, pair.Trim());
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--port": port = int.Parse(args[i + 1]); break;
				case "--account": AddAccount(accounts, args[i + 1]); break;
				case "--group": groups.Add(args[i + 1]); break;
				default: Console.Error.WriteLine("Unknown option " + args[i]); return 2;
			}
		}
		if (args.Length % 2 != 0) { Console.Error.WriteLine("Usage: GameServer [--port N] [--account ID:PASSWORD]... [--group NAME]..."); return 2; }
		if (groups.Count == 0) groups.Add("Lobby");

		GameServer server = new GameServer(port, accounts, groups) { Log = Console.Out };
		server.Start();
		Console.WriteLine("GameServer listening on " + server.BaseUrl);
		Thread.Sleep(Timeout.Infinite);
		return 0;
	}

	static void AddAccount(List<KeyValuePair<string, string>> accounts, string pair)
	{
		int colon = pair.IndexOf(':');
		if (colon <= 0) throw new ArgumentException("An account is ID:PASSWORD, not " + pair);
		accounts.Add(new KeyValuePair<string, string>(pair.Substring(0, colon), pair.Substring(colon + 1)));
	}
}
