using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

[RequireComponent(typeof(NetworkView))]
public class PlayerManager : MonoBehaviour
{
	private static readonly LoggingFacade log = new LoggingFacade(typeof(PlayerManager));
	
	/// <summary>The security levels.</summary>
	///
	/// <remarks>
	/// On the server we use this field in accordance with the security match, otherwise it only
	/// acts as a declaration type.
	/// </remarks>
	public enum SecurityLevel
	{
		Illegal = -1,		// for internal use only
		
		// Specified levels that can be used on both - server and clients
		Unregistered = 0,	// default value
		RegisteredUser,
		PayingCustomer,
		BetaTester,
		Developer,
		
		// Specified levels that can be used on server only (for now)
		Server,				// the one running the game server app
	}
	
	public int simulatedUsersLT = 2;
	public int serverStatsLogDurationMinutes = 2;
	public float serverStatsLogUsersSampleSeconds = 60f;
	
	// Static singleton property
	private static PlayerManager instance = null;
	/// <summary>
	/// Stays null until the first Awake runs, and then keeps pointing at the first instance,
	/// because later duplicates destroy themselves.
	/// </summary>
	public static PlayerManager Instance { get { return instance; } }

	//---------------------------------------------------------------------------------------
	// v ----- Server only (if running on server)

	private Dictionary<int, PlayerData> mapIDsPlayers = new Dictionary<int, PlayerData>(20);
	
	public int SimulatedUsersLT
	{
		get { return simulatedUsersLT; }
		set { simulatedUsersLT = value; }
	}
	//---------------------------------------------------------------------------------------
	
	private string userName = "***";
	private string password = "***";
	
	void Awake()
	{
		log.TraceFormat("{0}.Awake()", gameObject.name);
		
       	// First we check if there are any other instances conflicting
        if (instance != null && instance != this)
        {
            // If that is the case, we destroy this instance
            Destroy(gameObject);
            return;
        }
 		
       	// Here we save our singleton instance
        instance = this;
       	
       	// Furthermore we make sure that we don't destroy between scenes (this is optional)
        DontDestroyOnLoad(gameObject);
	}
	
	/// <summary>Returns the player data by finding the player with the given ID.</summary>
	/// <returns>Player data or null if not found.</returns>
	/// <param name="playerID">The identifier.</param>
	public PlayerData GetPlayer(int playerID)
	{
		// Returns null for an unknown ID, so callers that dereference the result must only pass
		// IDs already in the map.
		if (mapIDsPlayers.ContainsKey(playerID))
		{
			return mapIDsPlayers[playerID];
		}
		else
		{
			log.DebugFormat("Could not find player {0} - returning null (might be by design!)",
				playerID);
			return null;
		}
	}

	/// <summary>Returns the first player data that has the given name.</summary>
	/// <returns>Player data or null if not found.</returns>
	/// <param name="playerName">The given name.</param>
	/// <param name="ignoreCase">If set to <c>true</c> it will ignore the case.</param>
	public PlayerData FindPlayerByName(string playerName, bool ignoreCase)
	{
		// playerName must not be null. The search runs over the copy returned by Players. If
		// several players share a name, the one returned depends on dictionary order.
		if (ignoreCase)
		{
			// loop with case-insensitive comparison
			playerName = playerName.ToLower();
			foreach (PlayerData p in this.Players)
			{
				if (p.PlayerName.ToLower().Equals(playerName))
				{
					return p;
				}
			}
		}
		else
		{
			// loop with case-sensitive comparison
			foreach (PlayerData p in this.Players)
			{
				if (p.PlayerName.Equals(playerName))
				{
					return p;
				}
			}
		}
		
		return null;
	}

	/// <summary>Returns a copy of all players as a list.</summary>
	/// <returns>The list with all current players.</returns>
	///
	/// <remarks>
	/// Modifying the list does not modify the players in this <see cref="PlayerManager"/>.
	/// </remarks>
	public List<PlayerData> Players
	{
		// Every read allocates a new list. The PlayerData objects inside are still shared with the
		// map.
		get { return new List<PlayerData>(mapIDsPlayers.Values); }
	}
	
