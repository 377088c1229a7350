using UnityEngine;

/// <summary>
/// Switches the cameras of a level scene: the main follow camera, the jump camera, the overview
/// cameras, the black camera (between spawns) and the map camera. A player whose cycle has crashed
/// can watch as a spectator, following another player's cycle or the overview cameras, until he
/// leaves the spectator mode.
/// </summary>
public class CameraManager : MonoBehaviour {

	private static readonly LoggingFacade log = new LoggingFacade(typeof(CameraManager));

	private static CameraManager instance = null;

	/// <summary> True in scenes that use the mobile camera instead of the follow camera. </summary>
	public bool useMobileCam;

	public Camera cameraMain;
	public CameraController cameraMainFollowSide;
	public Camera cameraJump;
	public Camera cameraMap;
	public Camera cameraBlack;
	public Camera[] overviewCameras;

	private int currentOverviewCamera;
	private bool isSpectatorMode;
	private bool isSpectatorModeFinished;
	// The player the local spectator follows; the spectator is in that player's spectators.
	private PlayerData watchedPlayer;
	private PlayerData spectator;

	public static CameraManager Instance {
		get { return instance; }
	}

	private void Awake() {
		instance = this;
	}

	public bool UseMobileCam {
		get { return useMobileCam; }
	}

	public Camera CameraMain {
		get { return cameraMain; }
	}

	/// <summary> The follow controller of the main camera. </summary>
	public CameraController CameraMainFollowSide {
		get { return cameraMainFollowSide; }
	}

	public Camera CameraMap {
		get { return cameraMap; }
	}

	/// <summary> True while the local player watches as a spectator. </summary>
	public bool IsSpectatorMode {
		get { return isSpectatorMode; }
	}

	/// <summary> True once the local player has left the spectator mode; he then leaves the level. </summary>
	public bool IsSpectatorModeFinished {
		get { return isSpectatorModeFinished; }
	}

	public void CameraMainActivation(bool doActivate) {
		CameraActivation(cameraMain, doActivate);
	}

	public void CameraJumpActivation(bool doActivate) {
		CameraActivation(cameraJump, doActivate);
	}

	public void CameraBlackActivation(bool doActivate) {
		CameraActivation(cameraBlack, doActivate);
	}

	/// <summary> Switches the current overview camera; the others stay off. </summary>
	public void CameraOverviewActivation(bool doActivate) {
		for (int i = 0; i < overviewCameras.Length; i++) {
			CameraActivation(overviewCameras[i], doActivate && i == currentOverviewCamera);
		}
	}

	/// <summary> Moves on to the next overview camera, round-robin. </summary>
	public void CameraOverviewActivationNext() {
		if (overviewCameras.Length == 0) {
			return;
		}
		currentOverviewCamera = (currentOverviewCamera + 1) % overviewCameras.Length;
		CameraOverviewActivation(true);
	}

	/// <summary>
	/// Switches a camera with its GameObject and AudioListener, so only active cameras render and
	/// hear. Cameras a scene does not have are left out.
	/// </summary>
	private void CameraActivation(Camera cam, bool doActivate) {
		if (cam == null) {
			return;
		}
		cam.gameObject.active = doActivate;
		cam.enabled = doActivate;
		AudioListener listener = cam.GetComponent<AudioListener>();
		if (listener != null) {
			listener.enabled = doActivate;
		}
	}

	/// <summary>
	/// Starts watching as a spectator: with a player given, the main camera follows that player's
	/// cycle and self is listed as his spectator; without one the overview cameras are used, as the
	/// caller has switched them on.
	/// </summary>
	public void StartSpectatorMode(PlayerData self, PlayerData watched) {
		log.InfoFormat("{0} starts spectator mode, watching {1}", self, watched == null ? "the overview" : watched.ToString());
		isSpectatorMode = true;
		StopWatching();
		if (watched != null) {
			watched.Spectators.Add(self);
			watchedPlayer = watched;
			spectator = self;
		}
		if (watched != null && watched.CycleParameters != null && !useMobileCam) {
			CameraOverviewActivation(false);
			CameraJumpActivation(false);
			cameraMainFollowSide.target = watched.CycleParameters.cameraReference;
			cameraMainFollowSide.moveCycleDigitally = watched.CycleParameters.MoveCycleDigitally;
			CameraMainActivation(true);
		}
	}

	/// <summary> Leaves the spectator mode: the screen goes black and the player leaves the level. </summary>
	public void EndSpectatorMode(PlayerData self) {
		log.InfoFormat("{0} leaves spectator mode", self);
		isSpectatorMode = false;
		isSpectatorModeFinished = true;
		StopWatching();
		CameraOverviewActivation(false);
		CameraJumpActivation(false);
		CameraMainActivation(false);
		CameraBlackActivation(true);
	}

	/// <summary> The level's end ends the watching too. </summary>
	private void OnDestroy() {
		StopWatching();
	}

	/// <summary> Takes the spectator off the list of the player he watched. </summary>
	private void StopWatching() {
		if (watchedPlayer != null) {
			watchedPlayer.Spectators.Remove(spectator);
			watchedPlayer = null;
		}
	}

	/// <summary> Gives the team's spawn cameras the background colour of this level's main camera. </summary>
	public void SetTeamSpawnCamerasBackgroundColor(TRaceONTeam team) {
		foreach (Camera cam in team.teamSpawnCameras) {
			if (cam != null) {
				cam.backgroundColor = cameraMain.backgroundColor;
			}
		}
	}
}
