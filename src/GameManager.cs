using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the local player (the same PlayerData object PlayerManager registers under its ID), the
/// game groups and the practice settings across scenes. After start, a disconnect or a failed
/// login the local player plays in one local game group; on a game server the server announces
/// the groups (RPCCreateGameGroup).
/// </summary>
[RequireComponent(typeof(NetworkView))]
public class GameManager : MonoBehaviour
{
	private static readonly LoggingFacade log = new LoggingFacade(typeof(GameManager));

	/// <summary>The menu scene.</summary>
	public string startupLevel = "AStartup";

	/// <summary>New game groups copy their level lists and settings from this one.</summary>
	public GameGroupData gameGroupTemplate;

	/// <summary>The vehicle prefabs, index = PlayerData.VehicleType.</summary>
	public Transform[] vehiclePrefabs;

	/// <summary>Practice: number of teams (1-4).</summary>
	public int teamCount = 2;
	/// <summary>Practice: players per team (1-5).</summary>
	public int teamSize = 2;
	/// <summary>Practice: the opponents' difficulty (1-10).</summary>
	public int difficultyLevel = 5;
	/// <summary>Practice: the opponents' proactivity (0-40).</summary>
	public int proactiveLevel = 10;

	private static GameManager instance = null;

	private PlayerData playerSelfData;
	private GameGroupData currentGameGroup;
	private List<GameGroupData> gameGroups = new List<GameGroupData>();

	public static GameManager Instance {
		get { return instance; }
	}

	private void Awake()
	{
		log.TraceFormat("{0}.Awake()", gameObject.name);

		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}

		instance = this;
		DontDestroyOnLoad(gameObject);

		// The ID stays -1 until the preferences, the portal or the game server give one.
		playerSelfData = new PlayerData(-1, "EnterName!", new Color(0f, 1f, 1f, 1f));
		playerSelfData.IsUserControlled = true;
	}

	private void Start()
	{
		// A duplicate destroys itself in Awake and sets nothing up.
		if (instance != this) {
			return;
		}
		if (NetworkManager.Instance == null || !NetworkManager.Instance.IsStandaloneServer) {
			CreateMyFirstGameGroup();
		}
	}

	#region player and settings

	/// <summary>The local player.</summary>
	public PlayerData PlayerSelfData {
		get { return playerSelfData; }
	}

	public string StartupLevel {
		get { return startupLevel; }
	}

	/// <summary>True while a test play runs (no spawn sequence delays).</summary>
	public bool IsTestPlay {
		get {
			return GUIMainConfig.Instance != null
				&& GUIMainConfig.Instance.selectedGameType == GUIMainConfig.GameType.TestPlay;
		}
	}

	public int TeamCount {
		get { return teamCount; }
		set { teamCount = value; }
	}

	public int TeamSize {
		get { return teamSize; }
		set { teamSize = value; }
	}

	public int DifficultyLevel {
		get { return difficultyLevel; }
		set { difficultyLevel = value; }
	}

	public int ProactiveLevel {
		get { return proactiveLevel; }
		set { proactiveLevel = value; }
	}

	/// <summary>Another player now rides a different vehicle (sent by the server).</summary>
	[RPC]
	public void RPCPlayerChangedVehicle(int playerID, int vehicleTypeID)
	{
		PlayerData player = PlayerManager.Instance.GetPlayer(playerID);
		player.CurrentVehicleType = (PlayerData.VehicleType)vehicleTypeID;
		log.DebugFormat("{0} now rides {1}", player, player.CurrentVehicleType);
	}

	#endregion

	#region game groups

	/// <summary>The group the local player is in.</summary>
	public GameGroupData CurrentGameGroup {
		get { return currentGameGroup; }
		set { currentGameGroup = value; }
	}

	public bool HasNoGameGroup {
		get { return currentGameGroup == null; }
	}

	/// <summary>Returns the group with the given ID, or null.</summary>
	public GameGroupData GetGameGroup(int gameGroupID)
	{
		return gameGroups.Find(delegate(GameGroupData g) { return g.UniqueID == gameGroupID; });
	}

	/// <summary>Steps through all game groups.</summary>
	public GameGroupData.UpdateEnum GetEnumerator()
	{
		return new GameGroupData.UpdateEnum(new List<GameGroupData>(gameGroups));
	}

	/// <summary>
	/// Creates a game group. While connected to a game server (and not isLocal) the server is asked
	/// to create it and announces it to all; otherwise it is created here, and the owner, if it is
	/// the local player, joins it.
	/// </summary>
	public void CreateGameGroup(int ownerID, string name, bool isLocal)
	{
		if (!isLocal && NetworkManager.Instance.IsNetworkActive) {
			networkView.RPC("RPCCreateGameGroupServer", RPCMode.Server, ownerID, name);
			return;
		}
		GameGroupData gameGroup = AddGameGroup(UniqueIDManager.Instance.NewUniqueID(), name, true, 0);
		if (ownerID == playerSelfData.UniqueID) {
			gameGroup.JoinGameGroup();
			currentGameGroup = gameGroup;
		}
	}

	/// <summary>Replaces all groups by one local group with the local player in it.</summary>
	public void CreateMyFirstGameGroup()
	{
		ClearGameGroups();
		CreateGameGroup(playerSelfData.UniqueID, "Local Game", true);
		log.InfoFormat("Created local game group {0}", currentGameGroup);
	}

	/// <summary>A game group of the server (sent by the server).</summary>
	[RPC]
	public void RPCCreateGameGroup(int gameGroupID, string name, NetworkViewID viewID, int networkGroup)
	{
		GameGroupData gameGroup = AddGameGroup(gameGroupID, name, false, networkGroup);
		gameGroup.networkView.viewID = viewID;
	}

	/// <summary>The server has removed a game group.</summary>
	[RPC]
	public void RPCDeleteGameGroup(int gameGroupID)
	{
		RemoveGameGroup(GetGameGroup(gameGroupID));
	}

	/// <summary>Removes all game groups (their teams and players too).</summary>
	public void ClearGameGroups()
	{
		foreach (GameGroupData gameGroup in new List<GameGroupData>(gameGroups)) {
			RemoveGameGroup(gameGroup);
		}
		currentGameGroup = null;
	}

	private GameGroupData AddGameGroup(int gameGroupID, string name, bool isLocal, int networkGroup)
	{
		GameObject gameGroupObject = new GameObject(name);
		DontDestroyOnLoad(gameGroupObject);
		GameGroupData gameGroup = gameGroupObject.AddComponent<GameGroupData>();
		gameGroup.Initialize(gameGroupID, name, isLocal, networkGroup, gameGroupTemplate);
		gameGroups.Add(gameGroup);
		return gameGroup;
	}

	private void RemoveGameGroup(GameGroupData gameGroup)
	{
		foreach (PlayerData player in new List<PlayerData>(gameGroup.Players)) {
			gameGroup.RemovePlayer(player);
		}
		gameGroup.ClearTeams();
		gameGroups.Remove(gameGroup);
		if (currentGameGroup == gameGroup) {
			currentGameGroup = null;
		}
		Destroy(gameGroup.gameObject);
	}

	#endregion
}
