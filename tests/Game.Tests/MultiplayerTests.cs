/*
 * Drives the host's startup menu through multiplayer against GameServerStandIn, which the
 * constructor installs for each test and Dispose removes. Menu clears the static
 * preference-loading flag, writes the login preferences and loads AStartup. It then steps frames
 * until the failing web session has set the player to Illegal, and only after that raises the
 * level to PayingCustomer. Login clicks the login button and runs a second of frames. Each test
 * then checks network flags, GameManager and PlayerManager data and the rendered screen text, so
 * frames must run between every action and its check.
 */
using System;
using System.Reflection;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

/// Multiplayer from the host's menu scene against the game server stand-in: login, host list, lobby, chat, changes, disconnect.
public class MultiplayerTests : GameTest, IDisposable
{
    /// <summary>
    /// Kept so tests can set a user's level on the server before login, or end the connection from
    /// the server side.
    /// </summary>
    private readonly GameServerStandIn server;

    public MultiplayerTests()
    {
        server = GameServerStandIn.Install();
    }

    /// <summary>
    /// Hides the base Dispose with new; the server is uninstalled before the base class runs its
    /// own cleanup.
    /// </summary>
    public new void Dispose()
    {
        GameServerStandIn.Uninstall();
        base.Dispose();
    }

    /// The host's menu scene, with the login data remembered in the preferences and multiplayer chosen.
    internal static NetworkManager Menu(string userName, string password)
    {
        // A fresh start of the program: the loaded-preferences flag lives as long as the program.
        typeof(GUIMainConfigPersistence).GetField("hasLoadedPreferences", BindingFlags.NonPublic | BindingFlags.Static)
            .SetValue(null, false);
        PlayerPrefs.SetString("PlayerName", "Rider");
        PlayerPrefs.SetString("UserName", userName);
        // Only the encrypted form of the password is kept in the preferences.
        PlayerPrefs.SetString("UserData", RenraVelUnityUtils.Encrypt(password));
        PlayerPrefs.SetInt("SelectedGameType", (int)GUIMainConfig.GameType.Multiplayer);
        // The portal is not part of these jobs: the web session fails at once.
        Host.Scenes.Register("http://127.0.0.1:1/");
        EngineDriver.LoadScene("AStartup");
        PlayerData self = GameManager.Instance.PlayerSelfData;
        // The failed web session locks the game; then the test's own call: only a paid level sees the
        // multiplayer menu.
        DateTime end = DateTime.Now.AddSeconds(10);
        // Waits at most ten seconds of wall-clock time, one frame every 5 ms. Raising the level
        // before the Illegal lock arrives would let that lock override it.
        while (self.SecurityLevel != PlayerManager.SecurityLevel.Illegal && DateTime.Now < end) {
            Thread.Sleep(5);
            EngineDriver.RunFrame();
        }
        // Set after the lock so it is not overwritten; the next frame lets the menu act on the
        // paid level.
        self.SecurityLevel = PlayerManager.SecurityLevel.PayingCustomer;
        EngineDriver.RunFrame();
        return NetworkManager.Instance;
    }

    private static void Login()
    {
        // Clicks the button by its label, then runs a second of frames for the server's answers to
        // arrive.
        EngineDriver.Click("[L]ogin");
        EngineDriver.RunSeconds(1f);
    }

    private void LoginAsPayingAnn()
    {
        // The level is raised on the server's user record first, because in AKnownUser the level
        // the client ends with comes from the server's data.
        server.SetUserSecurityLevel("ann", (int)PlayerManager.SecurityLevel.PayingCustomer);
        Menu("ann", "ann-pass");
        Login();
    }

    /// <summary>
    /// The frame between typing and Return lets the field take the text; the frame after Return
    /// lets the line be sent and shown.
    /// </summary>
    private static void Chat(string line)
    {
        EngineDriver.Type(line);
        EngineDriver.RunFrame();
        EngineDriver.PressKey(KeyCode.Return);
        EngineDriver.RunFrame();
    }

    [Fact]
    public void AKnownUserLogsInAsARegisteredUserAndGetsTheServersPlayersAndGroups()
    {
        // The test sets none of the ID, level, vehicle type, player count, scores or groups
        // checked below; they all come from the server's data at login.
        NetworkManager network = Menu("Ann", "ann-pass");
        Login();

        PlayerData self = GameManager.Instance.PlayerSelfData;
        Assert.True(Network.isClient);
        Assert.True(network.HasConnected);
        Assert.Equal(101, self.UniqueID);
        Assert.Equal("Ann", self.PlayerName);
        Assert.Equal(PlayerManager.SecurityLevel.RegisteredUser, self.SecurityLevel);
        Assert.Equal(PlayerData.VehicleType.JumpmaStarr, self.MaxQualifiedVehicleType);
        Assert.Equal(4, PlayerManager.Instance.PlayerCount);
        Assert.Equal(12, PlayerManager.Instance.FindPlayerByName("Bob", false).Stats.SessionCount);
        Assert.Equal("Main Arena", GameManager.Instance.CurrentGameGroup.GameGroupName);
        Assert.Equal(new[] { "Blue Lightning", "Red Fury" },
            GameManager.Instance.CurrentGameGroup.TeamsCopy.ConvertAll(t => t.TeamName).ToArray());
        Assert.Equal("Bob", GameManager.Instance.CurrentGameGroup.GetTeam(11).TeamMembers[0].PlayerName);
    }