	public int PlayerCount
	{
		get { return mapIDsPlayers.Count; }
	}

	// --- Client-Side RPC methods

	public void OnConnectedToServer()
	{
		log.Info("Successfully connected to game server");
		GUISystemMessages.Instance.ShowGameMessage(
			"Successfully connected to game server - now authenticating ...");
		
		// The coroutine checks twice: once after 5 seconds, then 11 seconds after connecting.
		// RPCPlayerFullyRegistered setting HasConnected to true is what silences both checks.
		StartCoroutine(ServerConnectionTimeout());
	}
	
	IEnumerator ServerConnectionTimeout()
	{
		yield return new WaitForSeconds(5f);
		// Network.isClient skips the messages if the connection has already gone in the meantime.
		if (!NetworkManager.Instance.HasConnected && Network.isClient)
		{
			GUISystemMessages.Instance.ShowGameMessage(
				"Connected to game server, but authentication is taking longer than expected ...");
		}
		
		yield return new WaitForSeconds(6f);
		if (!NetworkManager.Instance.HasConnected && Network.isClient)
		{
			GUISystemMessages.Instance.ShowGameMessage(
				"... sorry, server is not completing authentification - please try again later!");
			GameManager.Instance.CreateMyFirstGameGroup();
			Network.Disconnect();
			
			// Show game config menu
			GUIMainConfig.Instance.StartAnimation(AnimEffectBox.AnimType.FadeIn);
		}
	}
	
	/// <summary>
	/// A failed connection never reaches OnConnectedToServer, so no timeout coroutine runs and this
	/// handler alone returns to the config menu.
	/// </summary>
	void OnFailedToConnect(NetworkConnectionError info)
	{
		log.ErrorFormat("Could not connect to server: {0}", info);
		GUISystemMessages.Instance.ShowGameMessage(
			"Could not connect to game server - please try again later!");
		
		// Show game config menu
		GUIMainConfig.Instance.StartAnimation(AnimEffectBox.AnimType.FadeIn);
	}

	/// <summary>Handles the (usually unintended) disconnection from the server.</summary>
	///
	/// <remarks>
	/// On the client we will need to completely reset almost everything, from the player list,
	/// the player's team, the server game group with its teams and play sessions, the level,
	/// the highscore list, etc. And then switch back to the game configuration menu.
	/// </remarks>
	public void OnDisconnectedFromServer()
	{
		// The group is captured before ClearGameGroups further down, so the teams can still be
		// cleared, a running game finished and the level reset on it.
		log.Info("OnDisconnectedFromServer() started");
		
		// first clear server info locally
		GameGroupData serverGameGroup = null;
		if (GameManager.Instance != null && GameManager.Instance.CurrentGameGroup != null)
		{
			serverGameGroup = GameManager.Instance.CurrentGameGroup;
			serverGameGroup.ClearTeams();
		}
		
		// clear playerData here on the client only!
		mapIDsPlayers.Clear();
		
		if (serverGameGroup != null)
		{
			// end game running (server) here on client only!
			if (serverGameGroup.Level.IsPlaying)
			{
				serverGameGroup.GameFinished();
			}
			
			// reset server game group level status
			serverGameGroup.Level.ResetLevelStatus(); // reset timer & disables all the walls
		}
		
		if (GameManager.Instance != null)
		{
			// ensures top player dies on client if active (causing player team being removed from server)
			GameManager.Instance.PlayerSelfData.Team = null;
			
			// Cleanup any old game groups remaining from previous connections (does not apply to local play)
			GameManager.Instance.ClearGameGroups();
		}
		
		// On the client we need to recreate a single local gamegroup - if not running as standalone server!
		// (good - after that there will be only a new GameGroup/Team/TopPlayer when the server announces them!
		if (NetworkManager.Instance == null || !NetworkManager.Instance.IsStandaloneServer)
		{
			if (GameManager.Instance != null)
			{
				GameManager.Instance.CreateMyFirstGameGroup();
			}
		}
		
		// IMPORTANT - We are not (!yet) assigned to any team - we expect to become one soon - but not yet!
		// ------------------------------------------------------------------
		NetworkManager.Instance.HasConnected = false;
		
		// Show game config menu
		GUIMainConfig.Instance.StartAnimation(AnimEffectBox.AnimType.FadeOutIn);
		
		// switch to game screen
		GUIMainConfig.Instance.StartCoroutine(GUIMainConfig.Instance.
			SwitchConfigType(GUIMainConfig.ConfigurationType.Game));
		
		// The startup level loads 0.2 seconds later, so the menu animation and config switch
		// started above begin before the level changes.
		StartCoroutine(LoadStartupLevelDelayed());
		log.Debug("OnDisconnectedFromServer() finished");
	}
	
