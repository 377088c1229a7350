/*
 * Holds one light cycle's settings, its link to the player's data and its visuals: model detail
 * level, team colours and the wall-transition effect. Awake puts the rigidbody to sleep and picks
 * a model once. Start records the wall transition's original size, position and light intensity,
 * which SetWallTransitionFade later scales. Off a standalone server, Start also keeps polling the
 * quality level. RPCPullCycleInformation binds the cycle to its team and player, colours it and
 * wakes the rigidbody. Identity and hashing follow the player's UniqueID.
 */
using UnityEngine;
using System;
using System.Collections;


[AddComponentMenu("TRaceON Cycles/Cycle Parameters")]
[RequireComponent(typeof (NetworkView))]
public class CycleParameters : MonoBehaviour {
	
	static readonly LoggingFacade log = new LoggingFacade(typeof(CycleParameters));
	
	/// <summary>
	/// Backing field; Awake, RPCPullCycleInformation and the setter fill it. The colour methods and
	/// CheckQuality read it directly, so they get no placeholder.
	/// </summary>
	private PlayerData playerData;
	public PlayerData PlayerData {
		// If nothing was assigned yet, this creates a placeholder with id int.MinValue and name
		// "ERROR" instead of returning null. It also restores the back-link to this cycle whenever
		// that link is missing.
		get {
			if (playerData == null) {
				log.Warn("CycleParameters.PlayerData accessed before it was being set!!!");
				playerData = new PlayerData(int.MinValue, "ERROR", new Color(1, 1, 1, 1));
				playerData.CycleParameters = this;
				if (isPlayer) {
					playerData.IsUserControlled = true;
				}
			}
			if (playerData.CycleParameters == null) {
				playerData.CycleParameters = this;
			}
			return playerData;
		}
		set {
			this.playerData = value;
		}
	}
	
	public bool isPlayer;
	public Transform cameraReference;
	
	public TRaceONTeam team;
	/// <summary>
	/// Copied into the player data only for an AI cycle created by Awake when startImmediately is
	/// set.
	/// </summary>
	public int proactiveLevel = 1;
	
	
	public int difficultyLevel = 10;
	public bool startImmediately;
	
	public MoveCycleDigitally moveCycleDigitally;
	public MoveCycleDigitally MoveCycleDigitally {
		get {
			return this.moveCycleDigitally;
		}
	}
	
	public GameObject cycleModelHi;
	
	public GameObject cycleModelLo;
	public GameObject cycleModelSimple;
	
	/// <summary>
	/// Compared by enum order in CheckQuality: the local player gets the Hi model when the current
	/// quality is at least this level; minOthersHiLevel does the same for every other cycle.
	/// </summary>
	public QualityLevel minPlayerHiLevel = QualityLevel.Fast;
	public QualityLevel minOthersHiLevel = QualityLevel.Good;
		
	/// <summary>
	/// Seconds between quality checks in the repeating CheckQuality loop.
	/// </summary>
	public float reactionTime = .1f;
	
	public GameObject wallTransition;
	public Light wallTransitionLight;
	
	public GameObject[] cycleMeshesColorHi;
	public GameObject[] cycleMeshesColorLo;
	public int[] cycleColorIndexes;
	public int[] cycleSaviorColorIndexes;
	
	public float colorToBlackFade = .6f;
	
	public ParticleEmitter saviorParticles;
	
	private float origScaleZ;
	private float origScaleY;
	private float origPosZ;
	private float origPosY;
	/// <summary>
	/// Captured from the light in Start; SetWallTransitionFade scales it by (1 - frac).
	/// </summary>
	public float origIntensity;
	
