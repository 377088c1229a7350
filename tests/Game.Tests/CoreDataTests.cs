using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// GameManager, GameGroupData, PlayerData, TeamData and the stats, as the state managers use them.
public class CoreDataTests : GameTest
{
    [Fact]
    public void TheLocalPlayerStartsUnregisteredInOneLocalGameGroupThatOutlivesSceneLoads()
    {
        GameManager manager = StartGameManager();
        PlayerData self = manager.PlayerSelfData;
        GameGroupData group = manager.CurrentGameGroup;

        Assert.Equal(PlayerManager.SecurityLevel.Unregistered, self.SecurityLevel);
        Assert.True(self.IsUserControlled);
        Assert.Same(group, self.GameGroup);
        // Players lists only the local player; the group's level is levels[0], and only the first
        // level instance is ready.
        Assert.Equal(new[] { self }, group.Players);
        Assert.Same(group, manager.GetGameGroup(group.UniqueID));
        Assert.Equal(levels[0], group.CurrentLevel);
        Assert.True(group.LevelDataInstances[0].IsReady);
        Assert.False(group.LevelDataInstances[1].IsReady);

        // Loading the menu scene again: the copy of the GameManager removes itself, the group stays.
        EngineDriver.RegisterScene("AStartup", () => Add<GameManager>("GameManager"));
        Application.LoadLevel("AStartup");
        EngineDriver.RunFrames(2);
        Assert.Same(manager, GameManager.Instance);
        Assert.Same(self, GameManager.Instance.PlayerSelfData);
        Assert.Same(group, manager.CurrentGameGroup);
        // The group still compares unequal to null here; after CreateMyFirstGameGroup and one
        // frame, the same check becomes true.
        Assert.False(group == null);

        // After a disconnect or a failed login one fresh local group replaces all.
        int oldID = group.UniqueID;
        manager.CreateMyFirstGameGroup();
        EngineDriver.RunFrame();
        GameGroupData fresh = manager.CurrentGameGroup;
        Assert.True(group == null);
        Assert.Null(manager.GetGameGroup(oldID));
        Assert.NotEqual(oldID, fresh.UniqueID);
        Assert.Same(fresh, self.GameGroup);
        var all = new List<GameGroupData>();
        // Walking the manager's enumerator with MoveNext and Current visits every group, and only
        // the fresh one is left.
        GameGroupData.UpdateEnum groups = manager.GetEnumerator();
        while (groups.MoveNext()) all.Add(groups.Current);
        Assert.Equal(new[] { fresh }, all);
    }

    [Fact]
    public void SinglePlayerTeamsAreJoinedAndLeftThroughTheGameGroup()
    {
        GameManager manager = StartGameManager();
        PlayerData self = manager.PlayerSelfData;
        GameGroupData group = manager.CurrentGameGroup;
        SinglePlayerStateManager single = Add<SinglePlayerStateManager>("SinglePlayer");
        self.IsAlive = true;

        // With null as the first argument and a newly added LevelAIOpponents, this builds 4 teams
        // of 5: the local player plus 19 AI opponents with distinct IDs, 20 in all. Players still
        // lists only the human.
        single.CreateGameGroupTeamsAndPlayers(null, Add<LevelAIOpponents>("Opponents"), group);

        TeamData own = group.GetTeamByIndex(0);
        Assert.Equal(4, group.TeamCount);
        Assert.Same(own, self.Team);
        Assert.Equal(5, own.TeamMembers.Count);
        Assert.Equal(20, group.TotalPlayerCount);
        Assert.Equal(new[] { self }, group.Players);
        List<PlayerData> opponents = group.PlayersInTeams.FindAll(p => p != self);
        Assert.All(opponents, p => Assert.True(p.IsPlayerAI && p.GameGroup == group));
        Assert.Equal(19, new HashSet<int>(opponents.ConvertAll(p => p.UniqueID)).Count);
        Assert.DoesNotContain(opponents, p => p.Equals(self));

        // The race goes on while the player and at least one opponent ride.
        Assert.False(single.CheckStillPlaying(null, group));
        Assert.Equal(19, single.OpponentsCount);
        opponents[7].IsAlive = true;
        Assert.True(single.CheckStillPlaying(null, group));
        Assert.Equal(1, single.OpponentsRidingCount);
        self.IsAlive = false;
        Assert.False(single.CheckStillPlaying(null, group));
        Assert.False(single.IsWinner);

        // Joining another team leaves the old one; a deleted or cleared team leaves its members teamless.
        PlayerData mate = own.TeamMembers[1];
        // Moving one member to team 1 takes it out of the player's team, 5 down to 4.
        group.JoinTeam(group.GetTeamByIndex(1), mate);
        Assert.Equal(4, own.TeamMembers.Count);
        Assert.Same(group.GetTeamByIndex(1), mate.Team);
        // Team 1 now has 6 members, so deleting it leaves 3 teams and 20 - 6 = 14 players, and the
        // moved member has no team.
        group.DeleteTeam(group.GetTeamByIndex(1));
        Assert.Equal(3, group.TeamCount);
        Assert.False(mate.IsInTeam);
        Assert.Equal(14, group.TotalPlayerCount);
        // ClearTeams empties every team, the local player's too, and the count falls to 0.
        group.ClearTeams();
        Assert.False(self.IsInTeam);
        Assert.Equal(0, group.TotalPlayerCount);
    }

