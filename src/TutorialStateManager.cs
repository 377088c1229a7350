/*
 * Runs the game's tutorial. Each frame it animates scene objects: the lifted structure, falling
 * and jumping power-ups, and the water. OnGUI records key presses and lets the player skip steps.
 * StartSession resets the end-state flags, then StartLevel sets doContinue and starts
 * TutorialWorker. TutorialWorker repeatedly runs StartCurrentStep, which prepares the scene, steps
 * the level-specific enumerator from ExecuteCurrentStep while continueStep stays true, and then
 * either advances currentStep or ends the tutorial. NextStep, PreviousStep and ExitTutorial cut a
 * running step short by clearing continueStep. The tutorial level and the Pro progress limit are
 * kept in GamePreferences, so they outlive a session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/* The controller object for the tutorial.
 */

public partial class TutorialStateManager : AnimEffectBox {

	// ===========================================================================================
	// CONSTANTS
	// ===========================================================================================

	#region CONSTANTS

	public const int WaitForMusic = -1;

	public const int FinishedProTutorial = 12;
	
	public const string SECRET_0_CAM = "It's on the zero-keys: 0!";
	public const  string SECRET_1_VET = "... veteran of TOI-Tutorial-Action!!!";
	public  const string SECRET_2_MAP = "While 9 should be really nice if you have a very high screen resolution...";

	#endregion CONSTANTS



	// ===========================================================================================
	// PULIC DATA MEMBERS
	// ===========================================================================================

	#region PUBLIC_FIELDS

	public GameGroupData gameGroup;
	
	public Material usualMaterial;
	public Material materialForEnd;
	public Transform powerUpPrefab;
	public Texture2D codeTexture;
	
	/// <summary>
	/// Wait times in seconds. waitTimeQuick is the pause TutorialWorker inserts before the first
	/// step and after every step.
	/// </summary>
	public float waitTimeUsual = 3f;
	public float waitTimeQuick = 1f;
	public float waitTimeLong = 7f;

	// Cycle Parameter Assets
	public float leftRightDistance = 5f; // The distance to the left and to the right, when doing the manual turns
	/// <summary>
	/// The y component is the height below which LiftStructureDown lets go of the sinking
	/// structure. The x and z components offset the demo objects in MoveObjects along the player's
	/// right and forward axes.
	/// </summary>
	public Vector3 structureDistance = Vector3.zero;
	/// <summary>
	/// Multiplies Time.deltaTime to form the Lerp factor in LiftStructure. At 1 and 60 fps, each
	/// frame closes about 1/60 of the remaining height gap.
	/// </summary>
	public float structureDamping = 1f;
	public Vector3 crashWallDistance = Vector3.zero;
	public Vector3 powerUpPositionMap = Vector3.zero;
	public Vector3[] powerUpPositionsJump = new Vector3[3];
	public Vector3[] powerUpInitVelocityJump = new Vector3[3];
	public Vector3[] powerUpJumpCycles = new Vector3[3];
	/// <summary>
	/// Subtracted from the y velocity of every jumping power-up, per second, in PowerUpsJumping.
	/// </summary>
	public float gravityPowerUpSpawnJump = 9.81f;
	public Vector3 powerUpSmokeCycle = Vector3.zero;
	public Vector3 powerUpPositionDropWall = Vector3.zero;
	public Vector3 crashWallDropWallDistance = Vector3.zero;
	public Vector3[] powerUpDropWallCycle = new Vector3[2];
	public float[] powerUpDrowWallTurnTimesLeft = new float[4];
	public float[] powerUpDrowWallTurnTimesRight = new float[4];
	public Vector3[] powerUpPositionSlowDown = new Vector3[2];
	public Vector3 slowDownMazeDistance = Vector3.zero;
	public Vector3[] powerUpSpeedUpCycle = new Vector3[2];
	public Vector3[] powerUpPositionsShootWall = new Vector3[3];
	public Vector3[] powerUpInitVelocityShootWall = new Vector3[3];
	public Vector3[] powerUpPositionsBTSpeedUps = new Vector3[3];
	public Vector3[] powerUpInitVelocityBTSpeedUps = new Vector3[3];
	public Vector3[] powerUpBulletTimeCycle = new Vector3[4];
	public Vector3[] powerUpPositions = new Vector3[5];
	public Vector3 jumpPlatformDistance = Vector3.zero;
	
	
	public float[] distancesLeftA = new float[4];
	public MoveCycleDigitally.Direction[] directionsLeftA = new MoveCycleDigitally.Direction[4];
	public float[] distancesRightA = new float[4];
	public MoveCycleDigitally.Direction[] directionsRightA = new MoveCycleDigitally.Direction[4];
	
	public float[] distancesLeftB = new float[4];
	public MoveCycleDigitally.Direction[] directionsLeftB = new MoveCycleDigitally.Direction[4];
	public float[] distancesRightB = new float[4];
	public MoveCycleDigitally.Direction[] directionsRightB = new MoveCycleDigitally.Direction[4];
	