	IEnumerator LoadStartupLevelDelayed()
	{
		yield return new WaitForSeconds(0.2f);
		Application.LoadLevel(GameManager.Instance.StartupLevel);
	}
	
	/// <summary>Stores the authentication data.</summary>
	/// <param name="userName">User name/ or registration identifier.</param>
	/// <param name="password">Password or an alias name.</param>
	/// <remarks>Ignores the given data if run on the web player.</remarks>
	public void StoreAuthenticationData(string userName, string password)
	{
		// On the web player the previous userName and password stay in place and are what
		// RPCStartAssigningPlayerID sends.
		if (!QualityManager.IsWebPlayer)
		{
			this.userName = userName;
			this.password = password;
		}
	}
	
	// --- Server-Side RPC methods
	
	[RPC]
	public void RPCStartAssigningPlayerID(int serverID)
	{
		// HasConnected stays false and old game groups are cleared before registering, so nothing
		// from an earlier connection is reused. Only RPCPlayerFullyRegistered sets HasConnected
		// back to true.
		NetworkManager.Instance.HasConnected = false;
		
		// remove any remains from previous game sessions
		GameManager.Instance.CurrentGameGroup = null;
		GameManager.Instance.ClearGameGroups();

		// The argument order must match the parameters of RPCRegisterUserServer. Unity supplies
		// the trailing NetworkMessageInfo itself. isNew is true and isSimulatedAdd is false.
		PlayerData myPlayerSelf = GameManager.Instance.PlayerSelfData; // needed to assign name & color
		// player is new to this game - assign a unique ID, now
		networkView.RPC("RPCRegisterUserServer", RPCMode.Server, userName, password,
			myPlayerSelf.UniqueID, myPlayerSelf.PlayerName, myPlayerSelf.WallColor.r,
			myPlayerSelf.WallColor.g, myPlayerSelf.WallColor.b, true, WebAccess.Instance.LoggingID,
			false); // not a simulated add
	}
	
	/// <summary>
	/// The body is empty, so receiving this call on this side has no effect.
	/// </summary>
	[RPC]
	public void RPCSetUserIsPlayerAIServer(int playerID, bool isPlayerAI, int playersCount,
		NetworkMessageInfo info)
	{
	}
	
	[RPC]
	public void RPCRegisterUserServer(string userName, string password, int playerID,
		string playerName, float r, float g, float b, bool isNew, int loggingID, bool isSimulatedAdd,
		NetworkMessageInfo info)
	{
	}
	
	/// <summary>
	/// Applies server data to the local player. securityLevelID and maxQualifiedVehicleID are cast
	/// without checks, so a number the enum does not define is kept as is.
	/// </summary>
	[RPC]
	public void RPCAssignPlayerUniqueID(int newPlayerID, string playerName, float r, float g, float b,
		int maxQualifiedLevel, int maxQualifiedVehicleID, int securityLevelID, bool isSimulatedAdd)
	{
		log.InfoFormat("Received RPCAssignPlayerUniqueID({0}, {1}, ..., {2})", newPlayerID,
			playerName, isSimulatedAdd);
		
		PlayerData playerData = GameManager.Instance.PlayerSelfData;
		
		playerData.SecurityLevel = (SecurityLevel)securityLevelID;
		playerData.PlayerName = playerName;
		playerData.MaxQualifiedLevel = maxQualifiedLevel;
		playerData.MaxQualifiedVehicleType = (PlayerData.VehicleType)maxQualifiedVehicleID;
		// Only r, g and b cross the network, so alpha is always forced to 1.
		Color myColor = new Color(r, g, b, 1f);
		playerData.WallColor = myColor;
		
		if (!isSimulatedAdd)
		{
			// in this case server has assigned new ID the first time, so store it in the saved game!
			playerData.UniqueID = newPlayerID;
			GUIMainConfig.Instance.Persistence.StorePlayerID();
		}
		
		log.DebugFormat("Received Data from server: {0}, {1}, {2}, {3}, {4}, {5} ({6})", newPlayerID,
			playerName, myColor, maxQualifiedLevel, maxQualifiedVehicleID, playerData.SecurityLevel,
			securityLevelID);
		
		// For a simulated add UniqueID is not replaced, so the entry is keyed by the existing ID
		// rather than newPlayerID.
		mapIDsPlayers[playerData.UniqueID] = playerData; // now already !
	}
	