    [Fact]
    public void TheOnlyTeamLeftWinsSeveralTieAndEachRideCountsItsPlayTimeOnce()
    {
        GameManager manager = StartGameManager();
        PlayerData self = manager.PlayerSelfData;
        GameGroupData group = manager.CurrentGameGroup;
        // The rival is a plain PlayerData with a fresh ID; joining red is what puts it into the
        // group's teams.
        var rival = new PlayerData(UniqueIDManager.Instance.NewUniqueID(), "Rival", Color.red);
        group.CreateTeam("Blue");
        group.CreateTeam("Red");
        TeamData blue = group.GetTeamByIndex(0), red = group.GetTeamByIndex(1);
        group.JoinTeam(blue, self);
        group.JoinTeam(red, rival);

        SpawnAndPlay(group);
        EngineDriver.RunSeconds(1f);
        // The rival crashes: CycleCollisions marks it dead and books its play time at once.
        rival.IsAlive = false;
        // The first AddPlayTime books the one second played. The 5-second call after it must be
        // ignored, and so must GameFinished, since the rival's total stays near 1.
        rival.Stats.AddPlayTime(group.TimePlayingInGame);
        rival.Stats.AddPlayTime(5f);
        EngineDriver.RunSeconds(1f);
        group.GameFinished();

        // Round 1: only blue still has a living player, so it wins and red gets neither a win nor
        // a tie. The player's time covers both seconds and the rival's only the first, and
        // afterwards TeamsWithPlayers is 0.
        Assert.Equal(1, group.RoundCount);
        Assert.Equal(1, blue.Stats.Wins);
        Assert.Equal(0, red.Stats.Wins + red.Stats.TieCount);
        Assert.InRange(self.Stats.PlayTime, 1.9f, 2.1f);
        Assert.InRange(rival.Stats.PlayTime, 0.9f, 1.1f);
        Assert.False(self.IsAlive);
        Assert.Equal(0, group.TeamsWithPlayers);

        // Both teams still ride at the end: a tie for each, no win.
        SpawnAndPlay(group);
        EngineDriver.RunSeconds(1f);
        group.GameFinished();

        Assert.Equal(2, group.RoundCount);
        Assert.Equal(1, blue.Stats.Wins);
        Assert.Equal(1, blue.Stats.TieCount);
        Assert.Equal(1, red.Stats.TieCount);
        // Each SpawnAndPlay added a session, hence 2. PlayTime sums both rounds to about 3
        // seconds, while LevelTime holds about 1. Red's team time is also about 3, though its only
        // member rode just 2 of those seconds.
        Assert.Equal(2, self.Stats.SessionCount);
        Assert.InRange(self.Stats.PlayTime, 2.9f, 3.1f);
        Assert.InRange(self.Stats.LevelTime, 0.9f, 1.1f);
        Assert.InRange(red.Stats.PlayTime, 2.9f, 3.1f);
    }

    [Fact]
    public void ScoresRestartPerLevelAndSession()
    {
        GameManager manager = StartGameManager();
        SinglePlayerStateManager single = Add<SinglePlayerStateManager>("SinglePlayer");
        PlayerStats stats = manager.PlayerSelfData.Stats;

        single.StartSession();
        single.StartLevel();
        // The first level scores 10 + 5 = 15. The second level starts LevelScore at 0 again before
        // the 7, giving 7 for the level and 22 for the session and overall.
        stats.AddScore(10, PlayerStats.ScoreType.AteApple, 0);
        stats.AddScore(5, PlayerStats.ScoreType.AteApple, 1);
        single.StartLevel();
        stats.AddScore(7, PlayerStats.ScoreType.AteApple, 0);
        Assert.Equal(new[] { 7, 22, 22 }, new[] { single.LevelScore, single.SessionScore, single.OverallScore });
        // A new session and level zero the level and session scores, while the overall score keeps
        // 22.
        single.StartSession();
        single.StartLevel();
        Assert.Equal(new[] { 0, 0, 22 }, new[] { single.LevelScore, single.SessionScore, single.OverallScore });
    }

    /// The teams and cycles spawn as TRaceONTeam, CycleParameters and MoveCycleDigitally mark them; then the round starts.
    private static void SpawnAndPlay(GameGroupData group)
    {
        // The group enumerates its teams. For each team and each member, a session is counted, the
        // alive flags are set and PlayTimeAdded is cleared, so this round can book play time once
        // before StartPlayingInLevel starts it.
        foreach (TeamData team in group) {
            team.Stats.PlayTimeAdded = false;
            team.Stats.AddSession();
            team.HasAlivePlayers = true;
            foreach (PlayerData member in team.TeamMembers) {
                member.Stats.AddSession();
                member.IsAlive = true;
                member.Stats.PlayTimeAdded = false;
            }
        }
        group.StartPlayingInLevel();
    }
}
