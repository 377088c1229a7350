using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The data of one player (the local one, another human or an AI): name, wall colour, team, game
/// group, spawned cycle, held power-ups, account data and stats. Two player data objects are
/// equal when their UniqueIDs are.
/// </summary>
public class PlayerData
{
	private static readonly LoggingFacade log = new LoggingFacade(typeof(PlayerData));

	/// <summary>
	/// The vehicles in unlock order; the value is also the index into the vehicle prefabs of the
	/// GameManager and into TracerManager.PlayerModels.
	/// </summary>
	public enum VehicleType
	{
		TRaceONCycleV10,
		AirTurnCycle,
		TRaceONCycleV08,
		Airborne,
		JumpmaStarr,
		Airmaster,
		TilTair,
		TRaceONCycleFenmenix
	}

	/// <summary>Who steers the cycle of this player.</summary>
	private enum ControlType
	{
		Script,		// moved by explicit commands only (no AI, no keys, no network)
		User,		// the keys of this computer
		AI,			// CycleAI
		Network		// positions and turns from the server
	}

	/// <summary>The wall colour; callers set its r, g and b directly.</summary>
	public Color WallColor;

	private int uniqueID;
	private string playerName;
	private ControlType control = ControlType.AI;
	private int difficultyLevel = 5;
	private int proactiveLevel = 0;

	private bool isAlive = false;
	private TeamData team;
	private GameGroupData gameGroup;
	private CycleParameters cycleParameters;
	private bool isReadyToPlay = false;
	private bool wantsForcePlay = false;
	private LevelDataInstance votedLevel;
	private List<PlayerData> spectators = new List<PlayerData>();
	private PlayerStats stats;

	private Dictionary<PowerUp.PowerUpType, int> powerUps = new Dictionary<PowerUp.PowerUpType, int>();
	private List<PowerUp.PowerUpType> powerUpAreas = new List<PowerUp.PowerUpType>();
	private List<Apple> apples = new List<Apple>();

	private PlayerManager.SecurityLevel securityLevel = PlayerManager.SecurityLevel.Unregistered;
	private int maxQualifiedLevel = 0;
	private int loggingID = -1;
	private VehicleType currentVehicleType = VehicleType.TRaceONCycleV10;
	private VehicleType maxQualifiedVehicleType = VehicleType.TRaceONCycleV10;

	/// <summary>
	/// A new player is AI controlled, unregistered and rides the first vehicle until told
	/// otherwise.
	/// </summary>
	public PlayerData(int uniqueID, string name, Color wallColor)
	{
		this.uniqueID = uniqueID;
		this.playerName = name;
		this.WallColor = wallColor;
		this.stats = new PlayerStats(this);
	}

	#region identity

	public int UniqueID {
		get { return uniqueID; }
		set { uniqueID = value; }
	}

	public string PlayerName {
		get { return playerName; }
		set { playerName = value; }
	}

	#endregion

	#region control

	/// <summary>Setting false hands a user controlled player to the AI.</summary>
	public bool IsUserControlled {
		get { return control == ControlType.User; }
		set {
			if (value) {
				control = ControlType.User;
			} else if (control == ControlType.User) {
				control = ControlType.AI;
			}
		}
	}

	/// <summary>Setting false hands a network controlled player to the AI.</summary>
	public bool IsNetworkControlled {
		get { return control == ControlType.Network; }
		set {
			if (value) {
				control = ControlType.Network;
			} else if (control == ControlType.Network) {
				control = ControlType.AI;
			}
		}
	}

	/// <summary>Setting false on an AI player leaves it to scripted commands.</summary>
	public bool IsPlayerAI {
		get { return control == ControlType.AI; }
		set {
			if (value) {
				control = ControlType.AI;
			} else if (control == ControlType.AI) {
				control = ControlType.Script;
			}
		}
	}

	/// <summary>True when neither the user, the AI nor the network steers this player.</summary>
	public bool IsScriptControlled {
		get { return control == ControlType.Script; }
	}

	/// <summary>AI skill, 1 (weak) to 10 (strong).</summary>
	public int DifficultyLevel {
		get { return difficultyLevel; }
		set { difficultyLevel = value; }
	}

	/// <summary>How much the AI goes for its opponents, 0 to 40.</summary>
	public int ProactiveLevel {
		get { return proactiveLevel; }
		set { proactiveLevel = value; }
	}

	#endregion

	#region state

	public bool IsAlive {
		get { return isAlive; }
		set { isAlive = value; }
	}

	/// <summary>
	/// Setting a team also adds this player to its members and removes it from the previous team;
	/// null leaves the team.
	/// </summary>
	public TeamData Team {
		get { return team; }
		set {
			if (team != null) {
				team.TeamMembers.Remove(this);
			}
			team = value;
			if (team != null && !team.TeamMembers.Contains(this)) {
				team.TeamMembers.Add(this);
			}
		}
	}

	public bool IsInTeam {
		get { return team != null; }
	}

	public GameGroupData GameGroup {
		get { return gameGroup; }
		set { gameGroup = value; }
	}