	/// <summary>
	/// Units per second applied through Translate in PowerUpsFalling; the negative value moves
	/// power-ups down.
	/// </summary>
	public float powerUpFallSpeed = -80f;
	/// <summary>
	/// Height below which a moving power-up counts as landed and is lifted back up to it.
	/// </summary>
	public float finalPowerUpHeight = 4f;
	
	#endregion PUBLIC_FIELDS
	
	#region PRIVATE_FIELDS


	/// <summary>
	/// Starts at -10 and becomes 9 more negative every second while the structure is being lowered,
	/// so the descent speeds up.
	/// </summary>
	private float downVelocity = -10f;
	
	// Everything concerning power up falling
	private List<Transform> fallingPowerups = new List<Transform>();
	/// <summary>
	/// Falling power-ups move at the fixed powerUpFallSpeed, while jumping ones carry their own
	/// velocity in the list below.
	/// </summary>
	private List<Transform> jumpingPowerups = new List<Transform>();
	/// <summary>
	/// Parallel to jumpingPowerups: entry i is the velocity of power-up i, so both lists must gain
	/// and lose entries together.
	/// </summary>
	private List<Vector3> jumpingPowerupsVelocities = new List<Vector3>();

	#endregion PRIVATE_FIELDS
	
	#region STATIC

	// Just like the game manager, this class has C#-style logging
	private static readonly LoggingFacade log = new LoggingFacade(typeof(TutorialStateManager));

	// There can be only one of them anyway, so it is set statically.
	private static TutorialStateManager instance = null;

	#endregion STATIC
	
	#region TUTORIAL_NAMES_AND_SOUNDTRACKS
	
	/*
	 * The friendly names shown at the bottom display
	 */
	private string[] tutorialNames = new string[] {
		"Newbie: Turns and Walls",
		"Amateur: The Camera",
		"Pro: Power-Ups",
	};
	
	/*
 	 * The friendly names of the single steps shown at the display
 	 */
	private string[][] stepNames = new string[][] {
		new string[] {
			"Intro",
			"Right Hand: Turns",
			"Trace-Walls and Walls",
		},
		new string[] {
			"Check what you've learned...",
			"Selecting a Camera Distance",
			"Switching Perspective",
			"Looking left and right",
			"Locking the Camera Straight",
			"Walls and Ceilings",
		},
		new string[] {
			"Look what you've learned so far!",
			"Map",
			"Jump!",
			"Smoke",
			"Drop Wall",
			"Slow Down",
			"Speed Up!",
			"Shoot Wall",
			"Dream Time",
		}
	};
	
	
	#endregion TUTORIAL_NAMES_AND_SOUNDTRACKS
	
	#region PROPERTIES

	// A setter-only property in Unity? Interesting? Whatever: it makes sense.
	public GameGroupData GameGroup {
		// Only assigns the field; nothing here reads it back.
		set { this.gameGroup = value; }
	}
	
	
	/// <summary>
	/// Looked up by name in StartCurrentStep the first time it is needed. Update animates it only
	/// while it is active.
	/// </summary>
	private GameObject water = null;
	private Transform structure = null; // The tutorial structure high in the air.
	/// <summary>
	/// Flags polled by Update. Each one stays set until its animation reaches its end height.
	/// </summary>
	private bool liftStructure = false;
	private bool liftStructureDown = false;
	
	/// <summary>
	/// doContinue keeps the whole tutorial loop in TutorialWorker alive. continueStep keeps only
	/// the current step running.
	/// </summary>
	private bool doContinue = false;
	private bool continueStep = false;
	private int currentStep = 0;
	private float stepStartTime = 0.0f;
	
	private bool crashRegistered = false;
	/// <summary>
	/// Last key reported by OnGUI. It stays null until the first key press of a session.
	/// </summary>
	private KeyCode? lastKeyCode = null;
	private bool waitForAction = false;
	
	private bool doExit = false;
	private bool failedTutorial = false;
	private bool finishedLastStep = false;
	
	/// <summary>
	/// Sub-step counters shown to the player. TutorialWorker zeroes both after every step.
	/// </summary>
	private int currentSubStep = 0;
	private int currentSubStepCount = 10;
	private bool checkBulletTime = false;
	/// <summary>
	/// Incremented on every keyDown event OnGUI handles.
	/// </summary>
	private int keyDown = 0;
	
	private bool cyclesSpawned = false;
	private int countAttempts = 0;
	private SpecialOperation nextSpecialOperation = SpecialOperation.NoOp;
	private bool allowSkipping = false;
	
	/// <summary>
	/// Motion state for the code texture. This state is integrated with the acceleration fields
	/// below and drawn by DrawCodeTexture while showCodeTexture is set.
	/// </summary>
	private Vector2 codePos = Vector2.zero;
	private Vector2 codeVelocity = Vector2.zero;
	public Vector2 codeAcceleration = new Vector2(2f, 10f);
	
	private float codeRotation = 0f;
	private float codeRotationVelocity = 0f;
	public float codeRotationAcceleration = 5f;
	
