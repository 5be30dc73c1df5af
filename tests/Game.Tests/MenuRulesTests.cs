/*
 * Drives the game from PublisherLogo with scripted input through TestHost.Run, starting from saves
 * that Menus.Client prepares. Each test then checks the printed transcript and the save file read
 * back through Menus.Data. The transcript holds dialog lines, "== scene" dumps and bracketed
 * texture names. Some rules are checked straight on ClientData, on the server through Menus.Ask,
 * or on a BMFont read from a font file written byte by byte.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The rules under the menus: what gold buys and what too little gold refuses, the floors' pass marks and medals,
// the ranking's pages, the install coupon that gives gold once and the menus' bitmap font.
public class MenuRulesTests
{
    [Fact]
    public void TooLittleGoldOrAClosedWayRefusesFloorsStagesAndCards()
    {
        // 1999 gold is one short of the 2000 that opening a floor costs.
        string data = Menus.Client(c => c.Gold = 1999);
        // One run meets three refusals: a locked stage, a floor whose lower floor is closed, and a
        // floor the gold cannot pay for. Answering Yes to the last one leads to the shop.
        string floors = TestHost.Run(data, "PublisherLogo", Menus.Lines("wait 8", "click MainMenu_StartButton0", "wait 2", Menus.Tap(240, 460), "wait 2",
            Menus.Tap(188, 200), "screen", "answer Yes", "press Escape", "wait 2", Menus.Tap(450, 460), "wait 1", Menus.Tap(450, 460), "wait 1",
            Menus.Tap(240, 460), "screen", "answer Yes", Menus.Tap(30, 460), "wait 1", Menus.Tap(240, 460), "screen", "answer Yes", "wait 2", "screen"));
        Assert.Contains("dialog: Locked stage / Clear the previous stage of the lobby first. [Yes]", floors);
        Assert.Contains("dialog: Locked floor / Open the floor below first. [Yes]", floors);
        Assert.Contains("dialog: Not enough gold / Opening this floor needs 2000 gold. Go to the shop? [Yes|No]", floors);
        Assert.Contains("== scene ShopMenu", floors);
        // A refusal spends nothing: the gold is still 1999, and only floor 0 is open.
        Assert.Equal(1999u, Menus.Data(data)["Gold"]);
        Assert.Equal(new ArrayList { 0 }, Menus.Data(data)["FloorPermissions"]);

        // 120 gold is below both the 300 a stage costs and the play price. Floor 1 is open with
        // 01-03 paid, and start lands on floor 1.
        data = Menus.Client(c => { c.Gold = 120; c.SetFloorPermission(1, true); c.SetPaidStage("01-03"); c.CurrentFloorNumber = 1; });
        // The stage offer is declined with No. A paid stage's cards and Go then ask for more gold
        // than there is, and Yes leads to the shop.
        string stages = TestHost.Run(data, "PublisherLogo", Menus.Lines("wait 8", "click MainMenu_StartButton0", "wait 2", Menus.Tap(240, 460), "wait 2",
            Menus.Tap(188, 200), "screen", "answer No", Menus.Tap(85, 200), "wait 2", "click SelectCardMenu_EasyCard0", "click SelectCardMenu_QuickCard0",
            "click SelectCardMenu_Go", "screen", "answer Yes", "wait 2", "screen"));
        Assert.Contains("dialog: Not enough gold / Opening this stage needs 300 gold. Go to the shop? [Yes|No]", stages);
        Assert.Contains("dialog: Not enough gold / You do not have enough gold to play. Go to the shop? [Yes|No]", stages);
        Assert.Contains("== scene ShopMenu", stages);
        Assert.Equal(120u, Menus.Data(data)["Gold"]);
        // The declined stage was not bought.
        Assert.DoesNotContain("01-00", ((ArrayList)Menus.Data(data)["PaidStages"]).Cast<string>());
    }

    [Fact]
    public void AFloorPassesAtItsShareOfScoredStagesAndStagesShowTheirMedals()
    {
        // This works on ClientData alone, with no game run.
        var c = new ClientData();
        // StageInfos[1] holds the lobby, floor 0. Five of its ten stages scored is 5 / 10 = 50%.
        foreach (StageInfo s in StageInfo.StageInfos[1].Take(5)) c.SetStageScore(s.SerialNo, 1);
        Assert.Equal(50, c.GetFloorCompletedPercentage(0));
        Assert.False(c.IsCompletedFloor(0));                    // the lobby passes at 60%
        // A sixth scored stage makes 6 / 10 = 60%, the lobby's pass mark.
        c.SetStageScore("00-05", 1);
        Assert.True(c.IsCompletedFloor(0));
        // StageInfos[0] holds B1, floor -1. Five of its seven stages is 5 / 7 = 71.4%, reported as
        // 71.
        foreach (StageInfo s in StageInfo.StageInfos[0].Take(5)) c.SetStageScore(s.SerialNo, 1);
        Assert.Equal(71, c.GetFloorCompletedPercentage(-1));
        Assert.False(c.IsCompletedFloor(-1));                   // B1 passes at 80%
        // Every stage was scored 1, so the total is the 6 lobby stages plus the 5 on B1.
        Assert.Equal(6u + 5u, c.GetTotalStageScore());

        // Three lobby stages get three different scores, meant to show one medal of each kind.
        // Three more are scored 1, for 6 of 10 stages in all.
        string data = Menus.Client(d => { d.SetStageScore("00-00", 470); d.SetStageScore("00-01", 650); d.SetStageScore("00-02", 100);
            foreach (StageInfo s in StageInfo.StageInfos[1].Skip(3).Take(3)) d.SetStageScore(s.SerialNo, 1); });
        string run = TestHost.Run(data, "PublisherLogo", Menus.Lines("wait 8", "click MainMenu_StartButton0", "wait 2", "screen", Menus.Tap(240, 460), "wait 2", "screen"));
        // The yellow gauge's width is 60% of 392, which is 235.2, compared with zero decimal
        // places.
        Assert.Equal(392 * 0.6f, Menus.Rect(run, "SelectFloorMenu_GaugeBarYellow")[2], 0);
        Assert.Contains("[SelectStageMenu_MedalGold]", run);
        Assert.Contains("[SelectStageMenu_MedalSilver]", run);
        Assert.Contains("[SelectStageMenu_MedalBronze]", run);
    }

    [Fact]
    public void TheRankingPagesTenAtATime()
    {
        // Eleven users each save one score on 00-00 (100 to 110), which is more than one page of
        // ten.
        for (int i = 0; i < 11; i++)
        {
            ClientUser user = Menus.Ask(new ClientUser(), "SaveClientUser");
            Menus.Ask(new ClientScore { ClientUserNo = user.ClientUserNo, SerialNo = "00-00", Score = (uint)(100 + i) }, "SaveClientScore");
        }
        // The server is shared with other tests, so the total is read back rather than assumed to
        // be 11.
        uint total = Menus.Ask(new ClientTotalScoreList(), "LoadClientTotalScoreRankingList").TotalCount;
        string run = TestHost.Run(TestHost.NewDataFolder(), "PublisherLogo", "wait 8", "click Common_BottomIcon_Ranking", "wait 2", "screen",
            "click RankingMenu_Button_NextBoard", "wait 1", "screen", "click RankingMenu_Button_PreviousBoard", "wait 1");
        // The game logs this count once for each page it loads: first page, next page, previous
        // page.
        string[] counts = Regex.Matches(run, "TOTALRANKING COUNT FROM SERVER = (\\d+)").Select(m => m.Groups[1].Value).ToArray();
        // The second page holds whatever is left after ten, at most ten. Going back shows a full
        // page of ten again.
        Assert.Equal(new[] { "10", Math.Min(10, total - 10).ToString(), "10" }, counts);
        // screens[0] is the output before the first dump, so screens[1] and screens[2] are the
        // first and second pages.
        string[] screens = run.Split("== scene ");
        Assert.DoesNotContain("[RankingMenu_Button_PreviousBoard]", screens[1]);
        Assert.Contains("[RankingMenu_Button_NextBoard]", screens[1]);
        Assert.Contains("[RankingMenu_Button_PreviousBoard]", screens[2]);
    }

    /// <summary>
    /// A component whose OnGUI runs Draw, so the test can draw a word during a frame's GUI pass. A
    /// null Draw draws nothing.
    /// </summary>
    class Driver : MonoBehaviour { public Action Draw; void OnGUI() { if (Draw != null) Draw(); } }

    // A font of two pages as the bitmap font tool writes it: each glyph takes its own page's texture, a word's glyphs stand side by side.
    [Fact]
    public void ABitmapFontNamesEachGlyphsPageAndSetsAWordsGlyphsSideBySide()
    {
        // The real data path is kept in data so the finally block can restore it.
        string data = Application.dataPath, root = TestHost.NewDataFolder(), gui = Path.Combine(root, "Resources", "GUI2", "480x800");
        Directory.CreateDirectory(gui);
        // Each page name needs a texture file in the folder, and both are copies of one existing
        // image.
        foreach (string page in new[] { "Wide_0", "P_1" }) File.Copy(Path.Combine(data, "Resources", "GUI2", "480x800", "English_0.png"), Path.Combine(gui, page + ".png"));
        var bytes = new MemoryStream();
        using (var w = new BinaryWriter(bytes))
        {
            // The binary BMFont header: the bytes "BMF" and version 3. Each block after it is a
            // type byte followed by a 32-bit byte count.
            w.Write(Encoding.ASCII.GetBytes("BMF\u0003"));
            // Block 2 (common) is 15 bytes: line height 24, base 19, scale 256 by 128, and 2 pages
            // as five 16-bit values, then five zero bytes for the remaining flag and channel
            // fields.
            w.Write((byte)2); w.Write(15u); w.Write(new ushort[] { 24, 19, 256, 128, 2 }.SelectMany(BitConverter.GetBytes).ToArray()); w.Write(new byte[5]);   // common: 2 pages
            // Block 3 (pages) is 19 bytes: "Wide_0.png\0" is 11 and "P_1.png\0" is 8. By this
            // order, page 0 is Wide_0 and page 1 is P_1.
            w.Write((byte)3); w.Write(19u); w.Write(Encoding.ASCII.GetBytes("Wide_0.png\0P_1.png\0"));
            // Block 4 (chars) holds 20 bytes per glyph, so 3 glyphs take 60.
            w.Write((byte)4); w.Write(60u);
            foreach (char c in "ABC")   // id, x, y, width, height, xoffset, yoffset, xadvance, page, channel
            {
                // x is 16 times the letter's index (A 0, B 16, C 32). Width is 10, height 18, both
                // offsets 0, and the advance is 12.
                w.Write((uint)c); w.Write(new short[] { (short)(16 * (c - 'A')), 0, 10, 18, 0, 0, 12 }.SelectMany(BitConverter.GetBytes).ToArray());
                w.Write((byte)(c == 'C' ? 0 : 1)); w.Write((byte)15);
            }
        }
        // The file name without .bytes, "Two", is the font name passed to BMFont.
        File.WriteAllBytes(Path.Combine(gui, "Two.bytes"), bytes.ToArray());
        // Reset runs before the test and again in finally, so no GUI state or objects leak into
        // other tests.
        Host.Reset();
        try
        {
            // This points the data path at the folder built above, so the font and its pages are
            // read from there.
            Application.dataPath = root;
            var font = new BMFont(new GameObject("Font"), "Two", "480x800");
            Assert.Equal(new[] { "P_1", "P_1", "Wide_0" }, "ABC".Select(c => font.DrawCharOnGUI(Vector2.zero, c).textureName));
            new GameObject("Word").AddComponent<Driver>().Draw = () => font.DrawWordOnGUI(100, 50, "ABC");
            Host.Frame();
            // Each x is divided by GUIScaleX to get back to the coordinates given. The glyphs
            // stand 12 apart, from 100: 100, 112 and 124.
            Assert.Equal(new[] { 100f, 112f, 124f }, GUI.LastFrame.Select(r => r.Rect.x / PuzzleModel.GUIScaleX));
        }
        finally { Application.dataPath = data; Host.Reset(); }
    }

    [Fact]
    public void AnInstallCouponGivesGoldToBothOnceAndNotForOnesOwn()
    {
        // Client a sends the coupon and client b registers it.
        string a = TestHost.NewDataFolder(), b = TestHost.NewDataFolder();
        string invite = TestHost.Run(a, "PublisherLogo", "wait 8", "click MainMenu_KakaoTalk", "screen", "answer Yes", "wait 2");
        Assert.Contains("dialog: Invite friends / Send an invitation coupon to your friends? You get gold when they register it. [Yes|No]", invite);
        // The serial comes from the logged line, and the share link must carry "register coupon
        // <serial>" with + in place of spaces.
        string serial = Regex.Match(invite, "FETCHED COUPON = (\\S+)").Groups[1].Value;
        Assert.Matches("kakaolink://sendurl\\?.*register\\+coupon\\+" + serial, invite);

        // b runs once with no clipboard text before the run that finds the coupon.
        TestHost.Run(b, "PublisherLogo", "wait 8");
        string register;
        try
        {
            // The clipboard variable holds the text a friend would paste. The finally block clears
            // it so later runs see no coupon.
            Environment.SetEnvironmentVariable("WATCHMENDER_CLIPBOARD", "Register coupon " + serial + " in the options menu");
            register = TestHost.Run(b, "PublisherLogo", "wait 8", "screen", "answer Yes", "wait 2", "screen", "answer Ok", "click Common_BottomIcon_Option", "wait 2", "screen");
        }
        finally { Environment.SetEnvironmentVariable("WATCHMENDER_CLIPBOARD", null); }
        Assert.Contains("dialog: Register coupon / Register the coupon " + serial + "? [Yes|No]", register);
        Assert.Contains("dialog: Register coupon / Coupon registered. You received 1000 gold. [Ok]", register);
        // After registering, OptionMenu_SignUpButton0 no longer shows in b's options.
        Assert.DoesNotContain("[OptionMenu_SignUpButton0]", register);
        Assert.Equal(1000u, Menus.Data(b)["Gold"]);
        Assert.True((bool)TestHost.ReadSave(b, "ClientUser.save")["UsedInstallCoupon"]);
        // The same serial is sent again for b straight to the server. State 1 with 0 gold means it
        // was refused.
        var again = Menus.Ask(new RegisterCoupon(new ClientUser { ClientUserNo = Menus.UserNo(b) }) { Serial = serial }, "ReceiveInstallCoupon");
        Assert.Equal(1, again.State);
        Assert.Equal(0u, again.ReceivedGold);

        // a's next run first shows the reward dialog. a then tries to register its own serial
        // through the options menu, which is refused.
        string reward = TestHost.Run(a, "PublisherLogo", "wait 8", "screen", "answer Ok", "click Common_BottomIcon_Option", "wait 2",
            "click OptionMenu_SignUpButton0", "type " + serial, "press Return", "wait 2", "screen");
        Assert.Contains("dialog: Invitation reward / 1 friends registered your coupon. You received 1000 gold. [Ok]", reward);
        Assert.Contains("dialog: Coupon error / This coupon cannot be registered. [Ok]", reward);
        // a's 1000 gold comes from the reward alone, since its own coupon gives nothing.
        Assert.Equal(1000u, Menus.Data(a)["Gold"]);
    }
}
