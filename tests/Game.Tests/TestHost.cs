extern alias server;
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;

// Runs the example host as the user runs it, against one server stand-in started for the whole test run.
public static class TestHost
{
    /// <summary>
    /// Started once, on first use of TestHost, and shared by every test in the run.
    /// </summary>
    public static readonly server::GameServer Server = StartServer();

    static server::GameServer StartServer()
    {
        // admin / secret is the pair the editor tests log in with, and Lobby is the floor they
        // save to.
        var s = new server::GameServer(0, new[] { new System.Collections.Generic.KeyValuePair<string, string>("admin", "secret") }, new[] { "Lobby", "Floor1" });
        s.Start();
        // For queries made in this process; hosts get the address through their own environment.
        Environment.SetEnvironmentVariable("WATCHMENDER_SERVER", s.BaseUrl);
        return s;
    }

    public static string NewDataFolder()
    {
        // A fresh folder per call, so no save carries over unless a test passes the same folder
        // again.
        string dir = Path.Combine(Path.GetTempPath(), "wm-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // `dotnet Example.dll SCENE SCRIPT` with the given data folder; returns what it printed. A host still running after a minute has hung: it is ended.
    public static string Run(string dataFolder, string scene, params string[] script)
    {
        string file = Path.Combine(dataFolder, "script.txt");
        File.WriteAllLines(file, script);
        var psi = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
        psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
        psi.ArgumentList.Add(scene);
        psi.ArgumentList.Add(file);
        psi.Environment["WATCHMENDER_SERVER"] = Server.BaseUrl;
        psi.Environment["WATCHMENDER_DATA"] = dataFolder;
        psi.Environment["LC_ALL"] = "en_US.UTF-8";     // the device's language: the tests read English
        using (Process p = Process.Start(psi))
        {
            // Both pipes are drained while waiting, because a child blocked on a full pipe would
            // never exit and would look hung.
            var err = p.StandardError.ReadToEndAsync();
            var output = p.StandardOutput.ReadToEndAsync();
            // Kill(true) ends the whole process tree, not just dotnet.
            if (!p.WaitForExit(60000)) { p.Kill(true); throw new Exception("example host hung"); }
            if (p.ExitCode != 0) throw new Exception("example host failed:\n" + output.Result + err.Result);
            // Error output is appended after standard output, not interleaved.
            return output.Result + err.Result;
        }
    }

    // A save file of the game, read back the way PuzzleModel writes it.
    public static Hashtable ReadSave(string dataFolder, string name)
    {
        // The reverse of writing: decrypt, then decode.
        return PuzzleModel.BinaryToHashtable(Crypto3DES.Decrypt3DES(File.ReadAllBytes(Path.Combine(dataFolder, name))));
    }
}