	private float codeOpacity = 1f;
	
	private Vector2 codeStretch = Vector2.zero;
	private Vector2 codeStretchVelocity = Vector2.zero;
	public Vector2 codeStretchAcceleration = new Vector2(1f, 1f);
	
	private bool showCodeTexture = false;
	private bool isGoingLeft = true;
	private bool keepSpawning = false;
	
	private bool checkForCheats = false;
	private bool hasCheated = false;
	
	static int cycleID = -1000;
	
	#endregion PROPERTIES
	


	public bool IsActive {
		get {
			// Update clears doContinue when the player has no CycleParameters, so this also turns
			// false when the player's cycle disappears.
			return this.doContinue;
		}
	}

	public TutorialLevel CurrentTutorialLevel {
		get {
			// Stored as an int under "CurrentTutorialLevel", defaulting to 0. The value indexes
			// tutorialNames and stepNames, so it must stay between 0 and 2.
			return (TutorialLevel) GamePreferences.Instance.GetInt("CurrentTutorialLevel", 0);
		}
		set {
			GamePreferences.Instance.SetInt("CurrentTutorialLevel", (int) value);
		}
	}

	public string CurrentTutorialName {
		get {
			return tutorialNames[(int)this.CurrentTutorialLevel];
		}
	}

	public int CurrentStep {
		get {
			return this.currentStep;
		}
	}

	public int CurrentStepHuman {
		get {
			// One-based for display; step 0 shows as 1.
			return this.currentStep + 1;
		}
	}
	
	public int CurrentStepCount {
		get {
			return this.stepNames[(int)this.CurrentTutorialLevel].Length;
		}
	}
	
	public int MaxAllowedProStep {
		get {
		 	// Highest Pro step that NextStep may skip to. StartCurrentStep raises it as steps are
		 	// passed, and Ctrl+R in OnGUI resets it to 0.
		 	return GamePreferences.Instance.GetInt("MaxAllowedProStep", 0); 
		}
		set {
			GamePreferences.Instance.SetInt("MaxAllowedProStep", value);
		}
	}
	
	public bool FirstTime {
		get {
		 	return GamePreferences.Instance.GetBool("FirstTime", true); 
		}
		set {
			GamePreferences.Instance.SetBool("FirstTime", value);
		}
	}
	
	
	public string CurrentStepName {
		get {
			// Clamped so that a currentStep at or past the step count still gives the last name.
			// For example, Newbie has 3 steps, so currentStep 3 reads index 2.
			return this.stepNames[(int)this.CurrentTutorialLevel][Mathf.Min(this.CurrentStepCount - 1, this.currentStep)];
		}
	}

	public int CurrentSubStepHuman {
		get {
			return this.currentSubStep + 1;
		}
	}


	public int CurrentSubStepCount {
		get {
			return this.currentSubStepCount;
		}
	}

	public TimeManager TimeManager {
		get {
			return GameManager.Instance.CurrentGameGroup.TimeManager;
		}
	}

	public string PlayerName {
		get {
			return GameManager.Instance.PlayerSelfData.PlayerName;
		}
	}


	public static TutorialStateManager Instance {
		get {
			return instance;
		}
	}
	
	int LevelTime {
		get {
			// Whole seconds of real time since the step began, truncated, so 12.9 s gives 12. Real
			// time is unaffected by time scaling.
			return (int)((Time.realtimeSinceStartup - this.stepStartTime));
		}
	}

	// ===========================================================================================
	// MONOBEHAVIOUR METHODS
	// ===========================================================================================

	#region MONOBEHAVIOUR_METHODS

	private void Awake() {
		log.TraceFormat("{0}.Awake()", this.gameObject.name);

		// A second manager destroys its own object and returns before it can replace the existing
		// instance.
		if (instance != null && instance != this) { // There cannot be two managers
			Destroy(this.gameObject);
			return;
		}

		instance = this;
		// Keeps the single manager alive across scene loads.
		DontDestroyOnLoad(this.gameObject);
	}

	private void Start() {


	}