	public void SendRPCAuthenticationFailed(NetworkPlayer player, string errorMsg)
	{
		networkView.RPC("RPCAuthenticationFailed", player, errorMsg);
	}

	[RPC]
	public void RPCAuthenticationFailed(string errorMsg)
	{
		// The order here is: disconnect, recreate the local game group, then fade the config menu
		// in.
		GUIMainConfig.Instance.HelperMultiplayer.AuthenticationFailed(errorMsg); // show config menu
		GUISystemMessages.Instance.ShowGameMessage(errorMsg);
		
		// server does not allow us to play - bail out!
		Network.Disconnect();
		GameManager.Instance.CreateMyFirstGameGroup();
		
		// Show game config menu
		GUIMainConfig.Instance.StartAnimation(AnimEffectBox.AnimType.FadeIn);
	}
	
	[RPC]
	public void RPCRegisterUser(int playerID, string playerName, float r, float g, float b,
		bool isNew, int securityLevelInt, NetworkMessageInfo info)
	{
		// create a new player data object with the given attributes
		SecurityLevel securityLevel = (SecurityLevel)securityLevelInt;
		// A new object is built even for the self ID, but in that case it is only logged. The map
		// keeps PlayerSelfData so all references to self stay shared.
		PlayerData playerData = new PlayerData(playerID, playerName, new Color(r, g, b, 1f));
		playerData.SecurityLevel = securityLevel;
		
		NetworkPlayer thePlayer = info.sender;
		log.DebugFormat("Trying to register user: {0} {1}:{2}", playerName, thePlayer.ipAddress, thePlayer.port);
		
		// store the player data object (even if already existing, we want latest data!)
		if (playerID == GameManager.Instance.PlayerSelfData.UniqueID)
		{
			// this happens after we connect to a server and if it sends us an echo (which!)
			// of the self user (to allow synchronization of the whole playerID list)
			mapIDsPlayers[playerID] = GameManager.Instance.PlayerSelfData;
			log.InfoFormat("Ignoring self-registering ({0} =? {1})", GameManager.Instance.PlayerSelfData, playerData);
		}
		else
		{
			// all other clients must store the point-to-other object!
			mapIDsPlayers[playerID] = playerData;
		}
		
		// The login sound plays only for new players other than self. Echoes of self and updates
		// of known players stay silent.
		if (isNew && !playerID.Equals(GameManager.Instance.PlayerSelfData.UniqueID))
		{
			SoundManager.Instance.PlayEffect(SoundManager.Instance.userLoggedIn);
		}
		
		log.DebugFormat("{0} {1}:{2} registered successfully", playerName, thePlayer.ipAddress,
			thePlayer.port);
	}
	
	[RPC]
	public void RPCPlayerFullyRegistered(int playerID)
	{
		log.Debug("RPCPlayerFullyRegistered()");
		
		// Authentication counts as complete from here on, which stops ServerConnectionTimeout from
		// disconnecting.
		NetworkManager.Instance.HasConnected = true;
		
		// store the unique ID from the server
		// ------------------------------------------------------------------
		PlayerData playerSelf = GameManager.Instance.PlayerSelfData;

		playerSelf.UniqueID = playerID;

		// server is keeping track of my vehicle type now - I'm just telling him; vehicle seen only by others!
		GameManager.Instance.networkView.RPC("RPCPlayerChangedVehicleServer", RPCMode.Server,
			(int)playerSelf.CurrentVehicleType);
		
		// Show game config menu
		GUIMainConfig.Instance.StartAnimation(AnimEffectBox.AnimType.FadeIn);
		
		GUIChatManager.Instance.ShowHelpLine();
	}