	/// <summary>The spawned cycle; null until the player has spawned in a level.</summary>
	public CycleParameters CycleParameters {
		get { return cycleParameters; }
		set { cycleParameters = value; }
	}

	/// <summary>The player has hit play in the multiplayer lobby.</summary>
	public bool IsReadyToPlay {
		get { return isReadyToPlay; }
		set { isReadyToPlay = value; }
	}

	/// <summary>The player has hit force-play after the wait time for others ran out.</summary>
	public bool WantsForcePlay {
		get { return wantsForcePlay; }
		set { wantsForcePlay = value; }
	}

	/// <summary>The level this player voted for in the lobby, or null.</summary>
	public LevelDataInstance VotedLevel {
		get { return votedLevel; }
		set { votedLevel = value; }
	}

	public int SpectatorCount {
		get { return spectators.Count; }
	}

	/// <summary>The players watching this one as spectators.</summary>
	public List<PlayerData> Spectators {
		get { return spectators; }
	}

	/// <summary>The names of the players watching this one, comma separated.</summary>
	public string GetSpectatorList()
	{
		List<string> names = new List<string>(spectators.Count);
		foreach (PlayerData spectator in spectators) {
			names.Add(spectator.PlayerName);
		}
		return string.Join(", ", names.ToArray());
	}

	public PlayerStats Stats {
		get { return stats; }
		set { stats = value; }
	}

	#endregion

	#region items

	public void AddPowerUp(PowerUp.PowerUpType powerUpType)
	{
		powerUps[powerUpType] = PowerUpCount(powerUpType) + 1;
		log.DebugFormat("{0} now holds {1} x {2}", playerName, powerUps[powerUpType], powerUpType);
	}

	/// <summary>
	/// The number of power-ups of this type really held; standing in a power-up area does not
	/// count.
	/// </summary>
	public int PowerUpCount(PowerUp.PowerUpType powerUpType)
	{
		int count;
		return powerUps.TryGetValue(powerUpType, out count) ? count : 0;
	}

	/// <summary>
	/// Uses one power-up of the type: free inside an area of that type, otherwise one held is
	/// used up. False when the player has none.
	/// </summary>
	public bool UsePowerUp(PowerUp.PowerUpType powerUpType)
	{
		if (powerUpAreas.Contains(powerUpType)) {
			return true;
		}
		int count = PowerUpCount(powerUpType);
		if (count < 1) {
			return false;
		}
		powerUps[powerUpType] = count - 1;
		return true;
	}

	/// <summary>Drops every held power-up; power-up areas the player stands in stay.</summary>
	public void ClearPowerUps()
	{
		powerUps.Clear();
	}

	/// <summary>While inside an area of a type, that power-up can be used without holding one.</summary>
	public void PowerUpAreaEntered(PowerUp.PowerUpType powerUpType)
	{
		powerUpAreas.Add(powerUpType);
	}

	public void PowerUpAreaLeft(PowerUp.PowerUpType powerUpType)
	{
		powerUpAreas.Remove(powerUpType);
	}

	/// <summary>Keeps the apples this player has eaten, so they can be dropped again.</summary>
	public void AddApple(Apple apple)
	{
		apples.Add(apple);
	}

	/// <summary>Hands out the eaten apples to be dropped; the player holds none afterwards.</summary>
	public List<Apple> TakeApples()
	{
		List<Apple> taken = apples;
		apples = new List<Apple>();
		return taken;
	}

	#endregion

	#region account

	/// <summary>Starts Unregistered; only the portal's web session and the game server set it.</summary>
	public PlayerManager.SecurityLevel SecurityLevel {
		get { return securityLevel; }
		set { securityLevel = value; }
	}

	public int MaxQualifiedLevel {
		get { return maxQualifiedLevel; }
		set { maxQualifiedLevel = value; }
	}

	/// <summary>The portal's logging ID of this player's session (-1 until known).</summary>
	public int LoggingID {
		get { return loggingID; }
		set { loggingID = value; }
	}

	public VehicleType CurrentVehicleType {
		get { return currentVehicleType; }
		set { currentVehicleType = value; }
	}

	public VehicleType MaxQualifiedVehicleType {
		get { return maxQualifiedVehicleType; }
		set { maxQualifiedVehicleType = value; }
	}

	/// <summary>The prefab of the vehicle this player currently rides.</summary>
	public Transform VehiclePrefab {
		get { return GetPrefabFromVehicleType(currentVehicleType); }
	}

	/// <summary>Looks the vehicle prefab up in the GameManager's list (index = vehicle type).</summary>
	public static Transform GetPrefabFromVehicleType(VehicleType vehicleType)
	{
		return GameManager.Instance.vehiclePrefabs[(int)vehicleType];
	}

	#endregion

	#region object methods

	public override bool Equals(object o)
	{
		return o is PlayerData && ((PlayerData)o).uniqueID == uniqueID;
	}

	public override int GetHashCode()
	{
		return uniqueID.GetHashCode();
	}

	public override string ToString()
	{
		return string.Format("{0} [{1}]", playerName, uniqueID);
	}

	#endregion
}