    [Fact]
    public void AWrongPasswordShowsTheAuthenticationError()
    {
        // With a wrong password the client never connects and the game stays on its local group,
        // shown by the group name.
        Menu("ann", "guess");
        Login();

        Assert.False(Network.isClient);
        Assert.False(NetworkManager.Instance.HasConnected);
        Assert.Contains("Authentication failed - unknown user name or wrong password!", EngineDriver.Screen());
        Assert.Equal("Local Game", GameManager.Instance.CurrentGameGroup.GameGroupName);
    }

    [Fact]
    public void TheHostListCarriesTheVersionThatTheBuildMustMatch()
    {
        NetworkManager network = Menu("ann", "ann-pass");
        // This build's version comment is set below the server's version, so the login stops on
        // the mismatch message and no client connection is made.
        network.mpGameComment = "0.87";
        Login();

        Assert.False(Network.isClient);
        Assert.Contains("Server currently running is for version 0.88, this build is for 0.87!", EngineDriver.Screen());
    }

    [Fact]
    public void ATeamCreatedAndJoinedInTheLobbyComesBackFromTheServer()
    {
        LoginAsPayingAnn();
        Assert.Contains("Teams in Main Arena", EngineDriver.Screen());

        // The + button asks the server for a new team; after three frames the team is read back by
        // its ID, 22.
        EngineDriver.Click("+");
        EngineDriver.RunFrames(3);
        TeamData created = GameManager.Instance.CurrentGameGroup.GetTeam(22);
        Assert.Equal("Ann's Team 3", created.TeamName);

        EngineDriver.Click("Join");
        EngineDriver.RunFrames(3);
        Assert.Equal("Blue Lightning", GameManager.Instance.PlayerSelfData.Team.TeamName);
    }

    [Fact]
    public void ChatCommandsSendInTheirModes()
    {
        LoginAsPayingAnn();
        EngineDriver.Click("Join");
        EngineDriver.RunFrames(3);
        EngineDriver.PressKey(KeyCode.Return);
        EngineDriver.RunFrames(2);

        // The chat window scrolls to the line before the newest.
        string shown = "";
        // Capturing the screen after each line, instead of once at the end, keeps every reply in
        // the collected text; the final /g line pushes the unknown-name reply into the captured
        // view.
        foreach (string line in new[] { "/g hello", "/team go", "/tell Dan psst", "/all hi all", "/tell Ann me", "/tell Zed x", "/g bye" }) {
            Chat(line);
            shown += EngineDriver.Screen();
        }

        foreach (string text in new[] { "You: hello", "You tell team: go", "You whisper to Dan: psst", "You tell all: hi all",
                                        "Ann whispers to you: me", "Zed is currently not online or name was misspelled" }) {
            Assert.Contains(text, shown);
        }
    }

    [Fact]
    public void ANameInUseAndAnUnqualifiedTracerAreRefused()
    {
        LoginAsPayingAnn();
        EngineDriver.Click("Change");
        EngineDriver.RunFrame();
        // The name is set on the player data directly instead of being typed. The server refuses
        // "bob" although the listed player is "Bob", so names are compared without regard to case.
        GameManager.Instance.PlayerSelfData.PlayerName = "bob";
        EngineDriver.Click("Store");
        EngineDriver.RunFrames(3);
        Assert.Contains("Please use another name - this one is in use!", EngineDriver.Screen());

        GameManager.Instance.PlayerSelfData.PlayerName = "Annie";
        EngineDriver.Click("Store");
        EngineDriver.RunFrames(3);
        Assert.DoesNotContain("this one is in use", EngineDriver.Screen());
        // An accepted name ends the editing state, so UpdatePlayerData goes back to false.
        Assert.False(GUIMainConfig.Instance.Persistence.UpdatePlayerData);

        // Calls the server's vehicle-change RPC directly, asking for a tracer the player has not
        // qualified for; the refusal comes back as screen text.
        GameManager.Instance.networkView.RPC("RPCPlayerChangedVehicleServer", RPCMode.Server,
            (int)PlayerData.VehicleType.TRaceONCycleFenmenix);
        EngineDriver.RunFrames(2);
        Assert.Contains("You have not qualified for this tracer, yet!", EngineDriver.Screen());
    }

    [Fact]
    public void TheServerDroppingTheClientBringsBackTheLoginMenu()
    {
        LoginAsPayingAnn();
        // The server ends the connection. Half a second of frames is enough for the client to
        // return to AStartup, fall back to the local group and show the login button again.
        server.DropClient();
        EngineDriver.RunSeconds(0.5f);

        Assert.False(Network.isClient);
        Assert.False(NetworkManager.Instance.HasConnected);
        Assert.Equal("AStartup", Application.loadedLevelName);
        Assert.Equal("Local Game", GameManager.Instance.CurrentGameGroup.GameGroupName);
        Assert.Contains("[L]ogin", EngineDriver.Screen());
    }

}
