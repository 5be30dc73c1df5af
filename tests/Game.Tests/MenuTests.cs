/*
 * Each test plays the game from PublisherLogo through TestHost.Run with a script of waits, clicks,
 * taps, key presses, typed text and dialog answers. It then checks the transcript and the save
 * files. The transcript holds dialog lines, "== scene" dumps of drawn textures, and logged lines.
 * Menus supplies the shared steps: it writes a ClientData save into a fresh folder, expands a tap
 * into mouse lines, reads a control's rect from a dump, and sends queries to the test server,
 * waiting for each one to finish. Tests that change shared statics, the working directory or
 * environment variables restore them in finally.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

// G2-G5, G7-G12: the menus as a player reaches them from PublisherLogo, against the server stand-in.
public class MenuTests
{
    [Fact]
    public void MainMenuOpensItsPagesStartsTheGameAndAsksBeforeQuitting()
    {
        string data = TestHost.NewDataFolder();
        // The two web icons only log a browser call. The shop is opened and left again before the
        // start button leads to the floor menu.
        string run = TestHost.Run(data, "PublisherLogo", "wait 8", "click MainMenu_Like_English", "click Common_BottomIcon_MoreGame",
            "click Common_BottomIcon_Shop", "wait 2", "screen", "click Common_BottomIcon_Back", "wait 2",
            "click MainMenu_StartButton0", "wait 2", "screen");
        Assert.Contains("ShowWebBrowser http://social.example/puzzlegame.global", run);
        Assert.Contains("ShowWebBrowser http://m.gamestudio.example?lang=eng&game=10", run);
        Assert.Contains("== scene ShopMenu", run);
        Assert.Contains("== scene SelectFloorMenu", run);
        Assert.Contains("[SelectFloorMenu_Floor_Lobby]", run);
        // One run is enough to clear the first-start flag.
        Assert.False((bool)Menus.Data(data)["IsFirst"]);

        // This second run uses the same data folder. Escape on the main menu asks before quitting,
        // and Yes ends the run with "(terminated)".
        string quit = TestHost.Run(data, "PublisherLogo", "wait 8", "press Escape", "screen", "answer Yes");
        Assert.Contains("dialog: Quit / Do you want to quit WatchMender? [Yes|No]", quit);
        Assert.Contains("(terminated)", quit);
    }

    [Fact]
    public void ALockedFloorIsBoughtWithGoldAndThenOpensItsStages()
    {
        // 2500 gold covers the 2000 floor price and leaves 500.
        string data = Menus.Client(c => c.Gold = 2500);
        string run = TestHost.Run(data, "PublisherLogo", Menus.Lines("wait 8", "click MainMenu_StartButton0", "wait 2", Menus.Tap(450, 460), "wait 1",
            "click SelectFloorMenu_Floor_1st_Locked", "screen", "answer Yes", "wait 1", "screen", "click SelectFloorMenu_Floor_1st", "wait 2", "screen"));
        Assert.Contains("dialog: Open floor / Open this floor for 2000 gold? [Yes|No]", run);
        // Index 2 is the second dump, taken after the purchase. The three textures at x 200-299
        // and y 85 are the three digits.
        Assert.Equal(3, Regex.Matches(run.Split("== scene")[2], @"Texture +2\d\d +85 ").Count);   // the top bar's gold: 2,500 less 2000 is "500"
        Assert.Contains("== scene SelectStageMenu", run);
        Assert.Contains("[MenuTitle_Floor1st]", run);
        Hashtable saved = Menus.Data(data);
        Assert.Equal(500u, saved["Gold"]);
        // Opening floor 1 records its permission and also marks 01-03 as paid.
        Assert.Contains(1, ((ArrayList)saved["FloorPermissions"]).Cast<int>());
        Assert.Contains("01-03", ((ArrayList)saved["PaidStages"]).Cast<string>());
    }

    [Fact]
    public void AnUnpaidStageIsBoughtWithGoldAndAPaidOneOpensItsCards()
    {
        // 500 gold, with floor 1 open and current, so the start lands on floor 1's stages.
        string data = Menus.Client(c => { c.Gold = 500; c.SetFloorPermission(1, true); c.SetPaidStage("01-03"); c.CurrentFloorNumber = 1; });
        // The first tap on the stage offers it for gold. After Yes, the same tap opens its card
        // menu.
        string run = TestHost.Run(data, "PublisherLogo", Menus.Lines("wait 8", "click MainMenu_StartButton0", "wait 2", Menus.Tap(240, 460), "wait 2",
            Menus.Tap(188, 200), "screen", "answer Yes", "wait 1", Menus.Tap(188, 200), "wait 2", "screen"));
        Assert.Contains("dialog: Open stage / Open this stage for 300 gold? [Yes|No]", run);
        Assert.Contains("== scene SelectCardMenu", run);
        // 500 less the 300 stage price leaves 200.
        Assert.Equal(200u, Menus.Data(data)["Gold"]);
        Assert.Contains("01-00", ((ArrayList)Menus.Data(data)["PaidStages"]).Cast<string>());
    }

    [Fact]
    public void CardsAddToThePriceAndPlayTakesItThenStartsTheStage()
    {
        string data = Menus.Client(c => c.Gold = 170);
        // A first run creates the client user, so the score below can be saved under its number.
        TestHost.Run(data, "PublisherLogo", "wait 8");
        Menus.Ask(new ClientScore { ClientUserNo = Menus.UserNo(data), SerialNo = "00-00", Score = 450 }, "SaveClientScore");
        string run = TestHost.Run(data, "PublisherLogo", Menus.Lines("wait 8", "click MainMenu_StartButton0", "wait 2", Menus.Tap(240, 460), "wait 2",
            Menus.Tap(85, 200), "wait 2", "click SelectCardMenu_EasyCard0", "click SelectCardMenu_QuickCard0", "screen", "click SelectCardMenu_Go1", "wait 2", "screen"));
        // The card menu shows the score saved on the server.
        Assert.Matches("Stage Ranking = [1-9][0-9]*, Stage Score = 450", run);
        // Each chosen card shows its selected texture.
        Assert.Contains("[SelectCardMenu_EasyCard1]", run);
        Assert.Contains("[SelectCardMenu_QuickCard1]", run);
        Assert.Contains("Easy Level = 1", run);
        Assert.Contains("== scene PuzzlePlayer", run);
        Assert.Contains("part DestinationPivot_1_Brass", run);
        // Playing with both cards cost 150, which is 170 less 20.
        Assert.Equal(20u, Menus.Data(data)["Gold"]);
    }

    [Fact]
    public void PlayOnAStageWithoutItsFileLeavesTheCardsAndPlayToUse()
    {
        // This builds a copy of every resource except 00-00.bytes under root/src/Assets/Resources.
        string root = TestHost.NewDataFolder(), cwd = Directory.GetCurrentDirectory(), resources = Path.Combine(Application.dataPath, "Resources");
        foreach (string file in Directory.GetFiles(resources, "*", SearchOption.AllDirectories).Where(f => Path.GetFileName(f) != "00-00.bytes"))
        {
            string to = Path.Combine(root, "src", "Assets", "Resources", Path.GetRelativePath(resources, file));   // a copy of the game without 00-00's file
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(file, to);
        }
        string run;
        Directory.SetCurrentDirectory(root);   // the host's data path: the src/Assets nearest its working directory
        try
        {
            // Go1 on 00-00 finds no stage file, so the run stays on the card menu.
            run = TestHost.Run(TestHost.NewDataFolder(), "PublisherLogo", Menus.Lines("wait 8", "click MainMenu_StartButton0", "wait 2", Menus.Tap(240, 460), "wait 2",
                Menus.Tap(85, 200), "wait 2", "click SelectCardMenu_Go1", "wait 2", "click SelectCardMenu_EasyCard0", "screen"));
        }
        finally { Directory.SetCurrentDirectory(cwd); }
        Assert.Contains("NOT FOUND STAGE = 00-00", run);
        Assert.Contains("== scene SelectCardMenu", run);
        Assert.Contains("[SelectCardMenu_EasyCard1]", run);   // the cards answer again
    }

    // The device offline when the main menu first draws: its buttons come once the network does.
    [Fact]
    public void TheMainMenuDrawsItsButtonsOnceTheNetworkIsBack()
    {
        // The scene builder is saved so the finally block can put it back.
        Action<string> builder = Host.SceneBuilder;
        Host.Reset();
        try
        {
            Application.persistentDataPath = TestHost.NewDataFolder();
            // This builds the real scenes and loads MainMenu directly, without PublisherLogo.
            Host.SceneBuilder = Scenes.Build;
            MainMenu2.IsShowTermsOfUse = false;    // as a new start of the game
            OS.NetworkConnected = false;
            Host.LoadScene("MainMenu");
            // After one offline second, the start button is not yet drawn.
            Host.Run(1f);
            Assert.DoesNotContain(GUI.LastFrame, r => r.Texture == "MainMenu_StartButton0");
            OS.NetworkConnected = true;
            Host.Run(1f);
            Assert.Contains(GUI.LastFrame, r => r.Texture == "MainMenu_StartButton0");
        }
        finally { OS.NetworkConnected = true; Host.SceneBuilder = builder; Host.Reset(); }
    }

    [Fact]
    public void AShopPurchaseStaysUnpaidAndFreeGoldGivesNothing()
    {
        // 70 gold, which both actions must leave unchanged.
        string data = Menus.Client(c => c.Gold = 70);
        string run = TestHost.Run(data, "PublisherLogo", "wait 8", "click Common_BottomIcon_Shop", "wait 2", "click ShopMenu_Gold0_3500_Won", "screen",
            "answer Yes", "wait 1", "click ShopMenu_FreeGold0", "wait 1", "screen");
        Assert.Contains("[Common_StageNumber_G]", run);   // the packs' gold from the product list
        Assert.Contains("dialog: 3500 gold / Buy 3500 gold for 3,000원? [Yes|No]", run);
        // The purchase is logged as cancelled and unpaid, so it adds no gold. The free-gold button
        // adds none either.
        Assert.Contains("GooglePlay: purchase of 3500 gold cancelled, unpaid", run);
        Assert.Equal(70u, Menus.Data(data)["Gold"]);
    }

    [Fact]
    public void RankingListsTheScoresClientsSentAndTakesANewID()
    {
        string a = TestHost.NewDataFolder(), b = TestHost.NewDataFolder();
        TestHost.Run(a, "PublisherLogo", "wait 8");
        TestHost.Run(b, "PublisherLogo", "wait 8");
        // b's two scores add up to 1000000, above a's 900000, so b ranks first.
        Menus.Ask(new ClientScore { ClientUserNo = Menus.UserNo(a), SerialNo = "00-00", Score = 900000 }, "SaveClientScore");
        Menus.Ask(new ClientScore { ClientUserNo = Menus.UserNo(b), SerialNo = "00-00", Score = 800000 }, "SaveClientScore");
        Menus.Ask(new ClientScore { ClientUserNo = Menus.UserNo(b), SerialNo = "00-01", Score = 200000 }, "SaveClientScore");
        ClientTotalScoreList top = Menus.Ask(new ClientTotalScoreList { PageNum = 10 }, "LoadClientTotalScoreRankingList");

        // The run renames a to Mender and then opens the hall of fame.
        string run = TestHost.Run(a, "PublisherLogo", "wait 8", "click Common_BottomIcon_Ranking", "wait 2", "screen",
            "click RankingMenu_Button_ChangeName", "type Mender", "press Return", "wait 1", "click RankingMenu_Button_HonorBoard", "wait 1", "screen");
        Assert.Equal(new[] { Menus.UserNo(b), Menus.UserNo(a) }, new[] { top[0].ClientUserNo, top[1].ClientUserNo });
        Assert.Equal(new[] { 1000000u, 900000u }, new[] { top[0].Score, top[1].Score });
        Assert.Contains("TOTALRANKING FROM SERVER = 2", run);
        Assert.Contains("TOTALRANKING COUNT FROM SERVER = " + top.Count(), run);
        string id = (string)TestHost.ReadSave(a, "ClientUser.save")["ID"];
        // The typed name is appended to the guest ID.
        Assert.Matches("^Guest[0-9]+Mender$", id);
        // The server's record holds the same ID as the local save.
        ClientTotalScore mine = Menus.Ask(new ClientTotalScore { ClientUserNo = Menus.UserNo(a) }, "LoadClientTotalRanking");
        Assert.Equal(id, mine.ID);
        Assert.Contains("[RankingMenu_Button_Ranking]", run);             // on the hall of fame
    }

    [Fact]
    public void OptionsKeepTheVolumeForTheNextStartAndOpenTheCredits()
    {
        string data = TestHost.NewDataFolder();
        // This drags the volume knob from x 435 to x 300 at y 232, which must land between 0.4 and
        // 0.5.
        string run = TestHost.Run(data, "PublisherLogo", Menus.Lines("wait 8", "click Common_BottomIcon_Option", "wait 2", "mouse 435 232", "down 0",
            "mouse 300 232", "up 0", "wait 1", "screen"));
        Assert.Contains("[OptionMenu_VolumeSlider0]", run);
        float volume = Convert.ToSingle(TestHost.ReadSave(data, "Menu.save")["Volumn"]);
        Assert.InRange(volume, 0.4f, 0.5f);

        // A second run on the same data shows the slider at the same rect, so the volume was kept.
        // OK then opens the credits.
        string next = TestHost.Run(data, "PublisherLogo", "wait 8", "click Common_BottomIcon_Option", "wait 2", "screen", "click OptionMenu_OKButton0", "wait 2", "screen");
        Assert.Equal(Menus.Rect(run, "OptionMenu_VolumeSlider0"), Menus.Rect(next, "OptionMenu_VolumeSlider0"));
        Assert.Contains("== scene CreditsMenu", next);
    }

    [Fact]
    public void CreditsScrollAndGoBackToTheMainMenu()
    {
        string data = TestHost.NewDataFolder();
        // The credits are dumped twice, 10 seconds apart, and then Back returns to the main menu.
        string run = TestHost.Run(data, "PublisherLogo", "wait 8", "click Common_BottomIcon_Option", "wait 2", "click OptionMenu_OKButton0", "wait 2",
            "screen", "wait 10", "screen", "click Common_BottomIcon_Back", "wait 2", "screen");
        string[] screens = run.Split("== scene ");
        Assert.StartsWith("CreditsMenu", screens[1]);
        Assert.StartsWith("CreditsMenu", screens[2]);
        Assert.True(Menus.Rect(screens[2], "English_0")[1] < Menus.Rect(screens[1], "English_0")[1]);   // the first line moved up
        Assert.StartsWith("MainMenu", screens[3]);
    }

    [Fact]
    public void StoryScenesTypeTheirConversationsAndEndInTheirNextScene()
    {
        string data = TestHost.NewDataFolder();
        // Two clicks on the text box go through the prologue's dialogs. Skip then goes on to the
        // next scenes, and 45 seconds later the main menu shows.
        string run = TestHost.Run(data, "LongSentence", "wait 2", "screen", "click TextboxFull", "click TextboxFull", "wait 2", "screen",
            "click ButtonSkip", "wait 3", "screen", "wait 45", "screen");
        string[] screens = run.Split("== scene ");
        Assert.StartsWith("LongSentence", screens[1]);
        Assert.Contains("[Continue]", screens[2]);                          // the next dialog of the prologue (the icon shows in even seconds)
        Assert.StartsWith("AnimationEvent", screens[3]);
        Assert.Contains("[TextboxTalk]", screens[3]);
        Assert.Contains("[English_0]", screens[3]);
        Assert.StartsWith("MainMenu", screens[4]);
    }

    [Fact]
    public void EscapeAndTheBackIconWalkTheHistoryBack()
    {
        string data = TestHost.NewDataFolder();
        // This goes from floor to stage to card menu, then steps back with Escape, Back and
        // Escape, dumping after each step.
        string run = TestHost.Run(data, "PublisherLogo", Menus.Lines("wait 8", "click MainMenu_StartButton0", "wait 2", Menus.Tap(240, 460), "wait 2",
            Menus.Tap(85, 200), "wait 2", "screen", "press Escape", "wait 2", "screen", "click Common_BottomIcon_Back", "wait 2", "screen",
            "press Escape", "wait 2", "screen"));
        // The dumps show one step back each time.
        Assert.Equal(new[] { "SelectCardMenu", "SelectStageMenu", "SelectFloorMenu", "MainMenu" },
            Regex.Matches(run, "^== scene (\\w+)", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray());
    }
}

// What the menu tests share: a client's save written as the game writes it, taps, queries as the game sends them.
static class Menus
{
    /// <summary>
    /// Writes a ClientData save, shaped by set, into a new folder and returns that folder for
    /// TestHost.Run and Data.
    /// </summary>
    public static string Client(Action<ClientData> set)
    {
        string data = TestHost.NewDataFolder();
        // persistentDataPath is where SaveToFileForClientData writes. Slot 0 gives the file
        // ClientData_0.save that Data reads.
        Application.persistentDataPath = data;
        PuzzleModel.Singleton.ClientSlotNo = 0;
        // A new ClientData means no state from an earlier test reaches the save.
        PuzzleModel.Singleton.ClientData = new ClientData();
        set(PuzzleModel.Singleton.ClientData);
        PuzzleModel.Singleton.SaveToFileForClientData();
        return data;
    }

    public static Hashtable Data(string data) { return TestHost.ReadSave(data, "ClientData_0.save"); }
    public static uint UserNo(string data) { return (uint)TestHost.ReadSave(data, "ClientUser.save")["ClientUserNo"]; }

    // A finger's tap where the screen shows it (GUI coordinates).
    public static string[] Tap(float x, float y) { return new[] { "mouse " + x + " " + y, "down 0", "up 0" }; }
    /// <summary>
    /// Flattens plain strings and string arrays, such as Tap's three lines, into one script. Any
    /// other argument fails the string cast.
    /// </summary>
    public static string[] Lines(params object[] lines) { return lines.SelectMany(l => l as string[] ?? new[] { (string)l }).ToArray(); }

    // x, y, width, height of the first control drawn with that texture
    public static float[] Rect(string screen, string texture)
    {
        // First throws if no line ends with that bracketed texture.
        string line = screen.Split('\n').First(l => l.EndsWith("[" + texture + "]"));
        // The first token of the line is skipped, and the next four are read as invariant-culture
        // floats.
        return line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).Take(4).Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
    }

    public static T Ask<T>(T query, string action) where T : ClientObject
    {
        string error = null;
        // The query is sent to the test server's address.
        Environment.SetEnvironmentVariable("WATCHMENDER_SERVER", TestHost.Server.BaseUrl);
        // The error callback keeps the server's message. The coroutine is stepped, with a 2 ms
        // pause between steps, until it ends.
        IEnumerator step = query.QueryToServer(action, null, null, (o, message) => error = message);
        while (step.MoveNext()) Thread.Sleep(2);
        // Any error fails the test. Otherwise the query comes back filled in with the server's
        // answer.
        Assert.Null(error);
        return query;
    }
}
