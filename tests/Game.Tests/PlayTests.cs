using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// G6 and E10: playing a stage in PuzzlePlayer, from the game and from the editor.
public class PlayTests
{
    static readonly string[] Conversation = Enumerable.Repeat("click Common_TalkBox", 8).ToArray();   // 4 dialogs: finish typing, next
    // From PublisherLogo through the menus to the Lobby's first stage without cards, its opening read.
    static readonly string[] Start = Script(new[] { "wait 8", "click MainMenu_StartButton0", "wait 2", "click SelectFloorMenu_Floor_Lobby",
        "wait 2", "mouse 85 200", "down 0", "up 0", "wait 2", "click SelectCardMenu_Go1", "wait 3" }, Conversation, new[] { "wait 1" });

    // Where `screen` last printed each part.
    static Dictionary<string, Vector2> Parts(string output)
    {
        // Each match overwrites the last, so a key keeps its latest position. A part with y above
        // 600 counts as in the scroll and gets its x in its key, which keeps identical scroll
        // gears apart: "part G at (500, 700)" becomes "G@scroll500".
        var parts = new Dictionary<string, Vector2>();
        foreach (Match m in Regex.Matches(output, @"part (\S+) at \((-?\d+), (-?\d+)\)"))
            parts[m.Groups[1].Value + (int.Parse(m.Groups[3].Value) > 600 ? "@scroll" + int.Parse(m.Groups[2].Value) : "")] =
                new Vector2(int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value));
        return parts;
    }

    // Drags 00-00's two scroll gears onto its pivot and its destination. A gripped gear is held half a unit
    // beyond the finger: 56 px above it 800 px high, where the two lie 75 px apart. The gear left in the scroll moves to its middle.
    static string[] PutScrollGears(string look, params string[] between)
    {
        var p = Parts(look);
        // Sorted left to right, and the left one is dragged first.
        Vector2[] scroll = p.Where(kv => kv.Key.Contains("@scroll")).Select(kv => kv.Value).OrderBy(v => v.x).ToArray();
        Vector2 pivot = p["Pivot_1_Brass"], dest = p["DestinationPivot_1_Brass"], middle = (scroll[0] + scroll[1]) / 2;
        // The 56 px offset, scaled to the drawn distance between the pivots: pivots 150 px apart
        // give 112.
        int grip = Mathf.RoundToInt(56 * (dest.x - pivot.x) / 75);
        // The finger goes grip px off the pivot so the gear it holds lands on the pivot. The steps
        // in between run after the first drop.
        return new[] { "mouse " + scroll[0].x + " " + scroll[0].y, "down 0", "mouse " + pivot.x + " " + (pivot.y + grip), "wait 0.2", "up 0", "wait 0.5" }
            .Concat(between)
            .Concat(new[] { "mouse " + middle.x + " " + middle.y, "down 0", "mouse " + dest.x + " " + (dest.y + grip), "wait 0.2", "up 0" }).ToArray();
    }

    /// <summary>
    /// The parts are joined in the order given.
    /// </summary>
    static string[] Script(params IEnumerable<string>[] parts) { return parts.SelectMany(p => p).ToArray(); }

    // The centre of the completion meter's rolling gear, which rolls right as the referees complete.
    static float Meter(string screen)
    {
        // The last match is the latest print. The centre is x plus half the width: x 100 and width
        // 40 give 120.
        Match m = Regex.Matches(screen, @"Texture +(-?\d+) +-?\d+ +(\d+) +\d+ +\[Common_RollingGear\]").Last();
        return int.Parse(m.Groups[1].Value) + int.Parse(m.Groups[2].Value) / 2f;
    }

    static uint Gold(string data) { return Convert.ToUInt32(TestHost.ReadSave(data, "ClientData_0.save")["Gold"]); }

    [Fact]
    public void Stage0000IsCompletedByPuttingTheScrollGearsOnItsPivots()
    {
        // A run of its own, in its own folder, only to read where the parts lie.
        string look = TestHost.Run(TestHost.NewDataFolder(), "PublisherLogo", Script(Start, new[] { "screen" }));
        // PutScrollGears needs both scroll gears.
        Assert.Equal(2, Parts(look).Keys.Count(k => k.Contains("@scroll")));

        string data = TestHost.NewDataFolder();
        string play = TestHost.Run(data, "PublisherLogo", Script(Start, PutScrollGears(look),
            new[] { "wait 3", "screen", "wait 10", "screen", "click StageClear_PrizeBox", "wait 2", "screen" }));
        // Each screen print opens with "== scene", so screens[0] is what came before the first
        // print and screens[n] is the nth print.
        string[] screens = play.Split("== scene");
        var placed = Parts(screens[1]);                                // on the pivots, the train turning the meter ...
        Assert.Equal(new[] { Parts(look)["Pivot_1_Brass"], Parts(look)["DestinationPivot_1_Brass"] }.OrderBy(v => v.x),
            new[] { placed["Gear_NormalSmall_00_Brass"], placed["Gear_NormalSmall_00_Steel"] }.OrderBy(v => v.x));
        Assert.True(Meter(screens[1]) > Meter(look));
        Assert.DoesNotContain("StageClear_ClearText", screens[1]);
        Assert.Contains("[StageClear_ClearText]", screens[2]);        // ... till the stage is cleared
        Assert.Contains("[StageClear_PrizeBox]", screens[2]);
        Assert.Contains("[StageClear_MedalGold]", screens[2]);
        Assert.StartsWith(" SelectStageMenu", screens[3]);            // the board leads back to the stage menu
        Assert.Contains("[SelectStageMenu_MedalGold]", screens[3]);

        Hashtable record = TestHost.ReadSave(data, "00-00_0.save");
        uint score = Convert.ToUInt32(record["Score"]);
        float time = Convert.ToSingle(record["PlayTime"]);
        // A 24 s clear scores 1176 / 1200 × 500 = 490. Gold's 470 needs a clear in 72 s or less.
        Assert.Equal((uint)Mathf.RoundToInt((1200f - time) / 1200f * 500f), score);   // Level 0, no gear left in the scroll
        Assert.True(470 <= score);                                                    // 00-00's gold medal
        Hashtable client = TestHost.ReadSave(data, "ClientData_0.save");
        Assert.Equal(300u, Gold(data));                                             // a new player's first gold medal
        Assert.Equal(score, Convert.ToUInt32(((Hashtable)client["StageScores"])["00-00"]));
        Assert.Contains("00-01", ((ArrayList)client["PaidStages"]).Cast<string>());  // the Lobby's next stage opens
        // The server's best for the saved user number equals the local score.
        uint user = Convert.ToUInt32(TestHost.ReadSave(data, "ClientUser.save")["ClientUserNo"]);
        Assert.Equal(score, TestHost.Server.BestScore(user, "00-00"));
    }

    [Fact]
    public void ASecondResultKeepsTheBestRecordAndPaysOnlyTheGoldNotYetEarned()
    {
        string data = TestHost.NewDataFolder();
        string[] put = PutScrollGears(TestHost.Run(data, "PublisherLogo", Script(Start, new[] { "screen" })));
        uint user = Convert.ToUInt32(TestHost.ReadSave(data, "ClientUser.save")["ClientUserNo"]);
        // Every play starts over in the same folder, so saves carry from one play to the next.
        // `slow` delays the drags, and the drops reuse the first look.
        Func<string[], uint> play = (slow) =>
        {
            string output = TestHost.Run(data, "PublisherLogo", Script(Start, slow, put, new[] { "wait 13", "screen" }));
            Assert.Contains("[StageClear_ClearText]", output);
            return Convert.ToUInt32(TestHost.ReadSave(data, "00-00_0.save")["Score"]);
        };

        uint silver = play(new[] { "wait 100" });                  // 100 s more on the clock: under 00-00's 470 for gold
        Assert.InRange(silver, 400u, 469u);
        // The silver medal pays a new player 200 gold.
        Assert.Equal(200u, Gold(data));
        Assert.Equal(silver, TestHost.Server.BestScore(user, "00-00"));

        uint best = play(new string[0]);                           // better: the record, the gold medal and the 100 gold more it pays
        Assert.True(470 <= best);
        // That is 200 for the silver plus 100, so the total is the gold medal's 300, not 500.
        Assert.Equal(300u, Gold(data));
        Assert.Equal(best, TestHost.Server.BestScore(user, "00-00"));

        Assert.Equal(best, play(new[] { "wait 100" }));            // worse: the record stays, no gold, the server keeps the best
        Assert.Equal(300u, Gold(data));
        Assert.Equal(best, Convert.ToUInt32(((Hashtable)TestHost.ReadSave(data, "ClientData_0.save")["StageScores"])["00-00"]));
        Assert.Equal(best, TestHost.Server.BestScore(user, "00-00"));
    }

    [Fact]
    public void PauseHoldsTheTrainAndTheMeterTillResumed()
    {
        string data = TestHost.NewDataFolder();
        string[] put = PutScrollGears(TestHost.Run(data, "PublisherLogo", Script(Start, new[] { "screen" })));
        // The click at (20, 20) pauses. Then 20 s pass paused, and 12 s after resuming are enough
        // to clear.
        string output = TestHost.Run(data, "PublisherLogo", Script(Start, put, new[] { "wait 3", "mouse 20 20", "down 0", "up 0", "wait 1", "screen",
            "wait 20", "screen", "click TextMenu_Resume", "wait 1", "screen", "wait 12", "screen" }));
        string[] screens = output.Split("== scene");
        Assert.Contains("[TextMenu_Resume]", screens[1]);           // the doors close with resume and give up
        Assert.Contains("[TextMenu_GiveUp]", screens[1]);
        Assert.Equal(Meter(screens[1]), Meter(screens[2]));         // nothing turns while paused
        Assert.DoesNotContain("StageClear_ClearText", screens[2]);
        Assert.DoesNotContain("TextMenu_Resume", screens[3]);       // the doors open again
        Assert.Contains("[StageClear_ClearText]", screens[4]);
    }

    // The editor: logged in, 00-00 loaded from the hard disk; Play at full screen, its conversation read.
    static readonly string[] Login = Script(new[] { "wait 1", "mouse 600 480", "down 0", "up 0", "type admin", "mouse 600 525", "down 0", "up 0", "type secret",
        "click Login", "wait 3" }, EditorStageTests.FromDisk(Application.dataPath, "00-00"));
    static readonly string[] EditorPlay = Script(new[] { "click Play", "wait 0.2", "click Full Screen", "wait 2" }, Conversation, new[] { "wait 1" });

    [Fact]
    public void TheEditorPlaysTheStageAndReplaysTheResultItSaved()
    {
        // the editor's client data has the Lobby nearly passed: the clear opens the next floor, and Play still returns to the editor
        string data = Menus.Client(c => { foreach (string serial in new[] { "00-01", "00-02", "00-03", "00-04", "00-05" }) c.SetStageScore(serial, 1); });
        // Where the gears lie in the editor at full screen, read from a throwaway run.
        string[] put = PutScrollGears(TestHost.Run(TestHost.NewDataFolder(), "PuzzleLogin", Script(Login, EditorPlay, new[] { "screen" })));
        // The shared server's count before the play, since other tests add results too.
        int results = TestHost.Server.ResultCount;

        // The stage is saved as a Lobby stage before Play.
        string output = TestHost.Run(data, "PuzzleLogin", Script(Login, new[] { "click Save As", "wait 1", "click Lobby", "wait 1", "click OK", "wait 1" },
            EditorPlay, put, new[] { "wait 13", "screen", "click StageClear_PrizeBox", "wait 2", "click Result", "wait 1", "screen",
            "mouse 150 194", "down 0", "up 0", "wait 2" }, Conversation, new[] { "wait 1", "screen" }));   // the first result of the list
        string[] screens = output.Split("== scene");
        Assert.StartsWith(" PuzzlePlayer", screens[1]);
        Assert.Contains("[StageClear_ClearText]", screens[1]);
        Assert.Equal(results + 1, TestHost.Server.ResultCount);          // the play sent its result
        Assert.StartsWith(" PuzzleManager", screens[2]);                 // back in the editor, the result listed
        // Floor 1 opens: with 00-01 to 00-05 scored, clearing 00-00 passes the Lobby.
        Assert.Contains(1, ((ArrayList)Menus.Data(data)["FloorPermissions"]).Cast<int>());
        // The first row names the player admin and a time from 10.00 to 19.99 s.
        Assert.Matches(@"SelectionGrid +112 +182 .* - admin, 1\d\.\d\ds""", screens[2]);
        Assert.StartsWith(" PuzzlePlayer", screens[3]);                  // the replay: the gears where they were put, the stage cleared
        var replay = Parts(screens[3]);
        Assert.Equal(new[] { replay["Pivot_1_Brass"], replay["DestinationPivot_1_Brass"] }.OrderBy(v => v.x),
            new[] { replay["Gear_NormalSmall_00_Brass"], replay["Gear_NormalSmall_00_Steel"] }.OrderBy(v => v.x));
        Assert.Contains("[StageClear_ClearText]", screens[3]);
    }

    [Fact]
    public void GivingUpOrRunningOutOfTimeReturnsToTheEditor()
    {
        string data = TestHost.NewDataFolder();
        // Escape pauses, and the give-up question is answered Yes. The field at (1220, 387) then
        // takes the new time limit.
        string output = TestHost.Run(data, "PuzzleLogin", Script(Login, EditorPlay, new[] { "press Escape", "wait 1", "click TextMenu_GiveUp", "screen",
            "answer Yes", "wait 2", "screen", "mouse 1220 387", "down 0", "up 0", "type 5", "wait 0.2" },      // Time Limit 05
            EditorPlay, new[] { "screen", "wait 5", "screen", "wait 3", "screen" }));
        string[] screens = output.Split("== scene");
        Assert.Contains("dialog: Give up", screens[1]);
        Assert.StartsWith(" PuzzleManager", screens[2]);
        Assert.DoesNotContain("TextMenu_TimeOut", screens[3]);           // the clock counts down from 5 s once the conversation is read
        // The remaining seconds may read 3 or 4, which leaves room for frame timing.
        Assert.InRange(int.Parse(Regex.Matches(screens[3], @"\[Common_TimeNumber_(\d)\]").Last().Groups[1].Value), 3, 4);
        Assert.Contains("[TextMenu_TimeOut]", screens[4]);               // then the doors close
        Assert.DoesNotContain("TextMenu_Resume", screens[4]);
        Assert.StartsWith(" PuzzleManager", screens[5]);
    }

    // Every stage the menus list ships its file, marked as the menus mark it, with a gold medal in reach of a clear inside a minute.
    [Fact]
    public void EveryListedStageLoadsWithItsTimeLimitBeatAndLevel()
    {
        // Every stage of every floor.
        foreach (StageInfo si in StageInfo.StageInfos.SelectMany(floor => floor))
        {
            var stage = new PuzzleStage();
            stage.LoadFromFileBySerialNo(si.SerialNo, out Hashtable objects);
            // Null objects mean the file did not load; the message names the stage.
            Assert.True(objects != null, si.SerialNo);
            Assert.Equal(si.SerialNo, stage.SerialNo);
            Assert.NotEqual("Untitled", stage.Title);
            Assert.Equal(si.IsTimeAttack, stage.TimeLimit > 0);
            Assert.Equal(si.IsBeatBox, stage.IsBeatStage());
            // A clear in 60 s scores (1200 − 60) / 1200 × 500 = 475, times Level × 2.5 + 1. That
            // is 475 at Level 0 and 2850 at Level 2. The gold medal score must not exceed it.
            Assert.True((1200f - 60f) / 1200f * 500f * (stage.Level * 2.5f + 1f) >= si.GoldMedalScores, si.SerialNo);
        }
    }

    // Each referee kind on little trains as the editor places them: turned by a spring, or not (or the wrong way).
    [Fact]
    public void EachRefereeCompletesOnlyByItsOwnRule()
    {
        // The model is the shared Singleton, so the host is reset and the board emptied both
        // before and after.
        Host.Reset();
        PuzzleModel model = PuzzleModel.Singleton;
        model.New();
        // The distance from the spring to a small gear: a small gear's inner plus outer radius,
        // plus 0.035.
        float small = GearPart_NormalSmall.StaticRadiusInner + GearPart_NormalSmall.StaticRadiusOuter + 0.035f;
        // The distance to a medium part: the mean of the small and medium sums, plus 0.035.
        float medium = (GearPart_NormalSmall.StaticRadiusInner + GearPart_NormalSmall.StaticRadiusOuter + GearPart_NormalMedium.StaticRadiusInner + GearPart_NormalMedium.StaticRadiusOuter) / 2 + 0.035f;
        int board = 0;
        Func<bool, string[], IReferee> train = (spring, parts) =>   // parts: prefab@depth, all on one spot beside the spring
        {
            // Each train starts 20 units right of the last.
            float x = 20 * board++;
            if (spring) model.AddObject("Spring_NormalSmall_00_Brass", new Vector2(x, 0), 0, false);
            IReferee referee = null;
            foreach (string part in parts)
            {
                string[] pd = part.Split('@');
                Part made = model.AddObject(pd[0], new Vector2(x + (pd[0].Contains("Medium") ? medium : small), 0), int.Parse(pd[1]), false).GetComponent<Part>();
                // Parts that are not referees leave the last referee found in place.
                referee = made as IReferee ?? referee;
            }
            return referee;
        };
        string[] destination = { "DestinationPivot_1_Brass@0", "Gear_NormalSmall_00_Brass@0" };
        string[] arrow = { "Pivot_2_Brass@0", "Gear_NormalSmall_00_Brass@0", "Arrow_CW_Brass@1" };
        string[] figure = { "FigureGear_NormalMedium_00_Brass@0" };
        string[] jewel = { "Pivot_2_Brass@0", "Gear_NormalSmall_00_Brass@0", "Jewelry_Ruby_Brass@1" };
        IReferee[] done = { train(true, destination), train(true, arrow), train(true, figure), train(true, jewel) };
        // These never finish: the same trains without a spring, and an arrow train whose arrow is
        // CCW instead of CW.
        IReferee[] notDone = { train(false, destination), train(true, new[] { arrow[0], arrow[1], "Arrow_CCW_Brass@1" }), train(false, figure), train(false, jewel) };
        // Relations are computed, then the teeth are fitted outward from each spring's first gear,
        // each neighbour under a new tick, before any time runs.
        model.CalcRelationShipOfGears();
        foreach (Spring spring in UnityEngine.Object.FindObjectsOfType(typeof(Spring)))
            foreach (GearPart next in spring.GearParts[0].Nexts) { Spring.TickCounter++; next.FitTeethFromRecursively(spring.GearParts[0]); }

        Host.Run(3f);
        // After 3 s every finishing referee has started, though the check allows one that is
        // already done.
        Assert.All(done, r => Assert.InRange(r.GetCompleteRatio(), 0.01f, 1f));
        Host.Run(9f);
        // After 12 s in all, every spring-turned referee is complete, and the others never move
        // from 0.
        Assert.All(done, r => Assert.True(r.IsCompleted(), r.ToString()));
        Assert.All(notDone, r => Assert.False(r.IsCompleted(), r.ToString()));
        Assert.All(notDone, r => Assert.Equal(0f, r.GetCompleteRatio()));
        model.RemoveAllObjects();
        Host.Reset();
    }
}