	void Awake() {
		this.rigidbody.Sleep();
		// Builds test player data so the cycle can run without a network setup: user-controlled if
		// isPlayer, otherwise an AI with this component's difficulty and proactive levels.
		if (startImmediately) {
			log.Info("Initializing PlayerData because cycleParameters.startImmediately");
			playerData = new PlayerData(0, "TestUser", new Color(1, 0, 0, 1));
			playerData.IsAlive = true;
			if (isPlayer) {
				playerData.IsUserControlled = true;
			} else {
				playerData.IsPlayerAI = true;
				playerData.DifficultyLevel = difficultyLevel;
				playerData.ProactiveLevel = proactiveLevel;
			}
		}
		// With initial true the loop body runs exactly once without waiting, so a model is chosen
		// at once.
		StartCoroutine(CheckQuality(true));
	}
	
	/// <summary>
	/// frac 1 turns the light off and restores the original scale and position, with the plain wall
	/// colour. frac 0 gives full light, a white colour, zero scale and y = -origScaleY. Example:
	/// wall red 0.2 at frac 0.5 gives 1 - 0.8 * 0.5 = 0.6. Start must run first so the original
	/// values exist.
	/// </summary>
	public void SetWallTransitionFade(float frac) {
		this.wallTransitionLight.gameObject.active = frac != 1.0f;
		this.wallTransitionLight.intensity = (1 - frac) * this.origIntensity;
		
		Color effectiveColor = this.playerData.WallColor;
		effectiveColor.r =  1.0f - (1.0f - effectiveColor.r) * frac;
		effectiveColor.g =  1.0f - (1.0f - effectiveColor.g) * frac;
		effectiveColor.b =  1.0f - (1.0f - effectiveColor.b) * frac;
		this.wallTransition.renderer.material.color = effectiveColor;
		
		Vector3 wallTransitionPos = this.wallTransition.transform.localPosition;
		wallTransitionPos.z = origPosZ * frac;
		wallTransitionPos.y = origPosY * frac - this.origScaleY * (1 - frac);
		this.wallTransition.transform.localPosition = wallTransitionPos;
		
		Vector3 wallTransitionScale = this.wallTransition.transform.localScale;
		wallTransitionScale.z = origScaleZ * frac;
		wallTransitionScale.y = origScaleY * frac;
		this.wallTransition.transform.localScale = wallTransitionScale;
	}
	
	public void ShowWallTransition(bool doShow) {
		// Nothing is shown on a standalone server.
		if (NetworkManager.Instance == null || !NetworkManager.Instance.IsStandaloneServer) {
			this.wallTransition.gameObject.SetActiveRecursively(doShow);
			log.TraceFormat("{0}.active set to {1}, now is: {2}", this.wallTransition.name, doShow, this.wallTransition.gameObject.active);
		}
	}
	
	public IEnumerator CheckQuality(bool initial) {
		QualityLevel previousLevel = QualityLevel.Fantastic;
		bool hasStarted = true;
		// hasStarted forces the first pass to apply a model. After that, the non-initial loop runs
		// forever but only switches models when the quality level changes.
		while (hasStarted || !initial) {
			if (!initial) {
				yield return new WaitForSeconds(this.reactionTime);
			}
			if (hasStarted || QualitySettings.currentLevel != previousLevel) {
				if (GameManager.Instance != null && GameManager.Instance.PlayerSelfData.Equals(playerData)) {
					if (minPlayerHiLevel.CompareTo(QualitySettings.currentLevel) <= 0) {
						this.cycleModelHi.SetActiveRecursively(true);
						this.cycleModelLo.SetActiveRecursively(false);
						if (this.cycleModelSimple != null) this.cycleModelSimple.SetActiveRecursively(false);
					} else {
						this.cycleModelHi.SetActiveRecursively(false);
						this.cycleModelLo.SetActiveRecursively(true);
						if (this.cycleModelSimple != null) this.cycleModelSimple.SetActiveRecursively(false);
					}
				} else {
					// At Fastest, other cycles use the simple model, falling back to the Lo model
					// when no simple model is assigned.
					if (QualitySettings.currentLevel == QualityLevel.Fastest) {
						this.cycleModelHi.SetActiveRecursively(false);
						this.cycleModelLo.SetActiveRecursively(false);
						if (this.cycleModelSimple != null) this.cycleModelSimple.SetActiveRecursively(true);
						else this.cycleModelLo.SetActiveRecursively(true);
					} else if (minOthersHiLevel.CompareTo(QualitySettings.currentLevel) <= 0) {
						this.cycleModelHi.SetActiveRecursively(true);
						this.cycleModelLo.SetActiveRecursively(false);
						if (this.cycleModelSimple != null) this.cycleModelSimple.SetActiveRecursively(false);
					} else {
						this.cycleModelHi.SetActiveRecursively(false);
						this.cycleModelLo.SetActiveRecursively(true);
						if (this.cycleModelSimple != null) this.cycleModelSimple.SetActiveRecursively(false);
					}
				}
				previousLevel = QualitySettings.currentLevel;
				hasStarted = false;
			}
		}
	}
	
