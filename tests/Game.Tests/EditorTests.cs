/*
 * Runs the stage editor from its login scene with scripted keys and mouse steps and checks what
 * its screen dumps show, then exercises PuzzleModel directly for gear linking and the objects'
 * JSON. Run puts Login before the steps and flattens single steps and step arrays; Place and At
 * produce the mouse steps for placing from the palette and for clicks. PartAt and Field read a
 * part's screen position and a text field's text out of a dump. The model tests share
 * PuzzleModel.Singleton, so each starts with NewStage and ends with m.New().
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The stage editor (E1-E5, E12, E13) as its user runs it, and the model rules under it.
public class EditorTests
{
    /// <summary>
    /// With a fresh data folder the ID is typed first. The click at 638 525 comes between the two
    /// typings and moves input to where the password goes.
    /// </summary>
    static readonly string[] Login = { "wait 1", "type admin", "mouse 638 525", "down 0", "up 0", "type secret", "click Login", "wait 2" };

    static string[] At(int x, int y) { return new[] { "mouse " + x + " " + y, "down 0", "up 0" }; }

    // the part palette, a tab, a part, then Alt+click on the stage
    static string[] Place(string tab, string part, int x, int y)
    {
        // The palette opens at 60 410, then the tab and part are clicked, and LeftAlt is held only
        // around the click on the stage.
        return new[] { "mouse 60 410", "down 0", "up 0", "click " + tab, "click " + part, "hold LeftAlt" }.Concat(At(x, y)).Concat(new[] { "release LeftAlt" }).ToArray();
    }

    static string Run(params object[] steps)
    {
        // Each run gets a new data folder. Steps are flattened as in the stage tests, and anything
        // that is neither a string nor a string array makes the cast throw.
        return TestHost.Run(TestHost.NewDataFolder(), "PuzzleLogin", Login.Concat(steps.SelectMany(s => s as string[] ?? new[] { (string)s })).ToArray());
    }

    static string[] Screens(string output) { return output.Split("> screen").Skip(1).ToArray(); }

    /// <summary>
    /// Escape keeps names such as "Gear_NormalSmall+NormalMedium_00_Brass" literal. The capture is
    /// the "(x, y)" text, or an empty string when the part is not on screen.
    /// </summary>
    static string PartAt(string screen, string name) { return Regex.Match(screen, "part " + Regex.Escape(name) + @" at (\(\d+, \d+\))").Groups[1].Value; }

    /// <summary>
    /// The spaces before x and y mean Field(s, 10, 479) cannot match a field at 110. An empty field
    /// has no quoted text, and its optional group gives "".
    /// </summary>
    static string Field(string screen, int x, int y) { return Regex.Match(screen, "TextField +" + x + " +" + y + @" +\d+ +\d+  (?:""(.*)"")?\n").Groups[1].Value; }

    [Fact]
    public void LoginRefusesAWrongPasswordThenOpensTheEditorAndKeepsTheId()
    {
        string data = TestHost.NewDataFolder();
        // Five backspaces erase "wrong" before the right password is typed.
        string output = TestHost.Run(data, "PuzzleLogin", "wait 1", "type admin", "mouse 638 525", "down 0", "up 0", "type wrong", "click Login", "wait 2", "screen",
            "press Backspace", "press Backspace", "press Backspace", "press Backspace", "press Backspace", "type secret", "click Login", "wait 2", "screen");
        string[] s = Screens(output);
        Assert.Contains("== scene PuzzleLogin", s[0]);
        Assert.Contains("\"Connection denied\"", s[0]);
        Assert.Contains("== scene PuzzleManager", s[1]);
        Assert.Contains("\"admin\"", s[1]);
        // The accepted ID is written to the settings file, and the second run in the same folder
        // shows it in the field at 563 468.
        Assert.Contains("\"ID\":\"admin\"", File.ReadAllText(Path.Combine(data, "PuzzleManager.json")));

        string again = TestHost.Run(data, "PuzzleLogin", "wait 1", "screen");
        Assert.Equal("admin", Field(again, 563, 468));
    }

    [Fact]
    public void ReturnLogsInAgainAfterAFailedLogin()
    {
        // Same as the previous test, but Return submits each attempt.
        string output = TestHost.Run(TestHost.NewDataFolder(), "PuzzleLogin", "wait 1", "type admin", "mouse 638 525", "down 0", "up 0", "type wrong", "press Return", "wait 2", "screen",
            "press Backspace", "press Backspace", "press Backspace", "press Backspace", "press Backspace", "type secret", "press Return", "wait 2", "screen");
        string[] s = Screens(output);
        Assert.Contains("\"Connection denied\"", s[0]);
        Assert.Contains("== scene PuzzleManager", s[1]);
    }

    [Fact]
    public void SpringAndTwoGearsPlacedFromThePaletteMeshAndAPivotTakesTheGearsCentre()
    {
        // s[0] follows placing the spring and two gears, s[1] follows pressing F with each gear
        // selected, and s[2] follows placing a pivot at 790 492.
        string output = Run(Place("Special Gear", "Spring_NormalSmall_00_Brass", 640, 480), Place("Gear", "Gear_NormalMedium_00_Brass", 772, 480),
            Place("Gear", "Gear_NormalSmall_00_Brass", 904, 480), "screen",
            At(772, 504), "press F", At(904, 504), "press F", "screen",
            Place("Pivot", "Pivot_1_Brass", 790, 492), "screen");
        string[] s = Screens(output);
        Assert.Contains("object 3p, all_gear 3p, normal_gear 2p, static_gear 1p", s[0]);
        Assert.Contains("red 28", s[0]);          // two links, each drawn from both ends, teeth not yet in mesh
        Assert.DoesNotContain("green", s[0]);
        Assert.Contains("green 28", s[1]);        // F fitted both gears into mesh
        Assert.DoesNotContain("red", s[1]);
        Assert.Contains("object 4p", s[2]);
        // The pivot ends up at the medium gear's screen position, not where it was clicked.
        Assert.Equal(PartAt(s[2], "Gear_NormalMedium_00_Brass"), PartAt(s[2], "Pivot_1_Brass"));
    }

    [Fact]
    public void SelectedGearMovesRotatesAndSnapsThenUndoAndRedoRestoreIt()
    {
        // Held with LeftControl this step undoes, and with LeftShift also held it redoes.
        string ctrlZ = "press Z";
        // s[1] follows two Shift moves and two plain ones, s[2] follows snapping, s[3] follows
        // five undos, s[4] follows five redos, s[5] follows locking and then trying to move and
        // delete, and s[6] follows nine undos.
        string output = Run(Place("Gear", "Gear_NormalMedium_00_Brass", 772, 480), At(772, 504), "screen",
            "hold LeftShift", "press RightArrow", "press PageUp", "release LeftShift", "press RightArrow", "press UpArrow", "screen",
            "press S", "screen",
            "hold LeftControl", ctrlZ, ctrlZ, ctrlZ, ctrlZ, ctrlZ, "screen",
            "hold LeftShift", ctrlZ, ctrlZ, ctrlZ, ctrlZ, ctrlZ, "release LeftShift", "screen",
            "release LeftControl", "press L", "press LeftArrow", "press Delete", "screen",
            "hold LeftControl", Enumerable.Repeat(ctrlZ, 9).ToArray(), "release LeftControl", "screen");
        string[] s = Screens(output);
        // Reads the three text fields at x 10, taken here as the selected gear's pose.
        string Pose(string screen) { return Field(screen, 10, 479) + " " + Field(screen, 10, 520) + " " + Field(screen, 10, 561); }
        Assert.Equal("4 0 0", Pose(s[0]));
        Assert.Equal("5.03 0.03 -10", Pose(s[1]));
        Assert.Equal("6 0 -10", Pose(s[2]));       // snapped to the grid of 2
        // Five undos match the five changes: four key moves and the snap.
        Assert.Equal("4 0 0", Pose(s[3]));         // five steps back
        Assert.Equal("6 0 -10", Pose(s[4]));       // and forth again
        Assert.Equal("6 0 -10", Pose(s[5]));       // locked: neither moved nor deleted
        Assert.Contains("object 1p", s[5]);
        Assert.Contains("object 0p", s[6]);        // back before the placing
        Assert.DoesNotContain("part ", s[6]);
    }

    [Fact]
    public void StagePropertiesAndTheLightingDialogChangeTheStageUntilANewStage()
    {
        // Five backspaces clear a lighting field before new text is typed.
        string[] backspaces = Enumerable.Repeat("press Backspace", 5).ToArray();
        // Fields are set, the lighting dialog is edited and closed with Escape, and CubicWorld
        // then Gradation_05 are clicked before both dumps reopen Setup Light.
        string output = Run(At(1220, 387), "press Backspace", "type 90", At(1220, 297), "press Backspace", "type 3", At(1220, 342), "type S0042",
            At(1220, 677), "press Backspace", "type 1", "click Setup Light", At(217, 402), backspaces, "type 0.8", At(217, 525), backspaces, "type 10,20,30",
            "press Escape", "click CubicWorld", "click Gradation_05", "click Setup Light", "screen",
            "click New", "click OK", "click Setup Light", "screen");
        string[] s = Screens(output);
        Assert.Equal("90", Field(s[0], 1170, 377));
        Assert.Equal("3", Field(s[0], 1170, 287));
        Assert.Equal("S0042", Field(s[0], 1170, 332));
        Assert.Equal("1", Field(s[0], 1170, 667));
        Assert.Equal("0.8", Field(s[0], 122, 392));
        Assert.Equal("10,20,30", Field(s[0], 122, 515));
        Assert.Contains("\"Gradation_05\"", s[0]);
        // After New, the fields are back at 0, 0.25 and 0,0,0, and CubicWorld shows.
        Assert.Equal("0", Field(s[1], 1170, 377));
        Assert.Equal("0.25", Field(s[1], 122, 392));
        Assert.Equal("0,0,0", Field(s[1], 122, 515));
        Assert.Contains("\"CubicWorld\"", s[1]);
    }

    [Fact]
    public void ViewTogglesHideWhatTheyNameAndTheCameraPansTiltsAndZooms()
    {
        // s[1] has Relationship and Info. Mark off, s[2] also has Grid and Message off, s[3]
        // follows a middle-button drag, s[4] follows Minus, s[5] follows two wheel steps, and s[6]
        // follows the click at 1185 517.
        string output = Run(Place("Special Gear", "Spring_NormalSmall_00_Brass", 640, 480), Place("Gear", "Gear_NormalMedium_00_Brass", 772, 480), "screen",
            "click Relationship", "click Info. Mark", "screen", "click Grid", "click Message", "screen",
            "mouse 640 680", "down 2", "mouse 540 580", "up 2", "screen",
            "press Minus", "screen", "scroll 1", "scroll 1", "screen",
            At(1185, 517), "screen");
        string[] s = Screens(output);
        Assert.Contains("lines magenta 6, #595959 922, red 14", s[0]);   // info mark of the spring, grid, one link
        // Only the grid's lines remain once relationships and info marks are off.
        Assert.Contains("lines #595959 922\n", s[1]);
        Assert.DoesNotContain("lines", s[2]);
        Assert.Contains("TextArea           0    845", s[1]);
        Assert.DoesNotContain("TextArea", s[2]);
        Assert.Equal("(640, 506)", PartAt(s[2], "Spring_NormalSmall_00_Brass"));
        // A drag of (-100, -100) with the middle button moved the spring from (640, 506) to (549,
        // 416).
        Assert.Equal("(549, 416)", PartAt(s[3], "Spring_NormalSmall_00_Brass"));   // panned with the middle button
        string tilted = PartAt(s[4], "Spring_NormalSmall_00_Brass"), zoomed = PartAt(s[5], "Spring_NormalSmall_00_Brass");
        Assert.NotEqual(PartAt(s[3], "Spring_NormalSmall_00_Brass"), tilted);
        Assert.NotEqual(tilted, zoomed);
        Assert.DoesNotContain("part ", s[6]);     // depth 0 hidden
    }

    [Fact]
    public void DeleteButtonAndClearObjDropTheRefereesTheyDelete()
    {
        // s[0] shows the ruby, s[1] follows Delete, s[2] shows a figure gear, and s[3] follows
        // Clear Obj.
        string[] s = Screens(Run(Place("Referee, Etc", "Jewelry_Ruby_Brass", 640, 480), At(640, 490), "screen", "click Delete", "screen",
            Place("Special Gear", "FigureGear_NormalMedium_00_Brass", 640, 480), "screen", "click Clear Obj.", "screen"));
        Assert.Contains("\"0.0%\"", s[0]);
        Assert.Contains("\"object 0p\"", s[1]);
        Assert.DoesNotContain("%", s[1]);         // no referee left to count
        Assert.Contains("\"0.0%\"", s[2]);
        Assert.Contains("\"object 0p\"", s[3]);
        Assert.DoesNotContain("%", s[3]);
    }

    [Fact]
    public void GridSizeTypedThroughZeroKeepsTheTextAndTheLastGrid()
    {
        string[] s = Screens(TestHost.Run(TestHost.NewDataFolder(), "PuzzleLogin",   // a grid step of 0 hangs the editor
            Login.Concat(At(1220, 677)).Concat(new[] { "press Backspace", "type 0", "type .", "screen", "type 5", "screen" }).ToArray()));
        Assert.Equal("0.", Field(s[0], 1170, 667));
        // With "0." the grid keeps its 922 lines. At 0.5 it draws 12952.
        Assert.Contains("lines #595959 922\n", s[0]);   // the grid of 2 stays
        Assert.Equal("0.5", Field(s[1], 1170, 667));
        Assert.Contains("lines #595959 12952\n", s[1]);
    }

    [Fact]
    public void DeveloperCameraPansTiltsAndZooms()
    {
        // The middle button is still down at the second dump, so s[1] shows the pan alone. s[2]
        // follows a Control-held drag, and s[3] follows two wheel steps.
        string output = TestHost.Run(TestHost.NewDataFolder(), "PuzzleManagerForDeveloper", "wait 1", "screen",
            "mouse 640 480", "down 2", "mouse 540 380", "screen", "up 2", "hold LeftControl", "down 2", "mouse 540 280", "screen",
            "up 2", "release LeftControl", "scroll 1", "scroll 1", "screen");
        string[] s = Screens(output).Select(x => PartAt(x, "Pivot_3_Steel")).ToArray();
        // The drag of (-100, -100) moved the pivot from (843, 627) to (744, 531).
        Assert.Equal("(843, 627)", s[0]);
        Assert.Equal("(744, 531)", s[1]);
        // Four different positions mean pan, tilt and zoom each moved it.
        Assert.Equal(4, s.Distinct().Count());
    }

    /// <summary>
    /// The model is a shared singleton, so New clears what earlier tests placed, and ShowDepth is
    /// set to 0x3f, the 63 the stage tests' settings file holds.
    /// </summary>
    static PuzzleModel NewStage()
    {
        PuzzleModel m = PuzzleModel.Singleton;
        m.New();
        m.ShowDepth = 0x3f;
        return m;
    }

    static T Add<T>(PuzzleModel m, string prefab, float x, float z, int depth = 0) where T : Part
    {
        // GetComponent returns null when the prefab has no T, so a wrong prefab shows up as a null
        // reference.
        return m.AddObject(prefab, new Vector2(x, z), depth, false).GetComponent<T>();
    }

    [Fact]
    public void GearPartsLinkOnlyWithinTheirFamilyOnOneDepthAndInReach()
    {
        PuzzleModel m = NewStage();
        Gear medium = Add<Gear>(m, "Gear_NormalMedium_00_Brass", 0, 0);
        Gear small = Add<Gear>(m, "Gear_NormalSmall_00_Brass", 4.1f, 0);          // within both outer radii
        Gear fine = Add<Gear>(m, "Gear_FineSmall_00_Brass", 0, -4.1f);            // in reach, other tooth family
        Gear far = Add<Gear>(m, "Gear_NormalSmall_00_Brass", 0, 4.6f);            // just out of reach
        Gear multi = Add<Gear>(m, "Gear_NormalSmall+NormalMedium_00_Brass", -4.1f, 0);
        Gear upper = Add<Gear>(m, "Gear_NormalSmall_00_Brass", -4.1f, 4.1f, 1);  // by multi's upper part, one depth up
        m.CalcRelationShipOfGears();

        // OrderBy on a bool puts false first, so the gear at x 4.1 comes before multi at x -4.1.
        Assert.Equal(new[] { small.GearParts[0], multi.GearParts[0] }, medium.GearParts[0].Nexts.OrderBy(p => p.Position2D.x < 0));
        Assert.Empty(fine.GearParts[0].Nexts);
        Assert.Empty(far.GearParts[0].Nexts);
        Assert.Equal(new[] { upper.GearParts[0] }, multi.GearParts[1].Nexts);
        // Multi's lower part links only to medium. The fine gear of the other family and the one
        // at 4.6 stay unlinked.
        Assert.Single(multi.GearParts[0].Nexts);

        // ShowDepth0 hides the depth-1 gear, so after relinking multi's upper part has no links
        // while medium keeps its two.
        m.ApplyShowDepth(m.ShowDepth0);         // hidden gears take no part
        m.CalcRelationShipOfGears();
        Assert.Empty(multi.GearParts[1].Nexts);
        Assert.Equal(2, medium.GearParts[0].Nexts.Count);
        // Clears the singleton so later tests start empty.
        m.New();
    }

    [Fact]
    public void ObjectJsonRoundTripKeepsEveryPartsStateAndRelinksTheGears()
    {
        PuzzleModel m = NewStage();
        Spring spring = Add<Spring>(m, "Spring_NormalSmall_00_Steel", 0, 0);
        spring.SpringStrength = 2.5f;
        spring.IsActivated = false;
        Gear gear = Add<Gear>(m, "Gear_NormalMedium_00_Brass", 4.1f, 0, 0);
        gear.EasyLevel = 2;
        gear.IsLocked = gear.IsSelected = true;
        gear.Rotation = 33;
        Add<Pivot>(m, "Pivot_3_Brass", 4.1f, 0).AccessGearPart[1] = PivotAccessGearPart.Small;
        Add<Lamp>(m, "Lamp_00_Brass", -3, 2, 2).Color = new Color(0.5f, 0.25f, 1f);
        Add<DestinationPivot>(m, "DestinationPivot_2_Brass", 8, 8).CompleteMaxAngle = 270;
        Base plate = Add<Base>(m, "Decoration_Plate_Steel", -6, -6, 1);
        plate.Scale = 1.5f;
        plate.OffsetZ = 0.4f;
        string json = m.GetJsonOfObjects();

        // Loading the JSON replaces the six objects, which are then written out again for
        // comparison.
        m.SetJsonOfObjects(json);
        Hashtable before = (Hashtable)MiniJSON.JsonDecode(json), after = (Hashtable)MiniJSON.JsonDecode(m.GetJsonOfObjects());
        Assert.Equal(6, m.GetCountOfObjects());
        Assert.Equal(before.Count, after.Count);
        for (int i = 0; i < 6; i++)
        {
            // Each OBJi must keep the same keys and equal values, so no part's state is lost or
            // altered by the round trip.
            Hashtable a = (Hashtable)before["OBJ" + i], b = (Hashtable)after["OBJ" + i];
            Assert.Equal(a.Keys.Cast<string>().OrderBy(k => k), b.Keys.Cast<string>().OrderBy(k => k));
            foreach (string key in a.Keys) Assert.Equal(a[key], b[key]);
        }
        // The selection, lock and easy level come back from the JSON alone.
        Gear back = m.GetSelectedObject().GetComponent<Gear>();
        Assert.True(back.IsLocked);
        Assert.Equal(2u, back.EasyLevel);
        Assert.Single(back.GearParts[0].Nexts);   // relinked to the spring on load
        m.New();
    }
}
