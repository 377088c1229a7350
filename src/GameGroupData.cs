using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One game group: the players that play together, their teams, the levels they can play and the
/// state of the current round. The local games use one local group; on a game server every group
/// is announced by the server, and changes made here are sent to it (RPC...Server) and come back
/// through the RPC methods below. Enumerating a group gives its teams.
/// </summary>
[RequireComponent(typeof(NetworkView), typeof(TimeManager), typeof(LevelStatusGameGroup))]
public class GameGroupData : MonoBehaviour, IEnumerable<TeamData>
{
	private static readonly LoggingFacade log = new LoggingFacade(typeof(GameGroupData));

	/// <summary>Steps through game groups; works on a copy, so groups may come and go meanwhile.</summary>
	public class UpdateEnum : IEnumerator<GameGroupData>
	{
		private List<GameGroupData> gameGroups;
		private int index = -1;

		public UpdateEnum(List<GameGroupData> gameGroups)
		{
			this.gameGroups = gameGroups;
		}

		public GameGroupData Current {
			get { return gameGroups[index]; }
		}

		object IEnumerator.Current {
			get { return Current; }
		}

		public bool MoveNext()
		{
			index++;
			return index < gameGroups.Count;
		}

		public void Reset()
		{
			index = -1;
		}

		public void Dispose()
		{
		}
	}

	#region inspector

	/// <summary>The levels that can be played in this group (in single-player order).</summary>
	public LevelData[] levels;

	/// <summary>The tutorial levels: Newbie, Amateur, Pro.</summary>
	public LevelData[] tutorialLevels;

	/// <summary>Seconds to wait for the other players before force-play becomes available.</summary>
	public float maxWaitTimeForPlayers = 60f;

	/// <summary>The number of force-play votes that start the game at once.</summary>
	public int minPlayersForForcePlay = 2;

	/// <summary>Seconds without any action after which the group counts as idle.</summary>
	public float maxIdleSeconds = 180f;

	#endregion

	private int uniqueID;
	private string gameGroupName = string.Empty;
	private bool isLocal = true;
	private int networkGroupInLevel = 0;

	private List<TeamData> teams = new List<TeamData>(4);
	private List<PlayerData> players = new List<PlayerData>();

	private List<LevelDataInstance> levelDataInstances = new List<LevelDataInstance>();
	private LevelData currentLevel;
	private LevelData levelBeforeTutorial;

	private TimeManager timeManager;
	private LevelStatusGameGroup level;

	private float creationTime;
	private float lastActionTime;
	private float waitingStartTime;
	private bool isRoundRunning = false;
	private float roundStartTime;
	private float timePlayingInGame = 0f;
	private int roundCount = 0;

	private void Awake()
	{
		timeManager = GetComponent<TimeManager>();
		level = GetComponent<LevelStatusGameGroup>();
		level.gameGroup = this;
		// LevelStatusGameGroup only needs its Update while spawning (SpawnTeams enables it).
		level.enabled = false;
		creationTime = Time.realtimeSinceStartup;
		lastActionTime = creationTime;
	}

	/// <summary>
	/// Sets up a new group (called by the GameManager right after adding it): the level lists and
	/// settings are copied from the template.
	/// </summary>
	public void Initialize(int id, string name, bool isLocal, int networkGroup, GameGroupData template)
	{
		this.uniqueID = id;
		this.gameGroupName = name;
		this.isLocal = isLocal;
		this.networkGroupInLevel = networkGroup;
		gameObject.name = string.Format("GameGroup: {0}", name);

		levels = template.levels;
		tutorialLevels = template.tutorialLevels;
		maxWaitTimeForPlayers = template.maxWaitTimeForPlayers;
		minPlayersForForcePlay = template.minPlayersForForcePlay;
		maxIdleSeconds = template.maxIdleSeconds;

		levelDataInstances.Clear();
		foreach (LevelData levelData in levels) {
			levelDataInstances.Add(new LevelDataInstance(levelData));
		}
		currentLevel = levels[0];
		log.InfoFormat("Game group {0} created (local: {1})", this, isLocal);
	}

	private void Update()
	{
		if (isRoundRunning) {
			timePlayingInGame += timeManager.DeltaTime;
		}
	}

