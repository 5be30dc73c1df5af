// Stand-in for the game's stage server and score server (not shipped): the editor's PuzzleServer.php (Base64 of JSON)
// and the game's ScoreServer.php (Crypto3DES of JSON), both checked by the MD5 hash the clients write, data kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

public sealed class GameServer : IDisposable
{
	// The placeholders PuzzleObject.MD5_CRYPTO and ClientObject.MD5_CLIENT_CRYPTO; ReturnCode's values.
	const string StageHash = "[[[<(#*~THIS_IS_HASH_MD5~*#)>]]]";
	const string ClientHash = "[[#<(#*~CLIENT_HASH_MD5*#)>#]]";
	const int SUCCESS = 1, WRONG_USER = 2, ERROR_MESSAGE = 3;
	/// <summary>Gold a user gets for registering a friend's install coupon, and the friend for each registration.</summary>
	public const uint CouponGold = 1000;

	readonly HttpListener _listener = new HttpListener();
	readonly object _gate = new object();
	Thread _thread;
	readonly DateTime _started = DateTime.Now;

	// stage server
	readonly List<KeyValuePair<string, string>> _accounts;
	readonly List<Hashtable> _groups = new List<Hashtable>(), _stages = new List<Hashtable>(), _results = new List<Hashtable>();
	uint _lastStageNo, _lastResultNo;

	// score server
	readonly Dictionary<uint, Hashtable> _users = new Dictionary<uint, Hashtable>();
	readonly Dictionary<string, Hashtable> _scores = new Dictionary<string, Hashtable>();	// best per "user/serial"
	readonly HashSet<uint> _hallOfFame = new HashSet<uint>();
	readonly Dictionary<uint, string> _couponOf = new Dictionary<uint, string>();			// publisher -> serial
	readonly Dictionary<string, uint> _couponOwner = new Dictionary<string, uint>();		// serial -> publisher
	readonly Dictionary<uint, string> _registered = new Dictionary<uint, string>();		// user -> serial registered
	readonly Dictionary<uint, uint> _unpaidFriends = new Dictionary<uint, uint>();		// publisher -> registrations not yet paid
	uint _lastUserNo;