	void Start() {
		moveCycleDigitally = transform.GetComponent<MoveCycleDigitally>();
		// Records the originals before ShowWallTransition(false) hides the object.
		this.origScaleZ = this.wallTransition.transform.localScale.z;
		this.origScaleY = this.wallTransition.transform.localScale.y;
		this.origPosZ = this.wallTransition.transform.localPosition.z;
		this.origPosY = this.wallTransition.transform.localPosition.y;
		this.origIntensity = this.wallTransitionLight.intensity;
		this.ShowWallTransition(false);
		this.wallTransitionLight.gameObject.active = false;
		
		// Only the repeating check starts here; the single check already ran in Awake.
		if (NetworkManager.Instance == null || !NetworkManager.Instance.IsStandaloneServer) {
			StartCoroutine(CheckQuality(false));
		}
	}	
	
	/// <summary>
	/// Needs Start to have run, because moveCycleDigitally is looked up there.
	/// </summary>
	public void StartEngine() {
		this.startImmediately = true;
		this.moveCycleDigitally.StartEngine();
		this.ShowWallTransition(true);
	}
	
	/// <summary>
	/// Both the Hi and Lo meshes take their material index from cycleColorIndexes[i], so that array
	/// must be at least as long as each mesh array. With colorToBlackFade 0.6, a wall colour of
	/// (1,0,0) becomes (0.4,0,0).
	/// </summary>
	public void PullColorFromPlayer() {
		if (this.cycleMeshesColorHi != null) {
			if (this.cycleMeshesColorHi.Length > 0) {
				for (int i = 0; i < this.cycleMeshesColorHi.Length; i++) {
					if (this.cycleMeshesColorHi[i] != null) {
						this.cycleMeshesColorHi[i].renderer.materials[this.cycleColorIndexes[i]].color = Color.Lerp(this.playerData.WallColor, Color.black, this.colorToBlackFade);
					}
				}
			}
		}
		if (this.cycleMeshesColorLo != null) {
			if (this.cycleMeshesColorLo.Length > 0) {
				for (int i = 0; i < this.cycleMeshesColorLo.Length; i++) {
					if (this.cycleMeshesColorLo[i] != null) {
						this.cycleMeshesColorLo[i].renderer.materials[this.cycleColorIndexes[i]].color = Color.Lerp(this.playerData.WallColor, Color.black, this.colorToBlackFade);
					}
				}
			}
		}
		if (this.wallTransition != null) {
			this.wallTransition.renderer.material.color = this.playerData.WallColor;
		}
		// The indicator takes the wall RGB but keeps the wall transition material's alpha.
		if (this.moveCycleDigitally.turnIndicator != null) {
			this.moveCycleDigitally.turnIndicator.renderer.material.color = new Color(this.playerData.WallColor.r, this.playerData.WallColor.g, this.playerData.WallColor.b, this.wallTransition.renderer.material.color.a);
		}
	}
	