	// Update is called once per frame
	public void Update() {
		// With no player cycle the tutorial stops; TutorialWorker's loop ends the next time it
		// checks doContinue.
		if (GameManager.Instance.PlayerSelfData.CycleParameters == null) {
			this.doContinue = false;
		}
		
		// Each animation below is guarded on its own, so several can run in the same frame.
		if (this.liftStructure && this.structure != null) {
			this.LiftStructure();
		}
		
		if (this.liftStructureDown && this.structure != null) {
			this.LiftStructureDown();
		}
		
		if (this.fallingPowerups.Count > 0) {
			this.PowerUpsFalling();
		}
		
		if (this.jumpingPowerups.Count > 0) {
			this.PowerUpsJumping();
		}
		
		if (this.water != null && this.water.active) {
			this.AnimateWater();
		}
	}
	
	
	private void LiftStructure() {
		CycleParameters participant = GameManager.Instance.PlayerSelfData.CycleParameters;
		
		if (participant != null) {
			float currentHeight = structure.position.y;
			float targetHeight = participant.transform.position.y;

			// Lerp approaches the target without reaching it, so it snaps once within 0.001 and
			// ends the lift. A structure already above the target also snaps straight to it.
			if (currentHeight >= targetHeight - 0.001f) {
				currentHeight = targetHeight;
				this.liftStructure = false;
			} else {
				currentHeight = Mathf.Lerp(currentHeight, targetHeight,
				                           Time.deltaTime * structureDamping);
			}
			
			Vector3 newPos = structure.position;
			newPos.y = currentHeight;
			structure.position = newPos;
		}
	}
	
	
	private void LiftStructureDown() {
		// Accelerates at 9 units per second squared. Translate moves along the structure's own up
		// axis.
		this.downVelocity -= 9f * Time.deltaTime;
		structure.Translate(0f, this.downVelocity * Time.deltaTime, 0);
		// Dropping the reference stops Update from animating the structure any further.
		if (structure.position.y < this.structureDistance.y) {
			this.liftStructureDown = false;
			this.structure = null;
		}
		
	}
	
	
	private void PowerUpsFalling() {
		// CheckPowerUpLanded removes landed power-ups from fallingPowerups, so iteration runs over
		// a copy; changing a list while enumerating it throws.
		List<Transform> fallingPowerupsClone = new List<Transform>(fallingPowerups);
		bool purgeNulls = false;
		foreach (Transform currentPowerUp in fallingPowerupsClone) {
			// Destroyed Unity objects compare equal to null, for example power-ups exploded by
			// RemovePowerUpsFromScene. They are purged after the loop.
			if (currentPowerUp != null){
				currentPowerUp.Translate(0, Time.deltaTime * powerUpFallSpeed, 0);
				CheckPowerUpLanded(currentPowerUp, fallingPowerups);
			} else {
				purgeNulls = true;
			}
		}
		
		if (purgeNulls) {
			PurgeNullPowerUps(fallingPowerups);
		}
	}
	
	
	private void PurgeNullPowerUps(List<Transform> powerUpList) {
		List<int> killMeList = new List<int>();
		// Indices are collected from the end, so removing them in that order leaves the lower ones
		// valid. With nulls at 1 and 3, index 3 is removed first, then 1.
		for (int i = powerUpList.Count - 1; i >= 0; i--) {
			if (powerUpList[i] == null) {
				killMeList.Add(i);
			}
		}
		foreach (int i in killMeList) {
			powerUpList.RemoveAt(i);
		}
	}
	
	
	private void PowerUpsJumping() {
		// Velocities are read with the same index i as the copy, which matches jumpingPowerups as
		// it stood at the start of this frame.
		List<Transform> jumpingPowerupsClone = new List<Transform>(jumpingPowerups);
		List<int> killMeList = new List<int>();
		for (int i = 0; i < jumpingPowerupsClone.Count; i++){
			Transform currentPowerUp = jumpingPowerupsClone[i];
			if (currentPowerUp != null){
				Vector3 velocity = jumpingPowerupsVelocities[i];
				// Gravity updates the velocity first, then the new velocity moves the power-up in
				// its local space.
				velocity.y -= Time.deltaTime * gravityPowerUpSpawnJump;
				jumpingPowerupsVelocities[i] = velocity;
				currentPowerUp.Translate(velocity * Time.deltaTime);
				if (CheckPowerUpLanded(currentPowerUp, jumpingPowerups)){
					killMeList.Add(i);
				} 
			} else {
				killMeList.Add(i);
			}
		}
		
		// Landed power-ups were already removed from jumpingPowerups by CheckPowerUpLanded, and
		// nulls are purged below. Removing their velocities from the highest index down keeps the
		// two lists aligned.
		for (int i = killMeList.Count - 1; i >= 0; i--) {
			jumpingPowerupsVelocities.RemoveAt(killMeList[i]);
		}
		PurgeNullPowerUps(jumpingPowerups);
	}
	
	private bool CheckPowerUpLanded(Transform powerUpTransform, List<Transform> listForOptionalRemoval) {
		// Lifts a power-up that sank below the landing height by the shortfall; y 3.2 with a
		// height of 4 moves it up 0.8. Every tracked transform must carry a PowerUp, since the
		// component is used without a check.
		if (powerUpTransform.position.y < this.finalPowerUpHeight) {
			powerUpTransform.Translate(0, this.finalPowerUpHeight - powerUpTransform.position.y, 0);
			listForOptionalRemoval.Remove(powerUpTransform);
			PowerUp pu = powerUpTransform.GetComponent<PowerUp>();
			pu.BumpOnLand();
			// Randomises the stop sound's pitch by up to 2 percent each way, so repeated landings
			// sound slightly different.
			pu.powerUpStop.pitch = UnityEngine.Random.Range(0.98f, 1.02f);
			SoundManager.Instance.PlayEffect(pu.powerUpStop);
			SoundManager.Instance.PlayEffect(pu.powerUpSound);
			return true;
		}
		return false;
	}
	
