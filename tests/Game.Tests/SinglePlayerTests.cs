/*
 * Plays single-player levels through EngineDriver. PlayUntilRiding returns a group whose riders
 * are moving; tests then steer with arrow keys, force crashes by calling
 * CycleCollisions.CycleCrashed with a chosen collider, or hold the player still by setting
 * CurrentVelocity to 0. Results are read from scene objects, from the shared GameManager,
 * SinglePlayerStateManager and CameraManager singletons, and from the screen text. Every action is
 * followed by RunSeconds, RunFrames or a bounded RunUntil before anything is checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// Single player through the host's scenes: the menu's play button, the level, the teams, riding,
/// crashes, the HUD, the level end and Try Again; then the rules they rest on.
public class SinglePlayerTests : PortalGameTest
{
    /// <summary>
    /// CycleParameters is null once a crashed cycle has been removed, so for such a player this
    /// shorthand throws NullReferenceException.
    /// </summary>
    private static MoveCycleDigitally Cycle(PlayerData player)
    {
        return player.CycleParameters.MoveCycleDigitally;
    }

    [Fact]
    public void PlayLoadsTheArenaSpawnsFourTeamsAndTheArrowKeysTurnTheCycleWithNewWalls()
    {
        GameGroupData group = PlayUntilRiding();
        Assert.Equal("Level01_Arena", Application.loadedLevelName);
        Assert.Equal(4, group.TeamCount);
        // Four teams hold 20 riders, leaving 19 opponents, the number the HUD counts against.
        Assert.Equal(20, group.TotalPlayerCount);
        PlayerData self = GameManager.Instance.PlayerSelfData;
        MoveCycleDigitally cycle = Cycle(self);
        Assert.True(cycle.enabled);
        Assert.Same(cycle, CameraManager.Instance.CameraMainFollowSide.moveCycleDigitally);
        Assert.Contains("AI-Bots:", EngineDriver.Screen());

        Vector3 start = cycle.transform.position;
        int walls = GameObject.Find("Walls").transform.childCount;
        EngineDriver.PressKey(KeyCode.LeftArrow);
        EngineDriver.RunSeconds(0.5f);
        // Half a second after the left turn, the yaw is 270 degrees (compared to one decimal
        // place), the cycle has moved more than 10 units toward negative x, and the Walls parent
        // has gained children, the first of them named after the player.
        Assert.Equal(270f, cycle.transform.eulerAngles.y, 1);
        Assert.True(cycle.transform.position.x < start.x - 10f);
        Assert.True(GameObject.Find("Walls").transform.childCount > walls);
        Assert.NotNull(GameObject.Find(self.PlayerName + "s_LightWall_1"));
    }

    [Fact]
    public void TheHudCountsTheBotsDownAndTheLevelIsWonWhenNoneRidesSoTheNextLevelLoads()
    {
        GameGroupData group = PlayUntilRiding();
        PlayerData self = GameManager.Instance.PlayerSelfData;
        Collider levelWall = GameObject.Find("WallNorth").GetComponent<Collider>();
        // A copy, so removing the player leaves the group's own list untouched.
        var bots = new List<PlayerData>(group.PlayersInTeams);
        bots.Remove(self);
        EngineDriver.RunSeconds(0.6f);
        int riding = SinglePlayerStateManager.Instance.OpponentsRidingCount;
        // The HUD shows the riding count over 19, for example 18/19 once one bot has crashed.
        Assert.Contains(riding + "/19", EngineDriver.Screen());

        foreach (PlayerData bot in bots) {
            if (bot.IsAlive) bot.CycleParameters.GetComponent<CycleCollisions>().CycleCrashed(levelWall, null);
        }
        // The player is stopped so that it cannot crash while the win is detected. With no
        // opponent riding, Level02_Bridges loads and CurrentLevelID becomes 1.
        self.CycleParameters.MoveCycleDigitally.CurrentVelocity = 0f;
        EngineDriver.RunSeconds(1f);
        Assert.Equal(0, SinglePlayerStateManager.Instance.OpponentsRidingCount);
        RunUntil(() => Application.loadedLevelName == "Level02_Bridges", 5f);
        Assert.Equal(1, SinglePlayerStateManager.Instance.CurrentLevelID);
        RunUntil(() => group.Level.IsSpawningFinished, 30f);
        Assert.True(self.IsAlive);
    }

    [Fact]
    public void ACrashShowsGameOverAndTryAgainStartsTheLevelAgain()
    {
        GameGroupData group = PlayUntilRiding();
        PlayerData self = GameManager.Instance.PlayerSelfData;
        // Ridden straight on, the cycle meets a wall soon.
        RunUntil(() => !self.IsAlive, 20f);
        EngineDriver.RunSeconds(1f);
        string screen = EngineDriver.Screen();
        Assert.Contains("GAME OVER!", screen);
        Assert.Contains("Try Again", screen);
        // The crash also puts the group's TimeManager into bullet time under the game over text.
        Assert.True(group.TimeManager.IsBulletTime);

        EngineDriver.Click("Try Again");
        EngineDriver.RunSeconds(0.5f);
        // Try Again reloads the same arena, and after spawning the player rides again.
        Assert.Equal("Level01_Arena", Application.loadedLevelName);
        RunUntil(() => group.Level.IsSpawningFinished, 30f);
        Assert.True(self.IsAlive);
    }

    [Fact]
    public void CrashCausesCountInTheStatsOfTheRiderAndOfTheWallsOwner()
    {
        GameGroupData group = PlayUntilRiding();
        PlayerData self = GameManager.Instance.PlayerSelfData;
        var bots = new List<PlayerData>(group.PlayersInTeams);
        bots.Remove(self);
        // Only living bots are kept, and the cases below need four of them.
        bots.RemoveAll(b => !b.IsAlive);
        PlayerData a = bots[0], b = bots[1], c = bots[2], d = bots[3];

        // Into another's old wall: the owner gets a wall victim.
        MoveCycleDigitally bCycle = Cycle(b);
        WallTimer bWall = bCycle.ActiveWalls[0];
        WallTimer aWall = Cycle(a).ActiveWalls[0];
        int victims = b.Stats.WallVictims;
        // a dies against the first of b's active walls, so b, as that wall's owner, gains one
        // WallVictims.
        a.CycleParameters.GetComponent<CycleCollisions>().CycleCrashed(bWall.collider, null);
        Assert.False(a.IsAlive);
        Assert.Equal(victims + 1, b.Stats.WallVictims);

        // Into the own current wall: ignored.
        c.CycleParameters.GetComponent<CycleCollisions>().CycleCrashed(Cycle(c).CurrentWallTimer.collider, null);
        // c survives a crash into its own current wall and is used again for the level geometry
        // case.
        Assert.True(c.IsAlive);

        // Into level geometry: a crash without respect; falling off: a suicide.
        int noRespect = c.Stats.NoRespectCrashs;
        c.CycleParameters.GetComponent<CycleCollisions>().CycleCrashed(GameObject.Find("WallSouth").collider, null);
        Assert.False(c.IsAlive);
        Assert.Equal(noRespect + 1, c.Stats.NoRespectCrashs);
        int suicides = d.Stats.SuicideCount;
        // Passing true as the third argument is what makes d's crash count as a suicide.
        d.CycleParameters.GetComponent<CycleCollisions>().CycleCrashed(d.CycleParameters.collider, null, true);
        Assert.Equal(suicides + 1, d.Stats.SuicideCount);

        // A crashed cycle explodes, stops and goes after a while; its walls go too.
        Assert.False(Cycle(a).enabled);
        // After 4.5 seconds, a's cycle and wall are destroyed while b's wall remains. The checks
        // use == because Unity's overloaded == reports destroyed objects as null, which
        // Assert.Null would not detect.
        EngineDriver.RunSeconds(4.5f);
        Assert.True(a.CycleParameters == null);
        Assert.True(aWall == null);
        Assert.False(bWall == null);
    }

    [Fact]
    public void AfterTheOwnCrashTheCameraCanWatchAnotherRiderAndAFadeToWhiteOutlastsTheOthersExplosions()
    {
        GameGroupData group = PlayUntilRiding();
        PlayerData self = GameManager.Instance.PlayerSelfData;
        PlayerData bot = group.PlayersInTeams.Find(p => p != self && p.IsAlive);
        ExplosionCamera explosion = CameraManager.Instance.CameraMainFollowSide.GetComponent<ExplosionCamera>();
        // The player's crash starts the explosion view on the main camera before the fade and the
        // opponent's explosion are triggered.
        self.CycleParameters.GetComponent<CycleCollisions>().CycleCrashed(GameObject.Find("WallNorth").collider, null);
        // In the own explosion an opponent's explosion is ignored, and a fade to white goes on.
        explosion.FadeToWhite();
        explosion.ExplodeOpponent(1f);
        EngineDriver.RunFrames(2);
        GlowEffect glow = explosion.GetComponent<GlowEffect>();
        // The glow stays enabled with positive intensity, so the opponent's explosion did not cut
        // the fade short.
        Assert.True(glow.enabled);
        Assert.True(glow.glowIntensity > 0f);

        // The view checks go on for a watched rider while the camera is still in the explosion view.
        var errors = new StringWriter();
        // Console.Error is redirected only around the spectator switch and is restored in finally
        // even if the call throws, so the captured text holds just that second's errors.
        TextWriter stderr = Console.Error;
        Console.SetError(errors);
        try {
            CameraManager.Instance.StartSpectatorMode(self, bot);
            EngineDriver.RunSeconds(1f);
        } finally {
            Console.SetError(stderr);
        }
        Assert.DoesNotContain("IndexOutOfRangeException", errors.ToString());
    }

    [Fact]
    public void ATurnInALevelWithoutAWallRootGivesTheNewWallAndJointToTheRider()
    {
        GameGroupData group = PlayUntilRiding();
        PlayerData self = GameManager.Instance.PlayerSelfData;
        // With the level's wallRoot cleared, the turn has no wall parent in the level to use.
        LevelStatus.GetLevelByData(group.CurrentLevel).wallRoot = null;
        MoveCycleDigitally cycle = Cycle(self);
        int walls = cycle.ActiveWalls.Count;
        EngineDriver.PressKey(KeyCode.LeftArrow);
        EngineDriver.RunSeconds(0.5f);
        Assert.Equal(270f, cycle.transform.eulerAngles.y, 1);
        // The turn still adds exactly one active wall, and every wall object named after the
        // player reports the player as its owner.
        Assert.Equal(walls + 1, cycle.ActiveWalls.Count);
        foreach (WallTimer part in Object.FindObjectsOfType(typeof(WallTimer))) {
            if (part.name.StartsWith(self.PlayerName + "s_LightWall_")) Assert.Same(self, part.OwnerPlayer);
        }
    }
}
