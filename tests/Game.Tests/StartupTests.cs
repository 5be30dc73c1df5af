/*
 * Starts the game twice on one data folder: the first run must reach the main menu, register one
 * user on the server and write ClientUser.save; the second must show that saved ID without
 * registering another.
 */
using System.IO;
using Xunit;

// G1: PublisherLogo → DeveloperLogo → MainMenu, with a client user registered on the score server.
public class StartupTests
{
    [Fact]
    public void GameStartsAtTheMainMenuWithANewClientUserThatTheNextStartReuses()
    {
        string data = TestHost.NewDataFolder();
        // The server is shared by every test, so user counts are compared with this earlier value
        // rather than with zero.
        int users = TestHost.Server.UserCount;

        string first = TestHost.Run(data, "PublisherLogo", "wait 8", "screen");
        Assert.Contains("== scene MainMenu", first);
        Assert.Contains("[MainMenu_MainTitle]", first);
        Assert.Contains("[MainMenu_StartButton0]", first);
        Assert.Contains("[Common_BottomIcon_Option]", first);
        Assert.Equal(users + 1, TestHost.Server.UserCount);
        Assert.True(File.Exists(Path.Combine(data, "ClientUser.save")));
        string id = (string)TestHost.ReadSave(data, "ClientUser.save")["ID"];

        string second = TestHost.Run(data, "PublisherLogo", "wait 8", "screen");
        Assert.Contains("== scene MainMenu", second);
        Assert.Contains("USER ID = " + id, second);
        Assert.Equal(users + 1, TestHost.Server.UserCount);
    }
}