	/// <summary>True when changes must go through the game server.</summary>
	private bool SendsToServer {
		get { return !isLocal && NetworkManager.Instance.IsNetworkActive && Network.isClient; }
	}

	private PlayerData FindPlayer(int playerID)
	{
		PlayerData self = GameManager.Instance.PlayerSelfData;
		return playerID == self.UniqueID ? self : PlayerManager.Instance.GetPlayer(playerID);
	}

	#region identity

	public int UniqueID {
		get { return uniqueID; }
	}

	public string GameGroupName {
		get { return gameGroupName; }
	}

	/// <summary>The network group of the objects of this group's level.</summary>
	public int NetworkGroupInLevel {
		get { return networkGroupInLevel; }
	}

	/// <summary>Renames the group; the lobby calls this on every GUI pass, so only a change counts.</summary>
	public void RenameGameGroup(string newName)
	{
		if (newName == gameGroupName) {
			return;
		}
		RPCRenameGameGroup(newName);
		if (SendsToServer) {
			networkView.RPC("RPCRenameGameGroupServer", RPCMode.Server, newName);
		}
	}

	[RPC]
	public void RPCRenameGameGroup(string newName)
	{
		gameGroupName = newName;
		gameObject.name = string.Format("GameGroup: {0}", newName);
	}

	/// <summary>The local player joins this group (and leaves the one it was in).</summary>
	public void JoinGameGroup()
	{
		PlayerData self = GameManager.Instance.PlayerSelfData;
		AddPlayer(self);
		if (SendsToServer) {
			networkView.RPC("RPCJoinGameGroupServer", RPCMode.Server, self.UniqueID);
		}
	}

	/// <summary>A player has joined this group; for the local player it becomes the current group.</summary>
	[RPC]
	public void RPCJoinGameGroup(int playerID)
	{
		PlayerData player = FindPlayer(playerID);
		AddPlayer(player);
		if (player == GameManager.Instance.PlayerSelfData) {
			GameManager.Instance.CurrentGameGroup = this;
		}
	}

	/// <summary>A player has left this group (or the server).</summary>
	[RPC]
	public void RPCLeaveGameGroup(int playerID)
	{
		RemovePlayer(FindPlayer(playerID));
	}

	private void AddPlayer(PlayerData player)
	{
		GameGroupData previous = player.GameGroup;
		if (previous != null && previous != this) {
			previous.RemovePlayer(player);
		}
		if (!players.Contains(player)) {
			players.Add(player);
		}
		player.GameGroup = this;
		ActionOccured();
	}

	/// <summary>Takes the player out of this group and out of its team here.</summary>
	public void RemovePlayer(PlayerData player)
	{
		if (player.Team != null && teams.Contains(player.Team)) {
			player.Team = null;
		}
		players.Remove(player);
		if (player.GameGroup == this) {
			player.GameGroup = null;
		}
	}

	/// <summary>Equal when the UniqueIDs are.</summary>
	public override bool Equals(object o)
	{
		return o is GameGroupData && ((GameGroupData)o).uniqueID == uniqueID;
	}

	public override string ToString()
	{
		return string.Format("{0} [{1}]", gameGroupName, uniqueID);
	}

	#endregion

	#region teams