	// --- Client-Side Player Data Changes

	public void SendRPCPlayerDataToServer(string playerName, Color playerColor, int operationCode)
	{
		// The local player's ID is always sent, whatever player is meant. operationCode is passed
		// through unchanged, and the result comes back through RPCChangePlayerDataStatus.
		networkView.RPC("RPCServerChangePlayerData", RPCMode.Server,
			GameManager.Instance.PlayerSelfData.UniqueID, playerName,
			playerColor.r, playerColor.g, playerColor.b, operationCode);
	}
	
	[RPC]
	public void RPCServerChangePlayerData(int playerID, string playerName, float r, float g,
		float b, int operationCode, NetworkMessageInfo info)
	{
	}
	
	public void SendRPCChangePlayerData(int playerID, string playerName, Color playerColor)
	{
		// RPCMode.Others does not run the change on the sending side.
		networkView.RPC("RPCChangePlayerData", RPCMode.Others, playerID, playerName,
			playerColor.r, playerColor.g, playerColor.b);
	}
	
	[RPC]
	public void RPCChangePlayerData(int playerID, string playerName, float r, float g, float b)
	{
		// look up the data belonging to the given user ID
		PlayerData playerData = GetPlayer(playerID);
		Color newWallColor = new Color(r, g, b, 1f);
		playerData.PlayerName = playerName;
		playerData.WallColor = newWallColor;
	}
	
	public void SendRPCChangePlayerDataStatus(NetworkPlayer player, int status)
	{
		networkView.RPC("RPCChangePlayerDataStatus", player, status);
	}
	
	[RPC]
	public void RPCChangePlayerDataStatus(int status)
	{
		// 0 means success; any other value is treated as failure.
		if (status == 0)
		{
			GUIMainConfig.Instance.Persistence.UpdatePlayerDataSucceeded(); // show config menu
		}
		else
		{
			GUIMainConfig.Instance.Persistence.UpdatePlayerDataFailed(); // show config menu
		}
	}
	
	// --- Client-Side Score Data Updates
	//
	// NOTE: All stats variables are server owned (since we no longer allow local-only games!)
	// ------------------------------------------------------------------
	[RPC]
	public void RPCUpdatePlayerStats(int playerID, int sessionCount, float levelTime, float playTime,
		int wins, int loses, int wallVictims, int kamikazeCrashs, int suicide, int shotSelf,
		int noRespectCrashs, int levelScore, int sessionScore, int overallScore, int powerUpsCollected)
	{
		// look up player based on its id
		PlayerData playerData = GetPlayer(playerID);
		// The stats object is replaced as a whole with server values, never merged with local
		// counts.
		PlayerStats stats = new PlayerStats(playerData, sessionCount, levelTime, playTime, wins, loses,
			wallVictims, kamikazeCrashs, suicide, shotSelf, noRespectCrashs, levelScore,
			sessionScore, overallScore, powerUpsCollected);
		// assign based on RPC message sent from the server
		playerData.Stats = stats;
	}
	
	// --- Client-Side On Player Disconnected (as reported by server)
	
	[RPC]
	public void RPCOnPlayerDisconnected(int uniqueID)
	{
		// The lookup happens before Remove, because afterwards the entry is gone. Remove on an
		// unknown ID is a silent no-op.
		PlayerData playerDepartingData = GetPlayer(uniqueID);
		
		mapIDsPlayers.Remove(uniqueID);
		
		// (server holds info on what gamegroup/team the player was in - he will handle the sending!)
		log.DebugFormat("Player disconnected: {0}", playerDepartingData.PlayerName);
		
		SoundManager.Instance.PlayEffect(SoundManager.Instance.userLoggedOut);
	}
}
