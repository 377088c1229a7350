using System;
using GameServer;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// A multiplayer match as a client, through the host's scenes and the game server stand-in: ready, load and
/// spawn, turns, a crash, spectating, and the end of the match back in the lobby.
public class MatchTests : GameTest, IDisposable
{
    private readonly GameServerStandIn server;

    public MatchTests()
    {
        server = GameServerStandIn.Install();
    }

    public new void Dispose()
    {
        GameServerStandIn.Uninstall();
        base.Dispose();
    }

    /// Ann logs in from the host's menu (a test's own call makes her a paying member) and joins Bob's team.
    private void LogInAndJoin()
    {
        server.SetUserSecurityLevel("ann", (int)PlayerManager.SecurityLevel.PayingCustomer);
        MultiplayerTests.Menu("ann", "ann-pass");
        EngineDriver.Click("[L]ogin");
        EngineDriver.RunSeconds(1f);
        EngineDriver.Click("Join");
        EngineDriver.RunFrames(3);
    }

    /// Ann logs in, joins Bob's team and hits play: the server loads the level and spawns the teams until the
    /// round runs.
    private GameGroupData ReadyUntilRiding()
    {
        LogInAndJoin();
        EngineDriver.Click("[P]lay Multiplayer");
        GameGroupData group = GameManager.Instance.CurrentGameGroup;
        RunUntil(() => group.Level.IsSpawningFinished, 10f);
        return group;
    }

    [Fact]
    public void TheTracerSwitchInTheLobbyReachesTheServer()
    {
        LogInAndJoin();
        EngineDriver.Click("Tracer");
        EngineDriver.RunSeconds(1.5f);
        EngineDriver.PressKey(KeyCode.S, KeyCode.LeftControl);
        EngineDriver.RunFrames(3);
        EngineDriver.Click("Fenmenix's Tron Cycle");
        EngineDriver.RunFrames(3);
        Assert.Contains("You have not qualified for this tracer, yet!", EngineDriver.Screen());
    }

    [Fact]
    public void ReadyLoadsTheLevelAndSpawnsTheTeams()
    {
        GameGroupData group = ReadyUntilRiding();

        Assert.Equal("Level01_Arena", Application.loadedLevelName);
        Assert.Equal(new[] { "load Level01_Arena", "spawn Bob", "spawn Ann", "spawn Cleo" }, server.MatchLog);
        Assert.True(group.Level.IsPlaying);
        PlayerData self = GameManager.Instance.PlayerSelfData;
        Assert.True(self.IsAlive);
        Assert.True(PlayerManager.Instance.FindPlayerByName("Bob", false).CycleParameters.PlayerData.IsNetworkControlled);
        Assert.Same(self.CycleParameters.cameraReference, CameraManager.Instance.CameraMainFollowSide.target);
        string screen = EngineDriver.Screen();
        Assert.Contains("Ann: Riding", screen);
        Assert.Contains("Cleo: Riding", screen);
    }

    [Fact]
    public void ATurnIsSeenByTheServerAndAnImmediateOneWaitsForItsAnswer()
    {
        ReadyUntilRiding();
        MoveCycleDigitally cycle = GameManager.Instance.PlayerSelfData.CycleParameters.MoveCycleDigitally;
        EngineDriver.PressKey(KeyCode.RightArrow);
        EngineDriver.RunSeconds(0.5f);
        Assert.Contains("Ann turns Right", server.MatchLog);
        Assert.Equal(90f, cycle.transform.eulerAngles.y, 1);

        // Without the server's RPCServerHasFinishedTurn the cycle would ignore the server from now on.
        cycle.PowerUpHandler.immediateTurns = true;
        EngineDriver.PressKey(KeyCode.LeftArrow);
        EngineDriver.RunSeconds(0.2f);
        Assert.Contains("Ann's turn finished", server.MatchLog);
        Assert.Equal(0f, cycle.transform.eulerAngles.y, 1);
        Assert.Equal(0, cycle.IgnoreServerMessages);
    }

    [Fact]
    public void ACrashLeadsToSpectatingAndTheEndOfTheMatchBackToTheLobby()
    {
        GameGroupData group = ReadyUntilRiding();
        PlayerData self = GameManager.Instance.PlayerSelfData;
        // Ann rides straight on into Cleo's wall.
        RunUntil(() => !self.IsAlive, 5f);
        Assert.Contains("Ann crashed", server.MatchLog);
        Assert.Contains("Ann: Crashed", EngineDriver.Screen());

        EngineDriver.Click("View");
        EngineDriver.RunFrames(2);
        CameraManager cameras = CameraManager.Instance;
        PlayerData bob = PlayerManager.Instance.FindPlayerByName("Bob", false);
        Assert.True(cameras.IsSpectatorMode);
        Assert.Same(bob.CycleParameters.cameraReference, cameras.CameraMainFollowSide.target);
        Assert.Contains("Spectator(s): Ann", EngineDriver.Screen());

        EngineDriver.Click("Overview");
        EngineDriver.RunFrames(2);
        Assert.DoesNotContain("Spectator(s)", EngineDriver.Screen());
        Assert.False(cameras.CameraMain.gameObject.active);
        Assert.True(cameras.overviewCameras[0].gameObject.active);
        EngineDriver.Click(">");
        EngineDriver.RunFrames(2);
        Assert.True(cameras.overviewCameras[1].gameObject.active);
        Assert.Contains("Leave Spectator Mode", EngineDriver.Screen());

        // Cleo crashes: only Ann's team is left, bullet time, then the level ends; Ann watches Bob until then.
        EngineDriver.Click("View");
        RunUntil(() => group.TimeManager.IsBulletTime, 5f);
        Assert.Equal(1, bob.SpectatorCount);
        RunUntil(() => Application.loadedLevelName == "AStartup", 5f);
        EngineDriver.RunFrames(3);
        Assert.Equal(0, bob.SpectatorCount);
        Assert.Equal("end", server.MatchLog[server.MatchLog.Count - 1]);
        Assert.False(group.TimeManager.IsBulletTime);
        Assert.Contains("[P]lay Multiplayer", EngineDriver.Screen());
        Assert.Contains("Teams in Main Arena", EngineDriver.Screen());
    }

    [Fact]
    public void LeavingTheSpectatorModeBringsBackTheLobbyWhileTheMatchGoesOn()
    {
        ReadyUntilRiding();
        PlayerData self = GameManager.Instance.PlayerSelfData;
        RunUntil(() => !self.IsAlive, 5f);
        EngineDriver.Click("View");
        EngineDriver.RunFrames(2);

        EngineDriver.Click("Leave Spectator Mode");
        EngineDriver.RunFrames(2);
        Assert.Equal(0, PlayerManager.Instance.FindPlayerByName("Bob", false).SpectatorCount);
        RunUntil(() => Application.loadedLevelName == "AStartup", 3f);
        EngineDriver.RunFrames(3);
        Assert.DoesNotContain("end", server.MatchLog);
        Assert.Contains("[P]lay Multiplayer", EngineDriver.Screen());

        // The server's end of the level leaves the lobby as it is.
        RunUntil(() => server.MatchLog.Contains("end"), 5f);
        EngineDriver.RunFrames(2);
        Assert.False(GameManager.Instance.CurrentGameGroup.TimeManager.IsBulletTime);
        Assert.Equal("AStartup", Application.loadedLevelName);
    }
}