	public IEnumerator<TeamData> GetEnumerator()
	{
		return teams.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public int TeamCount {
		get { return teams.Count; }
	}

	/// <summary>A copy of the team list, safe to iterate while teams are added or deleted.</summary>
	public List<TeamData> TeamsCopy {
		get { return new List<TeamData>(teams); }
	}

	/// <summary>Teams that still have a member riding.</summary>
	public int TeamsWithPlayers {
		get { return teams.FindAll(delegate(TeamData t) { return t.HasAlivePlayers; }).Count; }
	}

	/// <summary>Teams that have at least one member.</summary>
	public int TeamsWithPlayersGeneral {
		get { return teams.FindAll(delegate(TeamData t) { return t.TeamMembers.Count > 0; }).Count; }
	}

	public TeamData GetTeam(int teamID)
	{
		return teams.Find(delegate(TeamData t) { return t.UniqueID == teamID; });
	}

	public TeamData GetTeamByIndex(int index)
	{
		return teams[index];
	}

	/// <summary>Creates a team; on a game server the server assigns its ID.</summary>
	public void CreateTeam(string teamName)
	{
		if (SendsToServer) {
			networkView.RPC("RPCCreateTeamServer", RPCMode.Server, teamName);
		} else {
			RPCCreateTeam(UniqueIDManager.Instance.NewUniqueID(), teamName);
		}
	}

	[RPC]
	public void RPCCreateTeam(int teamID, string teamName)
	{
		TeamData team = new TeamData(teamName);
		team.UniqueID = teamID;
		teams.Add(team);
		ActionOccured();
		log.DebugFormat("{0}: created team {1}", this, team);
	}

	/// <summary>The player joins the team and this group; a null team leaves the current one.</summary>
	public void JoinTeam(TeamData team, PlayerData player)
	{
		if (SendsToServer) {
			networkView.RPC("RPCJoinTeamServer", RPCMode.Server, team == null ? -1 : team.UniqueID,
				player.UniqueID);
		} else {
			SetTeam(team, player);
		}
	}

	/// <summary>A player has joined a team; team ID -1 means it has left its team.</summary>
	[RPC]
	public void RPCJoinTeam(int teamID, int playerID)
	{
		SetTeam(teamID < 0 ? null : GetTeam(teamID), FindPlayer(playerID));
	}

	private void SetTeam(TeamData team, PlayerData player)
	{
		player.Team = team;
		if (team != null) {
			player.GameGroup = this;
		}
		ActionOccured();
	}

	/// <summary>Deletes the team; its members are then in no team.</summary>
	public void DeleteTeam(TeamData team)
	{
		if (SendsToServer) {
			networkView.RPC("RPCDeleteTeamServer", RPCMode.Server, team.UniqueID);
		} else {
			RPCDeleteTeam(team.UniqueID);
		}
	}

	[RPC]
	public void RPCDeleteTeam(int teamID)
	{
		TeamData team = GetTeam(teamID);
		foreach (PlayerData member in new List<PlayerData>(team.TeamMembers)) {
			member.Team = null;
		}
		teams.Remove(team);
		ActionOccured();
	}

	/// <summary>Renames the team; the lobby calls this on every GUI pass, so only a change counts.</summary>
	public void RenameTeam(TeamData team, string teamName)
	{
		if (teamName == team.TeamName) {
			return;
		}
		team.TeamName = teamName;
		if (SendsToServer) {
			networkView.RPC("RPCRenameTeamServer", RPCMode.Server, team.UniqueID, teamName);
		}
	}

	[RPC]
	public void RPCRenameTeam(int teamID, string teamName)
	{
		GetTeam(teamID).TeamName = teamName;
	}

	/// <summary>Removes all teams; their members are then in no team.</summary>
	public void ClearTeams()
	{
		foreach (TeamData team in teams) {
			foreach (PlayerData member in new List<PlayerData>(team.TeamMembers)) {
				member.Team = null;
			}
		}
		teams.Clear();
	}

	#endregion

	#region players

	/// <summary>The players who joined this group (AI players are only in teams).</summary>
	public List<PlayerData> Players {
		get { return players; }
	}

	/// <summary>All members of all teams.</summary>
	public List<PlayerData> PlayersInTeams {
		get {
			List<PlayerData> inTeams = new List<PlayerData>();
			foreach (TeamData team in teams) {
				inTeams.AddRange(team.TeamMembers);
			}
			return inTeams;
		}
	}

	public int TotalPlayerCount {
		get { return PlayersInTeams.Count; }
	}

	#endregion

	#region levels

	public LevelData[] Levels {
		get { return levels; }
	}

	public List<LevelDataInstance> LevelDataInstances {
		get { return levelDataInstances; }
	}

	/// <summary>The level played next.</summary>
	public LevelData CurrentLevel {
		get { return currentLevel; }
		set { currentLevel = value; }
	}

	/// <summary>The entry of CurrentLevel in LevelDataInstances (null for a tutorial level).</summary>
	public LevelDataInstance CurrentLevelInstance {
		get { return FindLevelInstance(currentLevel.levelID); }
	}

	private LevelDataInstance FindLevelInstance(int levelID)
	{
		return levelDataInstances.Find(delegate(LevelDataInstance l) { return l.MetaData.levelID == levelID; });
	}

	/// <summary>The server has chosen the level played next.</summary>
	[RPC]
	public void RPCSetCurrentLevel(int levelID)
	{
		CurrentLevel = FindLevelInstance(levelID).MetaData;
	}

	/// <summary>Starts the tutorial part that TutorialStateManager.CurrentTutorialLevel names.</summary>
	public void StartTutorialLevel()
	{
		levelBeforeTutorial = currentLevel;
		CurrentLevel = tutorialLevels[(int)TutorialStateManager.Instance.CurrentTutorialLevel];
		StartGame(true);
	}

	/// <summary>After a tutorial the group offers the level it had before again.</summary>
	public void FinishTutorialLevel()
	{
		if (levelBeforeTutorial != null) {
			CurrentLevel = levelBeforeTutorial;
			levelBeforeTutorial = null;
		}
	}

	/// <summary>The local player votes for the level to play next.</summary>
	public void RegisterLevelVote(int levelID)
	{
		PlayerData self = GameManager.Instance.PlayerSelfData;
		SetVote(self, levelID);
		if (SendsToServer) {
			networkView.RPC("RPCRegisterLevelVoteServer", RPCMode.Server, self.UniqueID, levelID);
		}
	}

	[RPC]
	public void RPCRegisterLevelVote(int playerID, int levelID)
	{
		SetVote(FindPlayer(playerID), levelID);
	}

	private void SetVote(PlayerData player, int levelID)
	{
		player.VotedLevel = FindLevelInstance(levelID);
		CountVotes();
		ActionOccured();
	}

	private void CountVotes()
	{
		foreach (LevelDataInstance instance in levelDataInstances) {
			instance.VoteCount = 0;
		}
		foreach (PlayerData player in players) {
			if (player.VotedLevel != null) {
				player.VotedLevel.VoteCount++;
			}
		}
	}

	#endregion

	#region flow

	public TimeManager TimeManager {
		get { return timeManager; }
	}

	public LevelStatusGameGroup Level {
		get { return level; }
	}

	/// <summary>
	/// Local games load CurrentLevel and start it (doActivateCycles: activate the TracerManager's
	/// cycles first). On a game server the local player says it is ready to play instead (force-play
	/// once the wait for the others is over); the server then loads the level for everyone.
	/// </summary>
	public void StartGame(bool doActivateCycles)
	{
		ActionOccured();
		if (SendsToServer) {
			PlayerData self = GameManager.Instance.PlayerSelfData;
			self.IsReadyToPlay = true;
			self.WantsForcePlay = TimeWaitingForPlayers >= maxWaitTimeForPlayers;
			networkView.RPC("RPCPlayerReadyServer", RPCMode.Server, self.UniqueID, self.WantsForcePlay);
			return;
		}
		log.InfoFormat("{0}: starting {1}", this, currentLevel);
		level.LoadLocalLevel(doActivateCycles);
	}

	/// <summary>A player has hit play; the first one starts the wait for the others.</summary>
	[RPC]
	public void RPCPlayerReady(int playerID, bool wantsForcePlay)
	{
		PlayerData player = FindPlayer(playerID);
		player.IsReadyToPlay = true;
		player.WantsForcePlay = wantsForcePlay;
		if (!level.IsServerWaitingForPlayers) {
			level.IsServerWaitingForPlayers = true;
			waitingStartTime = Time.realtimeSinceStartup;
		}
		ActionOccured();
	}

	/// <summary>The server starts or ends the game of this group.</summary>
	[RPC]
	public void RPCSetIsPlaying(bool isPlaying)
	{
		level.SetIsServerPlaying(isPlaying);
	}

	/// <summary>
	/// All teams have spawned: the round starts and the engines of all spawned cycles start.
	/// </summary>
	public void StartPlayingInLevel()
	{
		level.StartPlaying();
		level.IsServerWaitingForPlayers = false;
		roundCount++;
		roundStartTime = Time.realtimeSinceStartup;
		timePlayingInGame = 0f;
		isRoundRunning = true;
		ActionOccured();

		foreach (PlayerData player in PlayersInTeams) {
			if (player.CycleParameters != null) {
				player.CycleParameters.StartEngine();
			}
		}

		log.InfoFormat("{0}: round {1} started with {2} players", this, roundCount, TotalPlayerCount);
	}

	/// <summary>
	/// The round is over: play times are added, the only team left riding wins (several left is a
	/// tie), and the players, the level status and the game time are reset for the next round.
	/// </summary>
	public void GameFinished()
	{
		float played = TimePlayingInGame;
		isRoundRunning = false;

		List<TeamData> survivors = new List<TeamData>();
		foreach (TeamData team in teams) {
			if (team.HasAlivePlayers) {
				survivors.Add(team);
			}
			team.Stats.AddPlayTime(played);
			foreach (PlayerData member in team.TeamMembers) {
				if (member.IsAlive) {
					member.Stats.AddPlayTime(played);
				}
				member.IsAlive = false;
				member.CycleParameters = null;
			}
			team.HasAlivePlayers = false;
			team.TRaceONTeam = null;
		}
		if (survivors.Count == 1) {
			survivors[0].Stats.AddWin();
		} else {
			foreach (TeamData team in survivors) {
				team.Stats.AddTie();
			}
		}

		foreach (PlayerData player in players) {
			player.IsReadyToPlay = false;
			player.WantsForcePlay = false;
			player.VotedLevel = null;
		}
		CountVotes();

		level.SetIsServerPlaying(false);
		level.IsServerWaitingForPlayers = false;
		timeManager.RPCClientEndBulletTime();
		log.InfoFormat("{0}: round {1} finished after {2} s", this, roundCount, played);
	}

	/// <summary>The local player's cycle has spawned: the main camera follows it.</summary>
	public void DefinePlayer(CycleParameters cycleParameters)
	{
		CameraManager cameraManager = CameraManager.Instance;
		if (cameraManager == null || cameraManager.UseMobileCam) {
			return;
		}
		CameraController cameraController = cameraManager.CameraMainFollowSide;
		cameraController.target = cycleParameters.cameraReference;
		cameraController.moveCycleDigitally = cycleParameters.GetComponent<MoveCycleDigitally>();
		log.DebugFormat("{0}: cameras follow {1}", this, cycleParameters.PlayerData);
	}

	/// <summary>Collecting an item counts as an action of the group.</summary>
	public void PickupItemCollected(PickupItem pickupItem)
	{
		ActionOccured();
		log.DebugFormat("{0}: {1} collected", this, pickupItem.ItemType);
	}

	/// <summary>Shows a message to the players of this group.</summary>
	public void SendGameGroupMessage(string message)
	{
		GUIChatManager.Instance.SendGameMessage(this, message);
	}

	/// <summary>Something happened in the group (a turn, a spawn, a join ...): it is not idle.</summary>
	public void ActionOccured()
	{
		lastActionTime = Time.realtimeSinceStartup;
	}

	/// <summary>True when nothing happened for maxIdleSeconds.</summary>
	public bool IsIdleTimeExceeded {
		get { return Time.realtimeSinceStartup - lastActionTime > maxIdleSeconds; }
	}

	#endregion

	#region times

	/// <summary>Game-time seconds of the current (or last) round; slower during bullet time.</summary>
	public float TimePlayingInGame {
		get { return timePlayingInGame; }
	}

	/// <summary>Real seconds since the current round started; 0 between rounds.</summary>
	public float TimePlaying {
		get { return isRoundRunning ? Time.realtimeSinceStartup - roundStartTime : 0f; }
	}

	/// <summary>Real seconds since the group was created.</summary>
	public float TimeOfGameGroup {
		get { return Time.realtimeSinceStartup - creationTime; }
	}

	/// <summary>Real seconds since the first player hit play; 0 while nobody waits.</summary>
	public float TimeWaitingForPlayers {
		get { return level.IsServerWaitingForPlayers ? Time.realtimeSinceStartup - waitingStartTime : 0f; }
	}

	public int RoundCount {
		get { return roundCount; }
	}

	#endregion
}