	public int Port { get; }
	public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }
	/// <summary>One line per request when set.</summary>
	public TextWriter Log;
	public int UserCount { get { lock (_gate) return _users.Count; } }
	public int StageCount { get { lock (_gate) return _stages.Count; } }
	public int ResultCount { get { lock (_gate) return _results.Count; } }
	public int ScoreCount { get { lock (_gate) return _scores.Count; } }
	/// <summary>The best score a client user sent for a stage (0 when none).</summary>
	public uint BestScore(uint clientUserNo, string serialNo) { lock (_gate) { Hashtable s; return _scores.TryGetValue(clientUserNo + "/" + serialNo, out s) ? U(s, "Score") : 0; } }

	/// <summary>Port 0 picks a free port.</summary>
	public GameServer(int port, IEnumerable<KeyValuePair<string, string>> accounts, IEnumerable<string> groups)
	{
		if (port == 0)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		Port = port;
		_accounts = accounts.ToList();
		foreach (string title in groups)
			_groups.Add(new Hashtable { { "PuzzleGroupNo", (uint)_groups.Count + 1 }, { "OrderNo", (uint)_groups.Count + 1 },
				{ "CreatedTime", Time(_started) }, { "Title", title }, { "Owner", "" }, { "Description", "" }, { "Enabled", 1 } });
		_listener.Prefixes.Add(BaseUrl + "/");
	}

	public void Start()
	{
		_listener.Start();
		_thread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
		_thread.Start();
	}

	public void Dispose()
	{
		if (_listener.IsListening) _listener.Stop();
		_listener.Close();
	}

	void Loop()
	{
		while (true)
		{
			HttpListenerContext ctx;
			try { ctx = _listener.GetContext(); }
			catch (Exception) { return; }	// stopped
			try { Serve(ctx); }
			catch (Exception e) { if (Log != null) Log.WriteLine("GameServer: " + e.Message); }
		}
	}

	void Serve(HttpListenerContext ctx)
	{
		string body;
		using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
		string path = ctx.Request.Url.AbsolutePath, reply = null;
		lock (_gate)
		{
			if (path.EndsWith("/ScoreServer.php"))
			{
				Hashtable answer = Process(() => Crypto3DES.Decrypt3DES(body.Trim()), ClientHash, ScoreAction, false);
				reply = Crypto3DES.Encrypt3DES(MiniJSON.JsonEncode(answer));
			}
			else if (path.EndsWith("/PuzzleServer.php"))
			{
				Hashtable answer = Process(() => Encoding.UTF8.GetString(Convert.FromBase64String(body.Trim())), StageHash, StageAction, true);
				reply = Convert.ToBase64String(Encoding.UTF8.GetBytes(MiniJSON.JsonEncode(answer)));
			}
		}
		byte[] bytes = Encoding.UTF8.GetBytes(reply ?? "Not found");
		ctx.Response.StatusCode = reply == null ? 404 : 200;
		ctx.Response.ContentType = "text/plain; charset=utf-8";
		ctx.Response.ContentLength64 = bytes.Length;
		ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
		ctx.Response.Close();
	}

	/// <summary>Unwraps the body, checks the hash (MD5 of the JSON with the placeholder in its place) and runs the action.</summary>
	Hashtable Process(Func<string> unwrap, string placeholder, Func<string, Hashtable, Hashtable> act, bool stage)
	{
		string action = "?";
		Hashtable answer;
		try
		{
			string json = unwrap();
			Hashtable req = MiniJSON.JsonDecode(json) as Hashtable;
			if (req == null) throw new InvalidOperationException("Wrong packet.");
			action = Convert.ToString(req["Action"]);
			string hash = Convert.ToString(req["Hash"]);
			if (string.IsNullOrEmpty(hash) || MD5(json.Replace(hash, placeholder)) != hash) throw new InvalidOperationException("Wrong hash.");
			answer = act(action, req);
		}
		catch (Exception e)
		{
			answer = new Hashtable { { "Result", ERROR_MESSAGE }, { "Message", e.Message } };
		}
		if (Log != null) Log.WriteLine((stage ? "PuzzleServer " : "ScoreServer ") + action + " -> " + answer["Result"] + (answer.ContainsKey("Message") ? " " + answer["Message"] : ""));
		return answer;
	}

	#region Stage server (editor)
	Hashtable StageAction(string action, Hashtable req)
	{
		Hashtable user = req["User"] as Hashtable;
		string id = user == null ? null : Convert.ToString(user["ID"]);
		int index = _accounts.FindIndex(a => a.Key == id && user != null && a.Value == Convert.ToString(user["Password"]));
		if (index < 0) return new Hashtable { { "Result", WRONG_USER } };

		switch (action)
		{
			case "LoginWatchMender":
				return Ok(new Hashtable { { "UserNo", (uint)index + 1 }, { "ID", id }, { "Password", _accounts[index].Value },
					{ "Permission", 1 }, { "UniqID", Guid.NewGuid().ToString("N") }, { "Description", "" } });
			case "LoadPuzzleGroupList":
				foreach (Hashtable g in _groups) g["CountOfGroupNo"] = _stages.Count(s => U(s, "PuzzleGroupNo") == U(g, "PuzzleGroupNo"));
				return Ok(List(_groups));
			case "LoadPuzzleStageList":
			{
				uint groupNo = U(req, "PuzzleGroupNo");
				Hashtable ht = List(_stages.Where(s => U(s, "PuzzleGroupNo") == groupNo).OrderBy(s => U(s, "OrderNo")), "Contents");
				ht["PuzzleGroupNo"] = groupNo;
				return Ok(ht);
			}
			case "LoadPuzzleStage":
				return Ok(Find(_stages, "PuzzleStageNo", U(req, "PuzzleStageNo"), "Stage"));
			case "SavePuzzleStage":
			{
				Hashtable stage = Fields(req);
				uint groupNo = U(req, "PuzzleGroupNo"), stageNo = U(req, "PuzzleStageNo");
				Find(_groups, "PuzzleGroupNo", groupNo, "Group");
				uint order = (uint)_stages.Count(s => U(s, "PuzzleGroupNo") == groupNo) + 1;
				if (stageNo == 0)	// new stage
				{
					stage["PuzzleStageNo"] = stageNo = ++_lastStageNo;
					stage["CreatedTime"] = Time(DateTime.Now);
					stage["OrderNo"] = order;
					_stages.Add(stage);
				}
				else				// overwrite (also Rename)
				{
					Hashtable old = Find(_stages, "PuzzleStageNo", stageNo, "Stage");
					stage["CreatedTime"] = old["CreatedTime"];
					stage["OrderNo"] = U(old, "PuzzleGroupNo") == groupNo ? old["OrderNo"] : order;
					_stages[_stages.IndexOf(old)] = stage;
				}
				return Ok(stage);
			}
			case "DeletePuzzleStage":
			{
				Hashtable old = Find(_stages, "PuzzleStageNo", U(req, "PuzzleStageNo"), "Stage");
				_stages.Remove(old);
				_results.RemoveAll(r => U(r, "PuzzleStageNo") == U(old, "PuzzleStageNo"));
				return Ok(Without(old, "Contents"));
			}
			case "SavePuzzleResult":
			{
				Hashtable result = Fields(req);
				result["PuzzleResultNo"] = ++_lastResultNo;
				_results.Add(result);
				return Ok(result);
			}
			case "LoadPuzzleResultList":
			{
				uint stageNo = U(req, "PuzzleStageNo");
				Hashtable ht = List(_results.Where(r => U(r, "PuzzleStageNo") == stageNo), "Objects", "Scrolls");
				ht["PuzzleStageNo"] = stageNo;
				return Ok(ht);
			}
			case "LoadPuzzleResult":
				return Ok(Find(_results, "PuzzleResultNo", U(req, "PuzzleResultNo"), "Result"));
		}
		throw new InvalidOperationException("Unknown action " + action + ".");
	}
	#endregion

	#region Score server (game)
	Hashtable ScoreAction(string action, Hashtable req)
	{
		uint no = U(req, req.ContainsKey("UserNo") ? "UserNo" : "ClientUserNo");
		switch (action)
		{
			case "SaveClientUser":
			{
				Hashtable user;
				string id = Convert.ToString(req["ID"]).Trim();
				if (!_users.TryGetValue(no, out user))	// new user (or one this server does not know)
				{
					no = ++_lastUserNo;
					user = _users[no] = new Hashtable { { "ClientUserNo", no }, { "CreatedTime", Time(DateTime.UtcNow) }, { "UsedInstallCoupon", false } };
					user["ID"] = id.Length == 0 ? "Guest" + no : id;
				}
				else if (id.Length != 0) user["ID"] = id;
				user["DeviceID"] = Convert.ToString(req["DeviceID"]);
				user["Resolution"] = Convert.ToString(req["Resolution"]);
				user["IsFullVersion"] = Convert.ToBoolean(req["IsFullVersion"]);
				return Ok(user);
			}
			case "SaveClientScore":
			{
				User(no);
				string serial = Convert.ToString(req["SerialNo"]);
				if (serial.Trim().Length == 0) throw new InvalidOperationException("No SerialNo.");
				Hashtable best;
				if (!_scores.TryGetValue(no + "/" + serial, out best) || U(best, "Score") <= U(req, "Score"))
					_scores[no + "/" + serial] = new Hashtable { { "ClientUserNo", no }, { "SlotNo", U(req, "SlotNo") }, { "SerialNo", serial },
						{ "PlayTime", Convert.ToSingle(req["PlayTime"]) }, { "Score", U(req, "Score") }, { "ModifiedTime", Convert.ToString(req["ModifiedTime"]) } };
				if (Convert.ToBoolean(req["IsHallOfFame"])) _hallOfFame.Add(no);
				return ScoreOf(no, serial);
			}
			case "LoadClientScore":
				return ScoreOf(no, Convert.ToString(req["SerialNo"]));
			case "LoadClientHighScoreBySerialNo":
			{
				string serial = Convert.ToString(req["SerialNo"]);
				Hashtable top = _scores.Values.Where(s => (string)s["SerialNo"] == serial)
					.OrderByDescending(s => U(s, "Score")).ThenBy(s => (string)s["ModifiedTime"]).FirstOrDefault();
				return Ok(new Hashtable { { "ID", top == null ? "" : _users[U(top, "ClientUserNo")]["ID"] }, { "Score", top == null ? 0 : top["Score"] },
					{ "SerialNo", serial }, { "PlayTime", top == null ? 0f : top["PlayTime"] } });
			}
			case "LoadClientTotalRanking":
			{
				User(no);
				List<Hashtable> ranking = Ranking(null);
				Hashtable mine = ranking.FirstOrDefault(r => U(r, "ClientUserNo") == no);
				return Ok(mine ?? new Hashtable { { "ClientUserNo", no }, { "ID", _users[no]["ID"] }, { "SlotNo", 0 }, { "Score", 0 },
					{ "ModifiedTime", Time(DateTime.UtcNow) }, { "TotalRanking", 0 } });
			}
			case "LoadClientTotalScoreRankingList":
			case "LoadHallOfFameRankingList":
			{
				List<Hashtable> ranking = Ranking(action == "LoadHallOfFameRankingList" ? _hallOfFame : null);
				uint offset = U(req, "Offset"), page = U(req, "PageNum") == 0 ? 10 : U(req, "PageNum");
				Hashtable ht = List(ranking.Skip((int)offset).Take((int)page));
				ht["Offset"] = offset;
				ht["PageNum"] = page;
				ht["TotalCount"] = ranking.Count;
				return Ok(ht);
			}
			case "PublishInstallCoupon":
			{
				User(no);
				string serial;
				if (!_couponOf.TryGetValue(no, out serial))
				{
					do serial = string.Join("-", Enumerable.Range(0, 4).Select(i => RandomNumberGenerator.GetHexString(4, true)));
					while (_couponOwner.ContainsKey(serial));
					_couponOf[no] = serial;
					_couponOwner[serial] = no;
				}
				return Ok(new Hashtable { { "UserNo", no }, { "Serial", serial } });
			}
			case "ReceivePublishInstallCoupon":
			{
				User(no);
				uint friends;
				_unpaidFriends.TryGetValue(no, out friends);
				_unpaidFriends[no] = 0;
				return Ok(new Hashtable { { "UserNo", no }, { "TotalGold", friends * CouponGold }, { "ReceivedCouponCount", friends } });
			}
			case "ValidateInstallCoupon":
			case "ReceiveInstallCoupon":
			{
				Hashtable user = User(no);
				string serial = Convert.ToString(req["Serial"]).Trim();
				uint owner;
				bool known = _couponOwner.TryGetValue(serial, out owner) && owner != no;
				// State 0: registered, 1: this user already registered a coupon, 2: unknown serial or the user's own
				int state = _registered.ContainsKey(no) ? 1 : known ? 0 : 2;
				if (action == "ValidateInstallCoupon")
					return Ok(new Hashtable { { "UserNo", no }, { "Serial", serial }, { "IsValidated", state == 0 } });
				if (state == 0)
				{
					_registered[no] = serial;
					user["UsedInstallCoupon"] = true;
					uint friends;
					_unpaidFriends.TryGetValue(owner, out friends);
					_unpaidFriends[owner] = friends + 1;
				}
				return Ok(new Hashtable { { "UserNo", no }, { "Serial", serial }, { "ReceivedGold", state == 0 ? CouponGold : 0 }, { "State", state } });
			}
		}
		throw new InvalidOperationException("Unknown action " + action + ".");
	}

	Hashtable User(uint no)
	{
		Hashtable user;
		if (!_users.TryGetValue(no, out user)) throw new InvalidOperationException("Unknown client user " + no + ".");
		return user;
	}

	/// <summary>The user's best on a stage with its rank there, and the user's total with its rank (ClientScore's fields).</summary>
	Hashtable ScoreOf(uint no, string serial)
	{
		Hashtable best, ht;
		if (_scores.TryGetValue(no + "/" + serial, out best))
		{
			ht = (Hashtable)best.Clone();
			ht["Ranking"] = 1 + _scores.Values.Count(s => (string)s["SerialNo"] == serial && U(s, "Score") > U(best, "Score"));
		}
		else
			ht = new Hashtable { { "ClientUserNo", no }, { "SlotNo", 0 }, { "SerialNo", serial }, { "PlayTime", 0f }, { "Score", 0 },
				{ "ModifiedTime", Time(DateTime.UtcNow) }, { "Ranking", 0 } };
		Hashtable mine = Ranking(null).FirstOrDefault(r => U(r, "ClientUserNo") == no);
		ht["TotalScore"] = mine == null ? 0 : mine["Score"];
		ht["TotalRanking"] = mine == null ? 0 : mine["TotalRanking"];
		ht["IsHallOfFame"] = _hallOfFame.Contains(no);
		return Ok(ht);
	}

	/// <summary>Users with saved scores (or only those of <paramref name="only"/>), best total first, as ClientTotalScore's fields.</summary>
	List<Hashtable> Ranking(HashSet<uint> only)
	{
		List<Hashtable> list = _scores.Values.GroupBy(s => U(s, "ClientUserNo")).Where(g => only == null || only.Contains(g.Key))
			.Select(g => new Hashtable { { "ClientUserNo", g.Key }, { "ID", _users[g.Key]["ID"] }, { "SlotNo", 0 },
				{ "Score", (uint)g.Sum(s => U(s, "Score")) }, { "ModifiedTime", g.Max(s => (string)s["ModifiedTime"]) } })
			.OrderByDescending(t => U(t, "Score")).ThenBy(t => U(t, "ClientUserNo")).ToList();
		foreach (Hashtable t in list) t["TotalRanking"] = 1 + list.Count(o => U(o, "Score") > U(t, "Score"));
		return list;
	}
	#endregion

	#region helpers
	static uint U(Hashtable ht, string key) { return ht[key] == null ? 0 : Convert.ToUInt32(ht[key]); }
	static string Time(DateTime t) { return t.ToString("yyyy'-'MM'-'dd HH':'mm':'ss"); }

	static Hashtable Ok(Hashtable fields)
	{
		Hashtable ht = (Hashtable)fields.Clone();
		ht["Result"] = SUCCESS;
		return ht;
	}

	/// <summary>The request's own fields (without Action, Hash and User).</summary>
	static Hashtable Fields(Hashtable req) { return Without(req, "Action", "Hash", "User"); }

	static Hashtable Without(Hashtable ht, params string[] keys)
	{
		Hashtable copy = (Hashtable)ht.Clone();
		foreach (string key in keys) copy.Remove(key);
		return copy;
	}

	/// <summary>"Count" and "L0".."Ln" as the clients' list classes read them.</summary>
	static Hashtable List(IEnumerable<Hashtable> items, params string[] leaveOut)
	{
		Hashtable ht = new Hashtable();
		int count = 0;
		foreach (Hashtable item in items) ht["L" + count++] = Without(item, leaveOut);
		ht["Count"] = count;
		return ht;
	}

	static Hashtable Find(List<Hashtable> list, string key, uint no, string what)
	{
		Hashtable found = list.FirstOrDefault(h => U(h, key) == no);
		if (found == null) throw new InvalidOperationException(what + " " + no + " not found.");
		return found;
	}

	static string MD5(string text) { return Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(text))); }
	#endregion
}
