using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// The plain slips mended in the game's files, each seen through the host's scenes: the name labels
/// over the other riders, the removal of the own walls but the current one, the game-complete text
/// and the qualification of the first level.
public class SlipTests : PortalGameTest
{
    /// Every bot crashes into the level's wall while the player stands still.
    private static void WinLevel(GameGroupData group)
    {
        PlayerData self = GameManager.Instance.PlayerSelfData;
        Collider levelWall = GameObject.Find("WallNorth").collider;
        foreach (PlayerData bot in new List<PlayerData>(group.PlayersInTeams)) {
            if (bot != self && bot.IsAlive) bot.CycleParameters.GetComponent<CycleCollisions>().CycleCrashed(levelWall, null);
        }
        self.CycleParameters.MoveCycleDigitally.CurrentVelocity = 0f;
    }

    [Fact]
    public void OtherRidersShowTheirNamesAndRemovingTheOldWallsKeepsOnlyTheCurrentWallAndItsJoint()
    {
        GameGroupData group = PlayUntilRiding();
        PlayerData self = GameManager.Instance.PlayerSelfData;
        PlayerData bot = group.PlayersInTeams.Find(p => p != self);
        EngineDriver.PressKey(KeyCode.LeftArrow);
        EngineDriver.RunSeconds(0.4f);
        EngineDriver.PressKey(KeyCode.RightArrow);
        EngineDriver.RunSeconds(0.4f);

        Transform label = bot.CycleParameters.transform.Find("PlayerName");
        Assert.True(label.gameObject.active);
        Assert.Equal(bot.PlayerName, label.GetComponent<TextMesh>().text);
        Assert.False(self.CycleParameters.transform.Find("PlayerName").gameObject.active);

        // As the tutorial clears the walls before its rivals come: all but the current one.
        MoveCycleDigitally cycle = self.CycleParameters.MoveCycleDigitally;
        cycle.RemoveWalls(false, true, false);
        EngineDriver.RunFrame();
        Assert.Single(cycle.ActiveWalls);
        int joints = 0;
        foreach (Transform wall in GameObject.Find("Walls").transform) {
            if (wall.name.StartsWith(self.PlayerName + "s_LightWall_") && wall.name.EndsWith("_Joint")) joints++;
        }
        Assert.Equal(1, joints);
    }

    [Fact]
    public void WinningTheThirdLevelShowsTheSessionScoreWithTheSessionTime()
    {
        GameGroupData group = PlayUntilRiding();
        PlayerData self = GameManager.Instance.PlayerSelfData;
        self.SecurityLevel = PlayerManager.SecurityLevel.RegisteredUser;
        self.Stats.AddScore(5, PlayerStats.ScoreType.AteApple, 0);
        for (int level = 1; level < 3; level++) {
            WinLevel(group);
            RunUntil(() => EngineDriver.Screen().Contains("Continue!"), 10f);
            EngineDriver.Click("Continue!");
            string next = Host.Scenes.Levels[level].fileName;
            RunUntil(() => Application.loadedLevelName == next && SinglePlayerStateManager.Instance.OpponentsRidingCount > 0, 30f);
        }
        self.Stats.AddScore(2, PlayerStats.ScoreType.AteApple, 0);
        WinLevel(group);
        RunUntil(() => SinglePlayerStateManager.Instance.IsGameComplete, 5f);
        EngineDriver.RunFrames(2);
        Assert.Contains("Congratulations! You Won! You gained a score of 7 in", EngineDriver.Screen());
    }

    [Fact]
    public void TheFirstLevelNeedsNoLevelBeforeItAndIsTheOneQualifiedFor()
    {
        Host.Scenes.Register(portal.Url);
        EngineDriver.LoadScene("AStartup");
        EngineDriver.RunSeconds(1f);
        // The practice screen with its level list is for paying members only.
        GameManager.Instance.PlayerSelfData.SecurityLevel = PlayerManager.SecurityLevel.PayingCustomer;
        EngineDriver.Click("Practice");
        EngineDriver.RunFrames(2);
        string screen = EngineDriver.Screen();
        Assert.DoesNotContain("Finish the level before this one to play Arena.", screen);
        Assert.Contains("You have qualified to play next level", screen);
        Assert.Contains("Finish the level before this one to play Bridges.", screen);
    }
}
