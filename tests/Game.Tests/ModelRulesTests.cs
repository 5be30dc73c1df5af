/*
 * Checks the save format, server refusals and sentence lookups. A Hashtable goes through
 * HashtableToBinary and Crypto3DES and back, and every value is compared. Two queries the server
 * refuses must pass its message to the error callback. The device language is changed through
 * Application.systemLanguage to check which sentences, word wrapping and language name the game
 * picks, and finally sets it back.
 */
using System;
using System.Collections;
using Xunit;

// The rules under the start-up: the game's binary and encrypted save format, the server queries' failures, and the sentence lookups.
public class ModelRulesTests
{
    [Fact]
    public void SaveFormatRoundTripsEveryValueKindThroughTheCipher()
    {
        var inner = new Hashtable { { "Score", 4200u }, { "Paid", new ArrayList { "00-00", "00-01" } } };
        // One value of each kind: uint, int, a long beyond 32 bits, float, double, bool, a
        // non-ASCII string, a UTC DateTime, null and a nested table.
        var ht = new Hashtable
        {
            { "Gold", 1500u }, { "Count", -3 }, { "Big", 1L << 40 }, { "Ratio", 0.25f }, { "Pi", Math.PI },
            { "IsFirst", true }, { "ID", "가나 Guest" }, { "When", new DateTime(2026, 12, 10, 1, 2, 3, DateTimeKind.Utc) },
            { "None", null }, { "Stages", inner },
        };
        byte[] cipher = Crypto3DES.Encrypt3DES(PuzzleModel.HashtableToBinary(ht));
        // The ASCII part of the ID must not appear anywhere in the encrypted bytes.
        Assert.Equal(-1, cipher.AsSpan().IndexOf(System.Text.Encoding.UTF8.GetBytes("Guest")));   // not readable on disk
        Hashtable back = PuzzleModel.BinaryToHashtable(Crypto3DES.Decrypt3DES(cipher));

        foreach (string key in new[] { "Gold", "Count", "Big", "Ratio", "Pi", "IsFirst", "ID", "When" })
            Assert.Equal(ht[key], back[key]);
        // The null entry keeps its key.
        Assert.True(back.ContainsKey("None"));
        Assert.Null(back["None"]);
        var stages = (Hashtable)back["Stages"];
        Assert.Equal(4200u, stages["Score"]);
        Assert.Equal(new ArrayList { "00-00", "00-01" }, (ArrayList)stages["Paid"]);

        // The string overloads round-trip text as well.
        string text = Crypto3DES.Encrypt3DES("{\"Action\":\"SaveClientUser\"}");
        Assert.Equal("{\"Action\":\"SaveClientUser\"}", Crypto3DES.Decrypt3DES(text));
    }

    [Fact]
    public void QueriesTheServerRefusesReachTheErrorCallback()
    {
        string error = null;
        Environment.SetEnvironmentVariable("WATCHMENDER_SERVER", TestHost.Server.BaseUrl);
        // There is no client user 999999, and the server's message reaches the callback unchanged.
        IEnumerator step = new ClientTotalScore { ClientUserNo = 999999 }.QueryToServer("LoadClientTotalRanking", null, null, (o, message) => error = message);
        while (step.MoveNext()) System.Threading.Thread.Sleep(2);
        Assert.Equal("Unknown client user 999999.", error);

        error = null;
        // The user ID is right but the password is wrong.
        PuzzleModel.Singleton.User.ID = "admin";
        PuzzleModel.Singleton.User.Password = "not the password";
        step = new PuzzleGroupList().QueryToServer("LoadPuzzleGroupList", null, null, (o, message) => error = message);
        while (step.MoveNext()) System.Threading.Thread.Sleep(2);
        Assert.Equal("Wrong user.", error);
    }

    [Fact]
    public void SentencesAndConversationsComeFromTheLanguageOrFallBackToEnglish()
    {
        try
        {
            UnityEngine.Application.systemLanguage = UnityEngine.SystemLanguage.English;
            Assert.Equal("Yes", DialogManager.GetSentence("DIA-YES"));
            // An unknown key comes back as the key itself, while an unknown conversation is null.
            Assert.Equal("NO-SUCH-KEY", DialogManager.GetSentence("NO-SUCH-KEY"));
            Assert.Null(DialogManager.GetConversation("NO-SUCH-KEY"));
            Conversation opening = DialogManager.GetConversation("00-00-0");
            Assert.True(opening.Count > 0);
            Assert.False(string.IsNullOrEmpty(opening[0].Text));
            string english = DialogManager.GetSentence("DIA-DIFF-PHONE");

            UnityEngine.Application.systemLanguage = UnityEngine.SystemLanguage.Korean;   // the device's language
            Assert.NotEqual("Yes", DialogManager.GetSentence("DIA-YES"));        // Korean has its own
            Assert.Equal(english, DialogManager.GetSentence("DIA-DIFF-PHONE"));  // missing in Korean: English
            // Korean text is word-wrapped and Japanese text is not.
            Assert.True(PuzzleModel.WordWrap());
            UnityEngine.Application.systemLanguage = UnityEngine.SystemLanguage.Japanese;
            Assert.Equal("Japanese", PuzzleModel.Language());
            Assert.False(PuzzleModel.WordWrap());
            Assert.Equal("Yes", DialogManager.GetSentence("DIA-YES"));           // no Japanese sentences: English
            PuzzleModel.IsOnlyKorean = true;                                      // a Korean-only build ignores the device
            Assert.Equal("Korean", PuzzleModel.Language());
        }
        finally
        {
            // Both statics are reset so later tests see English and the device's language.
            PuzzleModel.IsOnlyKorean = false;
            UnityEngine.Application.systemLanguage = UnityEngine.SystemLanguage.English;
        }
    }
}
