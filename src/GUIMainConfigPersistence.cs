/*
 * Tracks the state of a player-data update request and writes chosen player and menu values into
 * GamePreferences. A caller raises the request with DoUpdatePlayerData and later reports the
 * outcome. UpdatePlayerDataSucceeded clears both flags. UpdatePlayerDataFailed marks the failure
 * and plays an animation, but leaves the request raised. Each Store method writes nothing once
 * DeletedPreferences has been called on this instance, or when running as a standalone server.
 */
using UnityEngine;

public class GUIMainConfigPersistence {
	
	bool updatePlayerData = false;
	bool updatePlayerDataFailed = false;
	bool deletedPreferences = false;
	
	/// <summary>
	/// Static, so every instance shares it; it is only ever set to true here and nothing in this
	/// class sets it back.
	/// </summary>
	static bool hasLoadedPreferences = false;
	
	public GUIMainConfigPersistence ()
	{
	}
	
	public void DoUpdatePlayerData () {
		updatePlayerData = true;
	}
	
	public bool UpdatePlayerData { 
		get {
			return updatePlayerData;
		} 
	}
	
	public bool HasUpdatePlayerDataFailed { 
		get {
			return updatePlayerDataFailed;
		} 
	}
	
	public void UpdatePlayerDataSucceeded () {
		updatePlayerData = false;
		updatePlayerDataFailed = false;
	}
	
	/// <summary>
	/// updatePlayerData is left true, so UpdatePlayerData still reports a pending request after a
	/// failure; the failed flag holds until a success or ResetUpdatePlayerDataFailed.
	/// </summary>
	public void UpdatePlayerDataFailed () {
		updatePlayerDataFailed = true;
		AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.RotateFadeLeft);
	}
	
	public void ResetUpdatePlayerDataFailed () {
		updatePlayerDataFailed = false;
	}
	
	public static void HasLoadedPreferences () {
		hasLoadedPreferences = true;
	}
	
	public static bool PreferencesLoaded { 
		get {
			return hasLoadedPreferences;
		} 
	}

	/// <summary>
	/// Nothing clears this flag, so from here on every Store method on this instance is a no-op.
	/// </summary>
	public void DeletedPreferences () {
		deletedPreferences = true;
	}
	
	public void LockTheGame () {
		GameManager.Instance.PlayerSelfData.SecurityLevel = PlayerManager.SecurityLevel.Illegal;
	}
	
	public void StorePlayerID () {
		if (!deletedPreferences && !NetworkManager.Instance.IsStandaloneServer) {
			GamePreferences settings = GamePreferences.Instance;
			settings.SetInt("PlayerID", GameManager.Instance.PlayerSelfData.UniqueID);
		}
	}
	
	public void StorePlayerName () {
		if (!deletedPreferences && !NetworkManager.Instance.IsStandaloneServer) {
			GamePreferences settings = GamePreferences.Instance;
			settings.SetString("PlayerName", GameManager.Instance.PlayerSelfData.PlayerName);		
		}
	}
	
	public void StoreWallColor () {
		if (!deletedPreferences && !NetworkManager.Instance.IsStandaloneServer) {
			GamePreferences settings = GamePreferences.Instance;
			settings.SetColor("WallColor", GameManager.Instance.PlayerSelfData.WallColor);
		}		
	}

	public void StoreSelectedGameType () {
		if (!deletedPreferences && !NetworkManager.Instance.IsStandaloneServer) {
			GamePreferences settings = GamePreferences.Instance;
			// The enum is stored as its int value, so reading it back needs a cast to the enum
			// type.
			settings.SetInt("SelectedGameType", (int)GUIMainConfig.Instance.SelectedGameType);
		}		
	}
	
	public void StoreCredentials () {
		if (!deletedPreferences && !NetworkManager.Instance.IsStandaloneServer) {
			GamePreferences settings = GamePreferences.Instance;
			settings.SetString("UserName", GUIMainConfig.Instance.HelperMultiplayer.UserName);
			// UserDataTM is never written as is; it goes through RenraVelUnityUtils.Encrypt, while the
			// user name is kept as plain text.
			settings.SetString("UserData", RenraVelUnityUtils.Encrypt(GUIMainConfig.Instance.HelperMultiplayer.UserDataTM));
		}		
	}
}
