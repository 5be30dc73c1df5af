// The example host: does what the Unity player does for these scripts. It builds the first scene from
// the scene table, runs frames, follows Application.LoadLevel, and reads a script of user actions:
//   wait SECONDS | click NAME | mouse X Y | down B | up B | hold KEY | release KEY | press KEY
//   type TEXT | answer Yes|No | scroll DELTA (mouse wheel) | screen
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 1 || !Scenes.Has(args[0]))
        {
            Console.Error.WriteLine("usage: dotnet run --project example -- SCENE [SCRIPT]");
            return 2;
        }
        string data = Environment.GetEnvironmentVariable("WATCHMENDER_DATA");
        Start(args[0], string.IsNullOrEmpty(data) ? Path.Combine(Path.GetTempPath(), "watchmender-data") : data);
        if (args.Length < 2)
        {
            Host.Run(8f);
            Console.Write(Screen());
            return 0;
        }
        foreach (string raw in File.ReadAllLines(args[1]))
        {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            if (line == "screen") Console.Write(Screen()); else Do(line);
            if (OS.TerminateRequested) { Console.WriteLine("(terminated)"); break; }
        }
        return 0;
    }

    // The player's start: its data folder, then the first scene.
    public static void Start(string scene, string dataFolder)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Application.persistentDataPath = dataFolder;
        Directory.CreateDirectory(dataFolder);
        Application.isEditor = scene.StartsWith("PuzzleLogin") || scene.StartsWith("PuzzleManager");
        if (Application.isEditor) { UnityEngine.Screen.width = 1280; UnityEngine.Screen.height = 960; }   // the editor runs on a PC
        Host.SceneBuilder = Scenes.Build;
        Host.LoadScene(scene);
    }

    // One command of a script.
    public static void Do(string line)
    {
        string[] w = line.Split(new[] { ' ' }, 2);
        string arg = w.Length > 1 ? w[1] : string.Empty;
        switch (w[0])
        {
        case "wait": Host.Run(float.Parse(arg, CultureInfo.InvariantCulture)); break;
        case "click": Click(arg); break;
        case "mouse":
            string[] xy = arg.Split(' ');
            Input.mousePosition = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), UnityEngine.Screen.height - float.Parse(xy[1], CultureInfo.InvariantCulture), 0);
            Finger();
            Host.Frame();
            break;
        case "down": Input.SetMouseButton(int.Parse(arg), true); Finger(); Host.Frame(); break;
        case "up": Input.SetMouseButton(int.Parse(arg), false); Finger(); Host.Frame(); break;
        case "hold": Input.SetKey(Key(arg), true); Host.Frame(); break;
        case "release": Input.SetKey(Key(arg), false); Host.Frame(); break;
        case "press": Input.SetKey(Key(arg), true); Host.Frame(); Input.SetKey(Key(arg), false); Host.Frame(); break;
        case "type": Input.TypeText(arg); Host.Frame(); break;
        case "answer": OS.AnswerDialog(arg); Host.Frame(); break;
        case "scroll": Input.SetAxis("Mouse ScrollWheel", float.Parse(arg, CultureInfo.InvariantCulture)); Host.Frame(); break;
        default: throw new ArgumentException("unknown command: " + line);
        }
    }

    // On the phone (the game, not the editor) the finger pressed with down 0 is also a touch where the mouse is.
    static void Finger()
    {
        if (!Application.isEditor) Input.SetTouches(Input.GetMouseButton(0) ? new[] { new Touch { position = Input.mousePosition } } : null);
    }

    static KeyCode Key(string name)
    {
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    // A click on the control drawn last frame with that text or texture name: a tap at its centre (on the phone also a touch).
    static void Click(string name)
    {
        GUIRecord target = GUI.LastFrame.LastOrDefault(r => r.Text == name || r.Texture == name);
        if (target == null)
            throw new ArgumentException("nothing named '" + name + "' on the screen");
        Input.mousePosition = new Vector3(target.Rect.center.x, UnityEngine.Screen.height - target.Rect.center.y, 0);
        Input.SetMouseButton(0, true);
        Finger();
        Host.Frame();
        Input.SetMouseButton(0, false);
        Finger();
        Host.Frame();
    }

    // The scene, the controls of the last frame, the open device dialog and each part on the screen.
    public static string Screen()
    {
        var sb = new StringBuilder();
        sb.AppendLine("== scene " + Application.loadedLevelName);
        foreach (GUIRecord r in GUI.LastFrame)
        {
            string what = !string.IsNullOrEmpty(r.Text) ? "\"" + r.Text + "\"" : "";
            if (!string.IsNullOrEmpty(r.Texture)) what += " [" + r.Texture + "]";
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "  {0,-13} {1,6:0} {2,6:0} {3,6:0} {4,6:0}  {5}", r.Kind, r.Rect.x, r.Rect.y, r.Rect.width, r.Rect.height, what));
        }
        if (OS.OpenDialog != null)
            sb.AppendLine("  dialog: " + OS.OpenDialog.Title + " / " + OS.OpenDialog.Message + " [" + string.Join("|", OS.OpenDialog.Buttons) + "]");
        if (Debug.Lines.Count > 0)   // the last frame's 3D lines (grid, relationships, marks), counted by colour
            sb.AppendLine("  lines " + string.Join(", ", Debug.LineColors.GroupBy(ColorName).Select(g => g.Key + " " + g.Count())));
        Camera cam = Camera.main;
        foreach (Part p in UnityEngine.Object.FindObjectsOfType(typeof(Part)).Cast<Part>())
        {
            Vector3 s = cam ? cam.WorldToScreenPoint(p.transform.position) : Vector3.zero;
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "  part {0} at ({1:0}, {2:0}) depth {3}", p.gameObject.name, s.x, UnityEngine.Screen.height - s.y, p.Depth));
        }
        return sb.ToString();
    }

    static string ColorName(Color c)
    {
        string[] names = { "red", "green", "magenta", "cyan", "gray", "white" };
        Color[] colors = { Color.red, Color.green, Color.magenta, Color.cyan, Color.gray, Color.white };
        for (int i = 0; i < names.Length; i++)
            if (Mathf.Abs(colors[i].r - c.r) + Mathf.Abs(colors[i].g - c.g) + Mathf.Abs(colors[i].b - c.b) < 0.01f) return names[i];
        return string.Format("#{0:X2}{1:X2}{2:X2}", (int)(c.r * 255), (int)(c.g * 255), (int)(c.b * 255));
    }
}
