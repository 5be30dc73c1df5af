/*
 * Drives the stage editor through scripted input and checks how stages persist: saved to and
 * loaded back from the stage server, written to Resources/Stages and read back from disk, and the
 * dialog and per-resolution resources it regenerates. Editor writes the saved editor settings into
 * a fresh data folder, puts the login in front of the given steps and replaces SERIAL, and
 * TestHost.Run returns the output, which Screens cuts at each screen dump. Tests that write files
 * first copy Resources and Dialogs with Project and run inside In, so the host works on that copy.
 * The last tests call PuzzleStage, Lamp and PuzzleObject.QueryToServer directly and restore
 * Application.dataPath and Host in finally blocks.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

// The editor keeps stages (E6-E9, E11): on the stage server, in Resources/Stages, and the resources it regenerates.
public class EditorStageTests
{
    // a spring and a gear fitted into mesh (F) with Serial No. and Time Limit set, the gear left selected
    static readonly string[] Build = {
        "mouse 60 410", "down 0", "up 0", "click Special Gear", "click Spring_NormalMedium_00_Brass", "hold LeftAlt", "mouse 640 480", "down 0", "up 0", "release LeftAlt",
        "mouse 60 410", "down 0", "up 0", "click Gear", "click Gear_NormalMedium_00_Brass", "hold LeftAlt", "mouse 796 480", "down 0", "up 0", "release LeftAlt",
        "mouse 796 505", "down 0", "up 0", "press F", "mouse 1220 342", "down 0", "up 0", "type SERIAL", "mouse 1220 387", "down 0", "up 0", "type 45",
        "mouse 640 360", "down 0", "up 0", "mouse 819 505", "down 0", "up 0", "wait 1", "screen" };
    /// <summary>
    /// Clicks the gear at 819 505 again, the point Build also ends on, so a reloaded stage is
    /// dumped with the same selection and its Train lines can be compared with Build's.
    /// </summary>
    static readonly string[] Select = { "mouse 819 505", "down 0", "up 0", "wait 1", "screen" };

    // after a step that asks the server: long enough for its answer on a busy machine, as the login waits
    const string Answer = "wait 2";
    /// <summary>
    /// Answer follows each step that waits on the server. The title is typed into the field at 300
    /// 119 after Lobby is picked, and a stage saved this way later shows the caption "[ Lobby ] -
    /// title".
    /// </summary>
    static string[] SaveAs(string title) { return new[] { "click Save As", Answer, "click Lobby", Answer, "mouse 300 119", "down 0", "up 0", "type " + title, "click OK", Answer }; }

    // the editor's settings as an earlier session left them (ID kept, so the password has focus); sync to HD switched on with its toggle
    static string Editor(string serial, bool syncToHD, params object[] steps)
    {
        // A new folder per run, so the settings file written next is the only state an earlier
        // session leaves.
        string data = TestHost.NewDataFolder();
        File.WriteAllText(Path.Combine(data, "PuzzleManager.json"), "{\"ID\":\"admin\",\"ShowDepth\":63,\"UseSnap\":true,\"UseGrid\":true,\"IsShowMessage\":true,\"IsShowRelationship\":true}");
        // Each step is either a single string or a string array, and SelectMany flattens both, so
        // Build, SaveAs(...) and plain steps can be mixed. When sync is off the toggle becomes an
        // empty array, which adds no step. Any other element type makes the (string) cast throw.
        string[] script = new object[] { "wait 0.5", "type secret", "click Login", "wait 2", syncToHD ? new[] { "click Sync. to HD" } : new string[0] }.Concat(steps).SelectMany(s => s as string[] ?? new[] { (string)s }).ToArray();
        // The replacement runs on every flattened step, so Build's "type SERIAL" types the given
        // serial, such as "91-01". Any other step containing SERIAL would change as well.
        return TestHost.Run(data, "PuzzleLogin", script.Select(l => l.Replace("SERIAL", serial)).ToArray());
    }

    // Load from disk as its user does it: the list, in the folder's own order, scrolled with the wheel till the stage shows, then the stage.
    public static string[] FromDisk(string assets, string serial)
    {
        // The row is the stage's position among the .bytes files in the order Directory.GetFiles
        // returns them, or -1 when no file has that name.
        int row = Array.IndexOf(Directory.GetFiles(Path.Combine(assets, "Resources", "Stages"), "*.bytes").Select(Path.GetFileNameWithoutExtension).ToArray(), serial);
        // Each wheel step scrolls 25 rows, negated to go down: row 50 gives "scroll -2" and row 10
        // gives "scroll -0.4". Invariant formatting keeps the decimal point under any current
        // culture. A row of -1 gives 0.04.
        return new[] { "click Harddisk", "wait 0.5", "mouse 130 500", "scroll " + (-row / 25f).ToString(System.Globalization.CultureInfo.InvariantCulture), "click " + serial, "wait 0.5" };
    }

    /// <summary>
    /// Skip(1) drops the output before the first "&gt; screen", so s[0] is the first dump the
    /// script asked for.
    /// </summary>
    static string[] Screens(string output) { return output.Split("> screen").Skip(1).ToArray(); }
    /// <summary>
    /// Leading spaces are ignored when matching. When no line matches, the result is an empty
    /// string, so two screens without such lines compare equal.
    /// </summary>
    static string Lines(string screen, string start) { return string.Join("\n", screen.Split('\n').Where(l => l.TrimStart().StartsWith(start))); }
    // the parts where they are, the relationship lines and the selected gear's turning: what shows the train meshing
    static string Train(string screen) { return Lines(screen, "part ") + Lines(screen, "lines ") + Lines(screen, "Label            117    918"); }

    // a copy of src/Assets to run the host in (its data path is the src/Assets nearest the working directory)
    static string Project()
    {
        // The copy lives at root/src/Assets, so the folder two levels above assets is the working
        // directory In sets. repo is the live project's data path.
        string root = TestHost.NewDataFolder(), assets = Path.Combine(root, "src", "Assets"), repo = Application.dataPath;
        // Only Resources and Dialogs are copied. Relative paths keep every subfolder, and parent
        // folders are created before each copy.
        foreach (string dir in new[] { "Resources", "Dialogs" })
            foreach (string file in Directory.GetFiles(Path.Combine(repo, dir), "*", SearchOption.AllDirectories))
            {
                string to = Path.Combine(assets, Path.GetRelativePath(repo, file));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
        // Created even when the source has no Stages folder, so saving to disk and the listing in
        // FromDisk both have a folder.
        Directory.CreateDirectory(Path.Combine(assets, "Resources", "Stages"));
        return assets;
    }

    /// <summary>
    /// Runs run with the working directory at the folder holding src. The finally block restores
    /// the old directory even when run throws, so later tests are not left pointing at the copy.
    /// </summary>
    static T In<T>(string assets, Func<T> run)
    {
        string cwd = Directory.GetCurrentDirectory();
        Directory.SetCurrentDirectory(Path.GetDirectoryName(Path.GetDirectoryName(assets)));
        try { return run(); } finally { Directory.SetCurrentDirectory(cwd); }
    }

    [Fact]
    public void StageSavedUnderAGroupComesBackFromTheServerAfterNewWithItsPartsMeshing()
    {
        // The server is shared across tests, so the count is read first and the test checks for
        // exactly one added stage.
        int stages = TestHost.Server.StageCount;
        // s[0] is Build's own dump, s[1] follows the save, s[2] follows New, and s[3] is Select's
        // dump after loading the stage from the Lobby list.
        string[] s = Screens(Editor("91-01", false, Build, SaveAs("Train 91-01"), "screen", "click New", "click OK", "screen",
            "click Load", Answer, "mouse 130 44", "down 0", "up 0", Answer, "click [91-01] 0.0 Train 91-01", Answer, Select));
        // Green relationship lines mean the spring and gear mesh, as F left them in Build.
        Assert.Contains("green", Train(s[0]));
        Assert.Contains("r0=", Train(s[0]));
        Assert.Contains("\"[ Lobby ] - Train 91-01\"", s[1]);
        Assert.Equal(stages + 1, TestHost.Server.StageCount);
        // New empties the stage: no objects and an untitled caption with no group.
        Assert.Contains("\"object 0p\"", s[2]);
        Assert.Contains("\"[  ] - Untitled\"", s[2]);
        Assert.Contains("\"[ Lobby ] - Train 91-01\"", s[3]);
        // Equal part positions, lines and label show that the loaded train matches the one built
        // before saving.
        Assert.Equal(Train(s[0]), Train(s[3]));
        // The time limit typed in Build comes back with the stage.
        Assert.Contains("TextField       1170    377    100     20  \"45\"", s[3]);
    }

    [Fact]
    public void OverwritingAStageWithSaveAsKeepsTheTiltedCamera()
    {
        // s[0] is Build's dump, s[1] follows three presses of Minus, and s[2] follows reloading.
        // The second Save As picks the existing "Tilt 91-07" title instead of typing one.
        string[] s = Screens(Editor("91-07", false, Build, SaveAs("Tilt 91-07"), "press Minus", "press Minus", "press Minus", "wait 0.5", "screen",
            "click Save As", Answer, "click Lobby", Answer, "click Tilt 91-07", "wait 0.5", "click OK", Answer, "click New", "click OK",
            "click Load", Answer, "mouse 130 44", "down 0", "up 0", Answer, "click [91-07] 0.0 Tilt 91-07", Answer, "screen"));
        Assert.Contains("\"[ Lobby ] - Tilt 91-07\"", s[2]);
        // Minus moved the parts on screen, so the camera changed before the overwrite.
        Assert.NotEqual(Lines(s[0], "part "), Lines(s[1], "part "));   // tilted
        Assert.Equal(Lines(s[1], "part "), Lines(s[2], "part "));
    }

    [Fact]
    public void RenameAndDeleteChangeTheServersList()
    {
        int stages = TestHost.Server.StageCount;
        // No Build, so an empty stage is saved. "type  renamed" appends " renamed" to the title.
        // The Delete Stage dialog is then dumped as s[0], and picking the renamed entry there with
        // OK deletes it.
        string[] s = Screens(Editor("91-02", false, SaveAs("Old 91-02"), "click Rename", "mouse 212 219", "down 0", "up 0", "type  renamed", "click OK", Answer,
            "click Delete Stage", Answer, "click Lobby", Answer, "screen", "click Old 91-02 renamed", "click OK", Answer,
            "click Load", Answer, "mouse 130 44", "down 0", "up 0", Answer, "screen"));
        Assert.Contains("\"Old 91-02 renamed\"", s[0]);
        Assert.DoesNotContain("\"Old 91-02\"", s[0]);
        Assert.DoesNotContain("91-02", Lines(s[1], "SelectionGrid"));
        // The save added one stage, the rename added none, and the delete removed it.
        Assert.Equal(stages, TestHost.Server.StageCount);
    }

    [Fact]
    public void WithSyncToHDTheStageFileAppearsAndLoadFromDiskOpensIt()
    {
        string assets = Project(), file = Path.Combine(assets, "Resources", "Stages", "91-03.bytes");
        // Sync to HD is switched on, then the stage is saved to the server and saved again with
        // Save, all inside the copy.
        string[] s = Screens(In(assets, () => Editor("91-03", true, Build, SaveAs("Disk 91-03"), "click Save", Answer)));
        Assert.True(File.Exists(file));
        // The file lands only in the copy, not in the live project's Stages folder.
        Assert.False(File.Exists(Path.Combine(Application.dataPath, "Resources", "Stages", "91-03.bytes")));
        Assert.DoesNotContain("Disk 91-03", Encoding.UTF8.GetString(File.ReadAllBytes(file)));
        // A second start without sync, with the new file listed among those copied from the
        // project.
        string[] d = Screens(In(assets, () => Editor("91-03", false, FromDisk(assets, "91-03"), Select)));   // the next start, among the shipped stages
        Assert.Contains("\"[ HARDDISK ] - Disk 91-03\"", d[0]);
        // The stage loaded from disk meshes and shows the same as when it was built.
        Assert.Equal(Train(s[0]), Train(d[0]));
    }

    [Fact]
    public void RegenDialogWritesTheConversationFilesTheEditorAndTheGameShow()
    {
        string assets = Project(), txt = Path.Combine(assets, "Dialogs", "English.txt");
        // One line of the copied English.txt is changed, and a new {PROLOGUE} section holding only
        // ": Ticktock." is inserted, with the old prologue's contents moved under {OLD-PROLOGUE}.
        File.WriteAllText(txt, File.ReadAllText(txt).Replace("Master: So you are the new apprentice.", "Master: Mind the new spring, apprentice.").Replace("{PROLOGUE}", "{PROLOGUE}\n: Ticktock.\n{OLD-PROLOGUE}"));
        // Sets the serial to 00-00 and clicks at 640 360, the same click Build uses before it
        // selects the gear, then regenerates the dialogs.
        string output = In(assets, () => Editor("00-00", false, "mouse 1220 342", "down 0", "up 0", "type 00-00", "mouse 640 360", "down 0", "up 0",
            "click Regen. Dialog", "screen"));
        Assert.Contains("TextArea           0     43   1166    110  \"Master: Mind the new spring, apprentice.", output);
        // the game's story scene then types the new prologue, one glyph a letter
        string story = In(assets, () => TestHost.Run(TestHost.NewDataFolder(), "LongSentence", "wait 10", "screen"));
        // "Ticktock." has 9 characters, so the story scene is expected to show 9 lines tagged
        // [English_0].
        Assert.Equal("Ticktock.".Length, story.Split('\n').Count(l => l.Contains("[English_0]")));
        Assert.Contains("Mind the new spring", Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(assets, "Resources", "Dialogs", "English.bytes"))));
        // Regeneration wrote only into the copy's English.bytes.
        Assert.DoesNotContain("Mind the new spring", Encoding.UTF8.GetString(File.ReadAllBytes(Path.Combine(Application.dataPath, "Resources", "Dialogs", "English.bytes"))));
    }

    /// <summary>
    /// Calls Draw from OnGUI so a test can put any GUI method into the frame loop. Query also uses
    /// it as a coroutine host, with Draw left null.
    /// </summary>
    class Driver : MonoBehaviour { public Action Draw; void OnGUI() { if (Draw != null) Draw(); } }

    [Fact]
    public void GenerateResourcesWritesAMobileCopyPerResolutionBesideAssets()
    {
        // root is src in the copy. The checks below expect it to hold Assets and the generated
        // folders.
        string assets = Project(), root = Path.GetDirectoryName(assets);   // the project's own Resources, copied so that nothing is written beside src/
        string[] resolutions = { "320x480", "480x800", "480x854", "540x960", "600x1024", "640x960", "720x1280", "768x1024", "768x1280", "800x1280" };
        string data = Application.dataPath;
        int width = Screen.width, height = Screen.height;
        Host.Reset();
        try
        {
            // dataPath is set directly, so no working directory change through In is needed here.
            Application.dataPath = assets;
            Screen.width = 1280; Screen.height = 960;
            // IsShowL0 starts true so DrawL0 draws its dialog on the first frame.
            var gen = new _GenerateResources { IsShowL0 = true };
            new GameObject("Editor").AddComponent<Driver>().Draw = gen.DrawL0;
            Host.Frame();
            // Single throws unless exactly one recorded control has the text OK.
            GUIRecord ok = GUI.LastFrame.Single(r => r.Text == "OK");
            // GUI rects count y from the top and the mouse counts it from the bottom: a centre at
            // y 100 becomes 960 - 100 = 860.
            Input.mousePosition = new Vector3(ok.Rect.center.x, Screen.height - ok.Rect.center.y, 0);
            // Button down in one frame and up in the next makes the click. After it the dialog is
            // expected to be closed.
            Input.SetMouseButton(0, true); Host.Frame(); Input.SetMouseButton(0, false); Host.Frame();
            Assert.False(gen.IsShowL0);
        }
        finally { Application.dataPath = data; Screen.width = width; Screen.height = height; Host.Reset(); }

        // src must hold exactly Assets plus one Resources_<resolution> folder for each of the ten
        // resolutions. Both sides are sorted before comparing.
        Assert.Equal(new[] { "Assets" }.Concat(resolutions.Select(r => "Resources_" + r)).OrderBy(n => n), Directory.GetDirectories(root).Select(Path.GetFileName).OrderBy(n => n));
        // Lists every file and folder under the copy, relative, with forward slashes, sorted
        // ordinally and joined by spaces.
        string Files(string r) { string dir = Path.Combine(root, "Resources_" + r); return string.Join(" ", Directory.GetFileSystemEntries(dir, "*", SearchOption.AllDirectories).Select(p => Path.GetRelativePath(dir, p).Replace('\\', '/')).OrderBy(p => p, StringComparer.Ordinal)); }
        foreach (string r in resolutions)   // each copy keeps its own GUI and its font height, mobile materials only
        {
            string files = Files(r);
            Assert.Contains("GUI/" + r + "/ButtonSkip.png", files);
            // Of all resolutions, only the copy's own GUI folder may appear in it.
            Assert.Single(resolutions, o => files.Contains("GUI/" + o + "/"));
            // The space in front lets the first listed entry match too when it starts with "_"
            // plus the resolution.
            Assert.Contains(" _" + r, " " + files);
            Assert.Contains("Stages/00-00.bytes", files);
            Assert.Contains("Materials/Mobile/Steel.mat", files);
            Assert.DoesNotContain("Materials/PC", files);
            Assert.DoesNotContain("Captions", files);
        }
        // The smallest resolution gets the 20 font and not the 30 one.
        Assert.Contains("Fonts/20.ttf", Files("320x480"));
        Assert.DoesNotContain("Fonts/30.ttf", Files("320x480"));
    }

    // a stage with every property off its default and objects of each value kind the editor writes
    static PuzzleStage Filled(string serial)
    {
        // The Contents JSON holds two objects with a float, a bool and an array value among them,
        // so Canon checks each kind after a round trip.
        var s = new PuzzleStage { SerialNo = serial, PuzzleGroupNo = 1, CreatedTime = new DateTime(2013, 5, 6, 7, 8, 9), ModifiedTime = new DateTime(2013, 6, 7, 8, 9, 10), TimeLimit = 45, Title = "Every field " + serial, Background = "Tower", CameraAngle = 60, InitZoomRatio = 30,
            MainLightIntensity = 0.5f, ReflectedLightIntensity = 0.75f, BeatCycle = 72, GridAndSnap = 1.5f, Enabled = false, Level = 2.5f, Description = "all set",
            Contents = "{\"Count\":2,\"OBJ0\":{\"PrefabName\":\"Spring_NormalMedium_00_Brass\",\"Position\":\"0,0,0\",\"Depth\":0,\"Strength\":1.5},"
                + "\"OBJ1\":{\"PrefabName\":\"Gear_NormalMedium_00_Brass\",\"Position\":\"5.5,0,-2\",\"Depth\":1,\"Locked\":true,\"Beats\":[1,0,1]}}" };
        // These six values are set after construction through their StringOf properties.
        s.StringOfWorkArea = "-10,-12,10,12";
        s.StringOfInitCameraPosition = "1,40,-4";
        s.StringOfAmbientLight = "10,20,30";
        s.StringOfMainLightColor = "40,50,60";
        s.StringOfReflectedLightColor = "70,80,90";
        s.StringOfBackgroundColor = "100,110,120";
        return s;
    }

    [Fact]
    public void LampColourReadsBackUnderACommaCultureAndAMissingWorkAreaIsTheDefault()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        try
        {
            // Under de-DE the colour's components are written as 0,5 and so on, and the decode
            // below runs under the same culture.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");   // writes 0,5
            var go = new GameObject("Lamp");
            go.AddComponent<Light>();
            Lamp lamp = go.AddComponent<Lamp>();
            lamp.Color = new Color(0.5f, 0.25f, 1f);
            var ht = new Hashtable();
            lamp.EncodeTo(ht);
            var again = new GameObject("Lamp");
            again.AddComponent<Light>();
            again.AddComponent<Lamp>().DecodeFrom(ht);
            // The colour read back must equal the one written, comma culture notwithstanding.
            Assert.Equal(lamp.Color, again.GetComponent<Lamp>().Color);
        }
        finally { System.Globalization.CultureInfo.CurrentCulture = culture; }

        var stage = new Hashtable();
        new PuzzleStage().EncodeTo(stage);
        // WorkArea is removed from an encoded default stage, and decoding must then give the
        // default work area.
        stage.Remove("WorkArea");              // a stage written before the work area was kept
        var read = new PuzzleStage();
        read.DecodeFrom(stage);
        Assert.Equal(new PuzzleStage().WorkArea, read.WorkArea);
    }

    /// <summary>
    /// Builds a comparable string: a PuzzleObject is encoded first, Hashtable keys are sorted
    /// ordinally, ArrayList items keep their order, and other values are formatted invariantly. For
    /// example, a table {b:1, a:[2,3]} becomes "{a:[2,3],b:1}", so key order never makes two equal
    /// stages differ.
    /// </summary>
    static string Canon(object o)
    {
        if (o is PuzzleObject p) { var ht = new Hashtable(); p.EncodeTo(ht); o = ht; }
        if (o is Hashtable h) return "{" + string.Join(",", h.Keys.Cast<object>().Select(k => k.ToString()).OrderBy(k => k, StringComparer.Ordinal).Select(k => k + ":" + Canon(h[k]))) + "}";
        if (o is ArrayList a) return "[" + string.Join(",", a.Cast<object>().Select(Canon)) + "]";
        return Convert.ToString(o, System.Globalization.CultureInfo.InvariantCulture);
    }

    // the stage server's answers, run as the editor runs them: a coroutine on a live script, frames until it ends
    static void Query(PuzzleObject obj, string action)
    {
        // Set by Finish's callback once the server query's enumerator has run to its end.
        bool done = false;
        var driver = new GameObject("PuzzleManager").AddComponent<Driver>();
        driver.StartCoroutine(Finish(obj.QueryToServer(action), () => done = true));
        // At most 600 frames. If the query has not finished by then, Query returns anyway and the
        // assertions that follow see whatever state it left.
        for (int i = 0; i < 600 && !done; i++) Host.Frame();
        UnityEngine.Object.Destroy(driver.gameObject);
    }
    /// <summary>
    /// Yielding the inner enumerator makes Unity run it as a nested coroutine and resume only after
    /// it completes, so then runs last.
    /// </summary>
    static IEnumerator Finish(IEnumerator query, Action then) { yield return query; then(); }

    [Fact]
    public void StageKeepsEveryPropertyAndObjectThroughTheServerAndTheDiskFileAndMissingOnesLoadNothing()
    {
        _ = TestHost.Server;   // started, and WATCHMENDER_SERVER pointing at it
        string data = Application.dataPath, root = TestHost.NewDataFolder(), stages = Path.Combine(root, "Resources", "Stages");
        Directory.CreateDirectory(stages);
        // A file of another extension, so the disk listing at 264 is shown to return only .bytes
        // files.
        File.WriteAllText(Path.Combine(stages, "notes.txt"), "not a stage");
        // The credentials QueryToServer sends along with each query.
        PuzzleModel.Singleton.User.ID = "admin";
        PuzzleModel.Singleton.User.Password = "secret";
        Host.Reset();
        try
        {
            PuzzleStage saved = Filled("91-06");
            Query(saved, "SavePuzzleStage");
            // The server gives a saved stage a non-zero number.
            Assert.NotEqual(0u, saved.PuzzleStageNo);
            var fromServer = new PuzzleStage { PuzzleStageNo = saved.PuzzleStageNo };
            Query(fromServer, "LoadPuzzleStage");
            PuzzleStage sent = Filled("91-06");     // as sent, with what the server gives a new stage: its number, order and creation time
            // The expected stage is what was sent plus the server-assigned number, order and
            // creation time.
            sent.PuzzleStageNo = saved.PuzzleStageNo; sent.OrderNo = saved.OrderNo; sent.CreatedTime = saved.CreatedTime;
            Assert.Equal(Canon(sent), Canon(fromServer));

            // Points the disk calls at root, whose Resources/Stages holds only the notes file so
            // far.
            Application.dataPath = root;
            fromServer.SaveToFile(Path.Combine(stages, fromServer.GetDiskFileName()));
            Assert.Equal(new[] { Path.Combine(stages, "91-06.bytes") }, new _LoadFromDisk().GetStageFileListFromDisk());
            var fromDisk = new PuzzleStage();
            fromDisk.LoadFromFileBySerialNo("91-06", out Hashtable objects);
            // The disk copy must equal saved, which carries the server-assigned fields after the
            // save.
            Assert.Equal(Canon(saved), Canon(fromDisk));
            Assert.Equal(Canon(MiniJSON.JsonDecode(saved.Contents)), Canon(objects));

            var missing = new PuzzleStage();
            // An unknown serial gives null objects and leaves the stage at its defaults except the
            // two times, which are copied into the expected stage before comparing.
            missing.LoadFromFileBySerialNo("99-99", out Hashtable none);
            Assert.Null(none);
            Assert.Equal(Canon(new PuzzleStage { CreatedTime = missing.CreatedTime, ModifiedTime = missing.ModifiedTime }), Canon(missing));

            Query(new PuzzleStage { PuzzleStageNo = saved.PuzzleStageNo }, "DeletePuzzleStage");
            var gone = new PuzzleStage { PuzzleStageNo = saved.PuzzleStageNo };
            Query(gone, "LoadPuzzleStage");
            // Loading a deleted number reports the message and leaves the stage's title as
            // "Untitled".
            Assert.Equal("Stage " + saved.PuzzleStageNo + " not found.", PuzzleModel.Singleton.Message);
            Assert.Equal("Untitled", gone.Title);
        }
        finally { Application.dataPath = data; Host.Reset(); }
    }
}