	public void CycleSaviorColors() {
		// Random colour with red 0–0.3, green 0–1 and blue 0.5–1.
		Color saviorColor = new Color(UnityEngine.Random.Range(0.0f, 0.3f), UnityEngine.Random.Range(0.0f, 1.0f), UnityEngine.Random.Range(0.5f, 1f));
		// A mesh set is recoloured only when its first mesh is active. An index of -1 in
		// cycleSaviorColorIndexes skips that mesh.
		if (this.cycleMeshesColorHi != null && this.cycleMeshesColorHi.Length > 0 && this.cycleMeshesColorHi[0].active) {
			for (int i = 0; i < this.cycleMeshesColorHi.Length; i++) {
				if (this.cycleMeshesColorHi[i] != null && this.cycleSaviorColorIndexes[i] > -1) {
					this.cycleMeshesColorHi[i].renderer.materials[this.cycleSaviorColorIndexes[i]].color = saviorColor;
				}
			}
		}
		if (this.cycleMeshesColorLo != null && this.cycleMeshesColorLo.Length > 0 && this.cycleMeshesColorLo[0].active) {
			for (int i = 0; i < this.cycleMeshesColorLo.Length; i++) {
				if (this.cycleMeshesColorLo[i] != null && this.cycleSaviorColorIndexes[i] > -1) {
					this.cycleMeshesColorLo[i].renderer.materials[this.cycleSaviorColorIndexes[i]].color = saviorColor;
				}
			}
		}
	}
	
	public void ToggleSaviorParticles(bool switchOn) {
		if (this.saviorParticles != null) {
			this.saviorParticles.emit = switchOn;
		}
	}
	
	[RPC]
	public void RPCPullCycleInformation(int gameGroupID, int teamIndex, int cycleIndex) {
		log.DebugFormat("RPC-Call started: RPCPullCycleInformation(teamIndex={0}, cycleIndex={1})", teamIndex, cycleIndex);
		GameGroupData gameGroup = GameManager.Instance.GetGameGroup(gameGroupID);
		this.team = gameGroup.GetTeamByIndex(teamIndex).TRaceONTeam;
		this.transform.parent = this.team.transform;
		PlayerData wantedPlayerData = gameGroup.GetTeamByIndex(teamIndex).TeamMembers[cycleIndex];
		wantedPlayerData.Stats.AddSession();
		playerData = wantedPlayerData;
		wantedPlayerData.CycleParameters = this;
		this.name = string.Format("Cycle: {0}", wantedPlayerData.PlayerName);
		this.team.teamMembers.Add(this);
		PullColorFromPlayer();
		if (wantedPlayerData == GameManager.Instance.PlayerSelfData) {
			log.DebugFormat("Defining self as player: {0}", wantedPlayerData.PlayerName);
			wantedPlayerData.GameGroup.DefinePlayer(this);
		} else {
			log.DebugFormat("Defining {0} as network player", wantedPlayerData.PlayerName);
			if (NetworkManager.Instance.IsNetworkActive) {
				playerData.IsNetworkControlled = true;
			}
		}	
		// Undoes the Sleep from Awake once the cycle is bound, then marks collisions ready.
		this.rigidbody.WakeUp();
		this.moveCycleDigitally.cycleCollisions.SetReady();
		log.DebugFormat("RPC-Call finished: RPCPullCycleInformation(teamIndex={0}, cycleIndex={1})", teamIndex, cycleIndex);
	}
	
	public override string ToString() {
		return string.Format("{0} {1} [{2}]", playerData.PlayerName, playerData.IsUserControlled ? "uc":"nuc", playerData.UniqueID);
	}
	
	public override bool Equals(object o) {
		// Goes through the PlayerData property, so unset data gets the placeholder before the ids
		// are compared.
		if (o is CycleParameters) return ((CycleParameters) o).PlayerData.UniqueID.Equals(this.PlayerData.UniqueID);
		else return false;
	}
	
	public override int GetHashCode() {
		return this.PlayerData.UniqueID.GetHashCode();
	}
}
