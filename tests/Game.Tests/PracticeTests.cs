/*
 * Drives the practice screen, a scripted play session and the host's command line through
 * EngineDriver from the AStartup menu, then checks the shared GameManager, PlaySessionManager and
 * GUIMainConfig singletons and the text that EngineDriver.Screen returns. OpenPracticeScreen
 * builds on StartMenu, and the slider constants are the indexes passed to SetSlider. Every click
 * or slider change is followed by frames or seconds of run time before anything is read. RunUntil
 * bounds each wait for a scene change or for spawning by a number of seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// Practice and scripted play sessions through the host's scenes: the practice screen's settings,
/// the practice level and its end after the player's crash; a play session's teams in the current
/// game group and its end; then the rules of the practice screen.
public class PracticeTests : PortalGameTest
{
    /// The desktop menu as the host starts it.
    private void StartMenu()
    {
        // Scenes are registered before the first LoadScene, and the second of run time lets the
        // menu's first frames pass before any caller clicks.
        Host.Scenes.Register(portal.Url);
        EngineDriver.LoadScene("AStartup");
        EngineDriver.RunSeconds(1f);
    }

    /// The practice screen: only players above the evaluation levels see it, so the test grants one.
    private void OpenPracticeScreen()
    {
        StartMenu();
        // The level is set on the PlayerSelfData that GameManager holds once the menu is up, which
        // is why StartMenu has to come first.
        GameManager.Instance.PlayerSelfData.SecurityLevel = PlayerManager.SecurityLevel.PayingCustomer;
        EngineDriver.Click("Practice");
        EngineDriver.RunFrames(2);
    }

    /// The practice screen's sliders, in the order shown.
    private const int TeamCountSlider = 0, TeamSizeSlider = 1, DifficultySlider = 2, ProactivitySlider = 3;

    [Fact]
    public void PracticeWithTwoTeamsOfTwoAtDifficultyThreeSpawnsFourCyclesAndEndsInTheMenuAfterTheCrash()
    {
        OpenPracticeScreen();
        EngineDriver.SetSlider(TeamCountSlider, 2f);
        EngineDriver.SetSlider(TeamSizeSlider, 2f);
        EngineDriver.SetSlider(DifficultySlider, 3f);
        // The proactivity value 20 comes back as ProactiveLevel on each bot.
        EngineDriver.SetSlider(ProactivitySlider, 20f);
        // Two frames let the screen take the slider values before DifficultyLevel is checked.
        EngineDriver.RunFrames(2);
        Assert.Equal(3, GameManager.Instance.DifficultyLevel);
        EngineDriver.Click("[P]lay Practice");
        // The group is captured before play so that one object is followed through spawning and
        // past the crash.
        GameGroupData group = GameManager.Instance.CurrentGameGroup;
        RunUntil(() => group.Level.IsSpawningFinished, 20f);

        Assert.Equal("Level01_Arena", Application.loadedLevelName);
        Assert.Equal(2, group.TeamCount);
        PlayerData self = GameManager.Instance.PlayerSelfData;
        TeamData own = group.GetTeamByIndex(0), other = group.GetTeamByIndex(1);
        Assert.Equal("Your Team", own.TeamName);
        LevelStatus level = LevelStatus.GetLevelByData(group.CurrentLevel);
        // Index 0 is the player's team, named Your Team; the opposing team at index 1 carries the
        // level's first team name.
        Assert.Equal(level.teamNames[0], other.TeamName);
        PlayerData helper = own.TeamMembers.Find(p => p != self);
        // The player's helper is held at difficulty 10 rather than the slider's 3, which only the
        // opposing team's members get.
        Assert.Equal(10, helper.DifficultyLevel);
        var defaultNames = new List<string>(GUIMainConfig.Instance.HelperIndividualization.defaultNames);
        foreach (PlayerData p in group.PlayersInTeams) {
            Assert.NotNull(p.CycleParameters);
            // The player needs a cycle as well, but the name, wall colour, proactivity and AI
            // checks apply only to bots.
            if (p == self) continue;
            Assert.Contains(p.PlayerName, defaultNames);
            Assert.Contains(p.WallColor, level.wallColors);
            Assert.Equal(20, p.ProactiveLevel);
            Assert.False(p.IsUserControlled);
        }
        // Two teams of two give four players.
        Assert.Equal(4, group.TotalPlayerCount);
        Assert.All(other.TeamMembers, p => Assert.Equal(3, p.DifficultyLevel));
        Assert.Contains("\"Game-Stats\"", EngineDriver.Screen());

        // The player rides on into the level wall; the menu comes back.
        RunUntil(() => !self.IsAlive, 20f);
        // After the death the return to AStartup gets three seconds, and two frames let the menu
        // draw before the screen is read.
        RunUntil(() => Application.loadedLevelName == "AStartup", 3f);
        EngineDriver.RunFrames(2);
        Assert.False(group.Level.IsPlaying);
        Assert.Contains("[P]lay Practice", EngineDriver.Screen());
    }

    [Fact]
    public void APlaySessionCreatesItsTeamsInTheCurrentGameGroupAndEndsWhenStopped()
    {
        StartMenu();
        GameGroupData group = GameManager.Instance.CurrentGameGroup;
        // Session 0 fills the group it is given with two teams of two, whose members are listed in
        // the order Names compares.
        PlaySessionManager.Instance.StartPlaySession(0, group);
        Assert.Equal(2, group.TeamCount);
        Assert.Equal(new[] { "Tester A1", "Tester A2" }, Names(group, 0));
        Assert.Equal(new[] { "Tester B1", "Tester B2" }, Names(group, 1));
        // Assert.Same checks that each member refers to the very group passed to the session.
        Assert.All(group.PlayersInTeams, p => Assert.Same(group, p.GameGroup));
        RunUntil(() => group.Level.IsSpawningFinished, 10f);
        Assert.Equal("Level01_Arena", Application.loadedLevelName);
        Assert.All(group.PlayersInTeams, p => Assert.False(p.IsUserControlled));

        PlaySessionManager.Instance.EndCurrentPlaySession();
        RunUntil(() => Application.loadedLevelName == "AStartup", 1f);
        Assert.False(group.Level.IsPlaying);
        // After the session ends, the menu's game type is SinglePlayer, and its button then starts
        // a full game in the same group.
        Assert.Equal(GUIMainConfig.GameType.SinglePlayer, GUIMainConfig.Instance.selectedGameType);
        // The next game of the group runs on: the test play's game-over check has ended with it.
        EngineDriver.Click("[P]lay Single Player");
        RunUntil(() => group.Level.IsSpawningFinished, 30f);
        Assert.Equal("Level01_Arena", Application.loadedLevelName);
    }

    [Fact]
    public void TheHostSaysAPlaySessionNumberPastTheGroupsIsUnknownAndGoesOn()
    {
        StartMenu();
        var output = new System.IO.StringWriter();
        // Execute returns true for the unknown number 5 and writes the message to the given
        // writer, and the group's level is not started.
        Assert.True(new Host.Commands(output).Execute("playsession 5"));
        Assert.Equal("unknown play session: 5", output.ToString().Trim());
        Assert.False(GameManager.Instance.CurrentGameGroup.Level.IsPlaying);
    }

    /// <summary>
    /// Member names of the team at that index, in list order, so comparing them to an array checks
    /// order as well.
    /// </summary>
    private static string[] Names(GameGroupData group, int index)
    {
        return group.GetTeamByIndex(index).TeamMembers.ConvertAll(p => p.PlayerName).ToArray();
    }

    [Fact]
    public void PracticeSlidersSnapToWholeStepsAndOneTeamOfOneWarnsOfPlayingAlone()
    {
        OpenPracticeScreen();
        // Slider values round to whole numbers: 2.6 gives three teams and 0.4 gives proactivity 0.
        EngineDriver.SetSlider(TeamCountSlider, 2.6f);
        EngineDriver.SetSlider(ProactivitySlider, 0.4f);
        EngineDriver.RunFrames(2);
        Assert.Equal(3, GameManager.Instance.TeamCount);
        Assert.Equal(0, GameManager.Instance.ProactiveLevel);
        Assert.DoesNotContain("You'll be playing alone!", EngineDriver.Screen());

        // The playing-alone warning appears only once team count and team size are both 1.
        EngineDriver.SetSlider(TeamCountSlider, 1f);
        EngineDriver.SetSlider(TeamSizeSlider, 1f);
        EngineDriver.RunFrames(2);
        Assert.Contains("You'll be playing alone!", EngineDriver.Screen());
    }
}