	public void AnimateWater() {
		Vector3 pos = this.water.transform.position;
		// Oscillates the water between y -100 and -20 with a period of 20 seconds of game time.
		pos.y = Mathf.Sin(Mathf.PI * Time.time * 0.1f) * 40f - 60;
		this.water.transform.position = pos;
		
	}

	#endregion MONOBEHAVIOUR_METHODS
	

	// ===========================================================================================
	// FEEDBACK-RELATED METHODS
	// ===========================================================================================

	#region FEEDBACK_METHODS

	public void OnGUI() {
		// OnGUI can run several times a frame; only keyDown events change the recorded key.
		if (this.IsActive) {
			if (Event.current.type == EventType.keyDown) {
				// Ctrl+R resets the stored Pro progress and the first-time flag.
				if (Event.current.keyCode == KeyCode.R && RenraVelInputManager.InputCtrlKey) {
					this.MaxAllowedProStep = 0;
					this.FirstTime = true;
					ShowMessage("Tutorial reset to initial state!");
				}
				
				// Tab advances and Shift+Tab goes back, within the limits NextStep and
				// PreviousStep enforce.
				if (Event.current.keyCode == KeyCode.Tab) {
					if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
						PreviousStep();
					} else {
						NextStep();
					}
				}

				this.lastKeyCode = Event.current.keyCode;
				this.keyDown++;
				// A keyDown event carrying only a character has KeyCode.None. The switch maps the
				// characters the tutorial reacts to back to key codes; any other character leaves
				// None.
				if (this.lastKeyCode == KeyCode.None) {
					switch (Event.current.character) {
					case '1':
						this.lastKeyCode = KeyCode.Alpha1;
						break;
					case '2':
						this.lastKeyCode = KeyCode.Alpha2;
						break;
					case '3':
						this.lastKeyCode = KeyCode.Alpha3;
						break;
					case '4':
						this.lastKeyCode = KeyCode.Alpha4;
						break;
					case '5':
						this.lastKeyCode = KeyCode.Alpha5;
						break;
					case '6':
						this.lastKeyCode = KeyCode.Alpha6;
						break;
					case '7':
						this.lastKeyCode = KeyCode.Alpha7;
						break;
					case '8':
						this.lastKeyCode = KeyCode.Alpha8;
						break;
					case '9':
						this.lastKeyCode = KeyCode.Alpha9;
						break;
					case '0':
						this.lastKeyCode = KeyCode.Alpha0;
						break;
					case 'a':
						this.lastKeyCode = KeyCode.A;
						break;
					case 'd':
						this.lastKeyCode = KeyCode.D;
						break;
					case 'q':
						this.lastKeyCode = KeyCode.Q;
						break;
					case 'e':
						this.lastKeyCode = KeyCode.E;
						break;
					case 'y':
						this.lastKeyCode = KeyCode.Y;
						break;
					case 'z':
						this.lastKeyCode = KeyCode.Z;
						break;
					case 'm':
						this.lastKeyCode = KeyCode.M;
						break;
					case 'f':
						this.lastKeyCode = KeyCode.F;
						break;
					case 'r':
						this.lastKeyCode = KeyCode.R;
						break;
					case 's':
						this.lastKeyCode = KeyCode.S;
						break;
					case 'w':
						this.lastKeyCode = KeyCode.W;
						break;
					case 'x':
						this.lastKeyCode = KeyCode.X;
						break;
					case 't':
						this.lastKeyCode = KeyCode.T;
						break;
					case ' ':
						this.lastKeyCode = KeyCode.Space;
						break;
					case '\n':
						this.lastKeyCode = KeyCode.Return;
						break;
					case '\t':
						// The tab character that follows a Tab press is that press, not Return.
						this.lastKeyCode = KeyCode.Tab;
						break;
					}
				}
			}
			
			// Fires once: clearing checkBulletTime keeps a held or repeated Left Arrow from
			// starting the coroutine again.
			if (this.checkBulletTime && this.lastKeyCode == KeyCode.LeftArrow) {
				this.StartCoroutine (ProTestBulletTime());
				this.checkBulletTime = false;
				this.waitForAction = false;
			}
			
			if (this.showCodeTexture) {
				DrawCodeTexture();
			}
		}
	}

	#endregion FEEDBACK_METHODS

	// ===========================================================================================
	// PUBLIC METHODS
	// ===========================================================================================

	#region PUBLIC_METHODS

	public void StartSession() {
		// Clears the outcome flags of a previous run. doContinue stays false until StartLevel.
		this.failedTutorial = false;
		this.finishedLastStep = false;
		this.doExit = false;
		this.doContinue = false;

		GUIPerformance.Instance.showHUDStats = false;
		GameManager.Instance.PlayerSelfData.CurrentVehicleType = PlayerData.VehicleType.TRaceONCycleV10;
	}

	/*
	 * Starts the coroutine for tutorial execution
	 */
	public void StartLevel() {
		// Must be set before the coroutine starts, because TutorialWorker's loop tests it.
		this.doContinue = true;
		AnimEffectBox.AEBInstance.StartAnimation(AnimType.FadeIn);

		this.StartCoroutine(this.TutorialWorker());
	}
	
	
	public bool CheckStillPlaying(LevelStatus levelStatus, GameGroupData gameGroup) {
		// After the tutorial ends the HUD stats return, but the level still counts as playing
		// until the fade-out to off is done.
		if (!(this.doContinue)) {
			GUIPerformance.Instance.showHUDStats = true;
		}
		return (this.doContinue ||  AnimEffectBox.AEBInstance.IsFadingOutToOff);
	}





	public void ExitTutorial() {
		// Clearing continueStep stops StartCurrentStep from stepping the current step. doExit then
		// sends it into the ending branch, which fades out and clears doContinue.
		this.continueStep = false;
		this.doExit = true;
	}

	public void NextStep() {
		// With the Pro level at MaxAllowedProStep 2 and currentStep 2, the call returns without
		// change. The next check stops at the last step.
		if (CurrentTutorialLevel == TutorialLevel.Pro && currentStep + 1 > this.MaxAllowedProStep) {
			return;
		}
		if (currentStep + 1 >= this.CurrentStepCount) {
			return;
		}
		// Because continueStep is false and doExit is not set, StartCurrentStep skips its advance
		// logic. TutorialWorker then runs the new currentStep on its next pass.
		continueStep = false;
		currentStep++;
		if (currentStep >= this.CurrentStepCount 
			|| (CurrentTutorialLevel == TutorialLevel.Pro 
				&& currentStep > this.MaxAllowedProStep)) {
			PreviousStep();
		} else {
			// Queues the music for the step just selected.
			this.StartCurrentSoundTrack();
		}
	}

	public void PreviousStep() {
		continueStep = false;
		currentStep--;
		// Going back from the first step stays on step 0 but still restarts that step and queues
		// its track.
		if (currentStep < 0) {
			currentStep = 0;
		}
		this.StartCurrentSoundTrack();
	}
	
	public void RegisterCrash() {
		// Only sets a flag for step logic to read.
		crashRegistered = true;
	}


	#endregion PUBLIC_METHODS


	// ===========================================================================================
	// PRIVATE METHODS
	// ===========================================================================================

	#region PRIVATE_METHODS
	
	public IEnumerator TutorialWorker() {
		// Every run restarts at the first step of the current level.
		this.currentStep = 0;
		this.currentSubStep = 0;
		this.currentSubStepCount = 0;
		TutorialStateManager.log.DebugFormat ("Starting TutorialWorker for: {0}", this.CurrentTutorialName);


		this.StartCurrentSoundTrack();
		// Set before the first step so that its enumerator is stepped at all.
		this.continueStep = true;
		
		yield return new WaitForSeconds(this.waitTimeQuick);
		// Main loop of the tutorial
		while (this.doContinue) {
			TutorialStateManager.log.DebugFormat("Calling start current step for step: {0}", this.CurrentStepName);
			// Each step starts with no cycles marked as spawned, no collected power-ups and no
			// loose power-ups in the scene.
			this.cyclesSpawned = false;
			GameManager.Instance.PlayerSelfData.ClearPowerUps();
			RemovePowerUpsFromScene();
			
			// Waits until the step coroutine has ended, by finishing or because of a skip or an
			// exit.
			yield return this.StartCoroutine(this.StartCurrentStep());
			
			this.currentSubStep = 0;
			this.currentSubStepCount = 0;
			
			yield return new WaitForSeconds(this.waitTimeQuick);
			// It must be set again before the next step starts, or the next step's loop would end
			// at once; after an exit the next step only ends the tutorial.
			this.continueStep = !this.doExit;
		}
		
		// Re-enables the HUD once doContinue is false.
		GUIMainConfig.Instance.DisableHUD = false;
	}
	
	void RemovePowerUpsFromScene() {
		// Power-up areas stay in place; every other power-up in the scene is exploded.
		PowerUp[] powerUps = (PowerUp[]) FindObjectsOfType(typeof(PowerUp));
		foreach (PowerUp powerUp in powerUps) {
			if (!(powerUp.IsPowerUpArea)) {
				powerUp.ExplodePowerUp();
			}
		}
		// The tracking lists are emptied together, which keeps jumpingPowerups and its velocities
		// aligned, and spawning stops.
		this.fallingPowerups.Clear();
		this.jumpingPowerups.Clear();
		this.jumpingPowerupsVelocities.Clear();
		this.keepSpawning = false;
	}


	/*
	 * Runs the currently selected step.
	 */
	public IEnumerator StartCurrentStep() {
		TutorialStateManager.log.DebugFormat("Now started current step for step: {0}", this.CurrentStepName);

		// Both objects are found by name, and camera is used without a null check. The skybox
		// shows only on Pro step 8.
		GameObject floor = GameObject.Find("AFloor");
		GameObject camera = GameObject.Find("CameraPlayerFollow");
		Skybox skyBox = camera.GetComponent<Skybox>();
		
		if (skyBox != null) {
			skyBox.enabled = this.CurrentTutorialLevel == TutorialLevel.Pro && this.CurrentStep == 8;
		}
		
		if (this.water == null) {
			this.water = GameObject.Find("RenraVelNighttimeWater");
		}
		
		if (this.water != null) {
			// The water is shown only on Pro step 8 and hidden with its children otherwise.
			this.water.SetActiveRecursively(this.CurrentTutorialLevel == TutorialLevel.Pro && this.CurrentStep == 8);
		} else {
			Debug.LogError ("Could not find water");
		}
		
		
		
		// Pro steps 7 and 8 give the floor the end material; all others use the usual one.
		if (this.CurrentTutorialLevel == TutorialLevel.Pro && this.CurrentStep > 6) {// determine floor cheering up
			floor.renderer.material = this.materialForEnd;
		} else {
			floor.renderer.material = this.usualMaterial;
		}
		
		// Reports the step to WebAccess and starts the LevelTime clock.
		if (doContinue) { // log the step
			WebAccess.Instance.RegisterPlaySession(GUIMainConfig.Instance.selectedGameType, currentStep);
			this.stepStartTime = Time.realtimeSinceStartup;
			
		}
		IEnumerator currentStepExecutor = this.ExecuteCurrentStep();
		// MoveNext runs before continueStep is tested, so one more slice of the step executes
		// after the flag is cleared. Each yielded value, such as a WaitForSeconds, is passed on to
		// Unity.
		while (currentStepExecutor.MoveNext() && this.continueStep) { // until the step is not over or exits
			yield return currentStepExecutor.Current;
		}
		
		// Reached when the step ran to completion with continueStep still true, or after
		// ExitTutorial.
		if (this.continueStep || this.doExit) {
			currentStep++; // increment anyway
			// The increment only tests whether this was the last step. Decrementing keeps
			// currentStep a valid index for CurrentStepName and the sound track.
			if (currentStep == this.CurrentStepCount || this.doExit) { // Last step
				currentStep--;
				if (!this.finishedLastStep) {
					// Reports 0 for an exit that did not fail and -1 otherwise, unless
					// finishedLastStep is already set.
					WebAccess.Instance.RegisterPlaySessionStatus(this.doExit && !this.failedTutorial ? 0 : -1, this.LevelTime);
				}
				if (!(CameraManager.Instance.UseMobileCam)) {
					ExplosionCamera exploCam = CameraManager.Instance.CameraMainFollowSide.GetComponent<ExplosionCamera>();
					exploCam.FadeToWhite();
				}
				// A 1-second fade on exit and 5 seconds at the natural end. doContinue is cleared
				// only after the wait, which ends TutorialWorker's loop.
				MusicManager.Instance.FadeOut(
					this.doExit  ? 1f : 5f);
				
				
				yield return new WaitForSeconds(this.doExit ? 1f : 5f);
				this.doContinue = false;
				yield return new WaitForSeconds(0.5f);
			} else {
				// currentStep is already incremented here, so the queued track belongs to the next
				// step. It is then decremented so the old step stays displayed until 0.05 s before
				// the next music loop starts.
				WebAccess.Instance.RegisterPlaySessionStatus(1, this.LevelTime); // success! Log!
				this.StartCurrentSoundTrack();
				currentStep--;
				yield return new WaitForSeconds(MusicManager.Instance.TimeToNextLoopStart - 0.05f);
				
				if (AnimEffectBox.AEBInstance.AllAnimationsDone) {
					AnimEffectBox.AEBInstance.StartAnimation(AnimType.RotateFadeRight);
				}
				
				currentStep++;
				if (CurrentTutorialLevel == TutorialLevel.Pro) {
					// Passing a Pro step unlocks it for later skipping with NextStep.
					if (this.MaxAllowedProStep < currentStep) {
						this.MaxAllowedProStep = currentStep;
					}
					// Step 7 gets two explosions with a move; step 8 gets a single explosion.
					if (this.CurrentStep == 7 || this.CurrentStep == 8) {
						// explosion of the camera(s)
						this.StartCoroutine(this.CameraBeatExplosion(this.CurrentStep == 7));
					}
					
					
				}
				
				if (skyBox != null) {
					skyBox.enabled = this.CurrentTutorialLevel == TutorialLevel.Pro && this.CurrentStep == 8;
				}
			}
			// Ends this step. TutorialWorker sets continueStep again before the next one, unless
			// the tutorial is exiting.
			continueStep = false;
		}
	}

	/**
	 * This is trigerred when reaching step 7 or 8 in the pro tutorial.
	 **/
	private IEnumerator CameraBeatExplosion(bool twoExplosionsAndMove) {
		// Without the mobile camera, the side camera's explosion effects accompany the move. On
		// mobile, only a half-beat wait comes before it.
		if (!(CameraManager.Instance.UseMobileCam)) {
			ExplosionCamera explosionCamera = CameraManager.Instance.CameraMainFollowSide.GetComponent<ExplosionCamera>();
			if (twoExplosionsAndMove) {
				explosionCamera.ExplodeOpponent(0.8f);
				yield return new WaitForSeconds(MusicManager.Instance.DurationBeat * 0.5f);
			}
			MoveObjects();
			explosionCamera.ExplodeSelf(false);
		} else {
			yield return new WaitForSeconds(MusicManager.Instance.DurationBeat * 0.5f);
			MoveObjects();
		}
	}
	
	/**
	 * Moves objects in the scene to above the new level.
	 **/
	private void MoveObjects() {
		// Places each named demo object relative to the player's position and axes and gives it
		// the player's rotation; the camera demo, for instance, goes 110 units below. Every named
		// object must exist, and water must already have been found by StartCurrentStep.
		GameObject demoBox = GameObject.Find("Tutorial_CameraDemo");
		CycleParameters participant = GameManager.Instance.PlayerSelfData.CycleParameters;
		Vector3 newPos = participant.transform.position
				+ participant.transform.forward * this.structureDistance.z
				- participant.transform.up * 110
				+ participant.transform.right * this.structureDistance.x;
		demoBox.transform.position = newPos;
		demoBox.transform.rotation = participant.transform.rotation;
		
		demoBox = GameObject.Find("Tutorial_CrashWall");
		newPos = participant.transform.position
				+ participant.transform.forward * this.structureDistance.z
				- participant.transform.up * 30
				+ participant.transform.right * 150;
		demoBox.transform.position = newPos;
		demoBox.transform.rotation = participant.transform.rotation;
		
		demoBox = GameObject.Find("Tutorial_SlowDownMaze");
		newPos = participant.transform.position
				+ participant.transform.forward * this.structureDistance.z * 2f
				- participant.transform.up * 7
				- participant.transform.right * 20;
		demoBox.transform.position = newPos;
		demoBox.transform.rotation = participant.transform.rotation;
		
		demoBox = GameObject.Find("Tutorial_JumpFloor_01");
		newPos = participant.transform.position
				+ participant.transform.forward * this.structureDistance.z * 3f
				- participant.transform.up * 7
				- participant.transform.right * 200;
		demoBox.transform.position = newPos;
		demoBox.transform.rotation = participant.transform.rotation;
		
		demoBox = GameObject.Find("Tutorial_JumpFloor_02");
		newPos = participant.transform.position
				+ participant.transform.forward * this.structureDistance.z * 3f
				- participant.transform.up * 15
				+ participant.transform.right * 200;
		demoBox.transform.position = newPos;
		demoBox.transform.rotation = participant.transform.rotation;
				
		newPos = participant.transform.position - participant.transform.up * 80;
		this.water.transform.position = newPos;
	}


	/*
	 * Determines the sound track of the current step.
	 */
	private int GetCurrentSoundTrackID() {
		// Newbie steps map to tracks 0 to 2 and Amateur steps to 3 to 8. Pro step 0 maps to 3 + 6
		// + 3 = 12.
		int trackID = 0;
		switch (this.CurrentTutorialLevel) {
		case TutorialLevel.Newbie:
			trackID = currentStep;
			break;
		case TutorialLevel.Amateur:
			trackID = this.stepNames[0].Length + currentStep;
			break;
		case TutorialLevel.Pro:
			trackID = this.stepNames[0].Length + this.stepNames[1].Length + 3 + currentStep;
			break;
		}
		
		TutorialStateManager.log.DebugFormat("Determined next track {0} from {1}, {2}",
		                                     trackID, this.CurrentTutorialLevel, currentStep);
		return trackID;
	}
	
	/*
	 * Simple call to set the next track in the music manager
	 */
	private void StartCurrentSoundTrack() {
		// Only queues the track; MusicManager decides when it begins.
		MusicManager.Instance.NextTrack = GetCurrentSoundTrackID();
	}

	/*
	 * Executes the current step.
	 */
	public IEnumerator ExecuteCurrentStep() {
		// Returns the step enumerator without running it; StartCurrentStep steps it. An unknown
		// level just waits one frame.
		switch (this.CurrentTutorialLevel) {
		case TutorialLevel.Newbie:
			return ExecuteNewbieSteps();
		case TutorialLevel.Amateur:
			return ExecuteAmateurSteps();
		case TutorialLevel.Pro:
			return ExecuteProSteps();
		default:
			return Wait();
		}
	}

	/*
	 * Just waits one frame.
	 */
	public IEnumerator Wait() {
		yield return new WaitForEndOfFrame();
	}
	#endregion PRIVATE_METHODS

	#region NEWBIE_STEPS

	/*
	 * Executes the newbie steps.
	 */
	public IEnumerator ExecuteNewbieSteps() {
		// Steps past 2 fall back to the single-frame wait.
		switch (this.currentStep) {
		case 0:
			return ExecuteNewbieSteps1();
		case 1:
			return ExecuteNewbieSteps2();
		case 2:
			return ExecuteNewbieSteps3();
		default:
			return Wait();
		}
	}
	#endregion NEWBIE_STEPS
}
