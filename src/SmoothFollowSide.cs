/*
 * Drives a chase camera that trails a target at one of five preset scales, each a row in parallel
 * arrays of distance, height, side angle and rotation damping. LateUpdate reads keys and the
 * mouse, fades a sideways angle offset, then eases distance, yaw and height toward their wanted
 * values before placing the camera and aiming it at the target. CheckView, throttled by real time,
 * line-casts to the target and steps the scale down when the view is blocked, or back up toward
 * the player's chosen scale when it clears. A separate timed effect slides a heat-wave transform
 * along its local z axis.
 */
using UnityEngine;

[AddComponentMenu("Camera-Control/Smooth Follow Side")]
public class SmoothFollowSide : MonoBehaviour {		

	private static readonly LoggingFacade log = new LoggingFacade(typeof(SmoothFollowSide));
		
	public bool checkCameraSeesTarget = true;
	public float checkSeconds = 0.1f;
	
	/// <summary>
	/// Values double as indices into the four arrays built in Awake, so Undefined is slot 0 and the
	/// order must match the array literals.
	/// </summary>
	public enum CameraScale { Undefined = 0, CockpitScale = 1, NearScale = 2, FarScale = 3, VeryFarScale = 4, OverviewScale = 5 }
	/// <summary>
	/// Scale the camera is using now; CheckView may lower it below selectedScale, which records the
	/// player's choice and is the ceiling CheckView climbs back to.
	/// </summary>
	public CameraScale currentScale = CameraScale.FarScale;
	public CameraScale selectedScale = CameraScale.FarScale;
	public float checkForwardDistance = 2f;
	public float addHeightTarget = 1f;
	public float addHeightCamera = 1f;
	public float correctionHeightDamping = 30;
	public float correctionRotationDamping = 20;
	public float correctionDistanceDamping = 20;	
	public float leftRightRotationSpeedMouse = 1;
	public float upDownRotationSpeedMouse = 1;
	public float zoomSpeedMouse = 1;
	public float mouseDownRotationDamping = 20;
	public float mouseUpRotationDamping = 1;
	public float minMouseDistance = 0.1f;
	public float minMouseHeight = 0.5f;
	public float normalDistanceDamping = 2f;
	/// <summary>
	/// Switched between the normal and correction values by CheckView and the scale methods.
	/// </summary>
	private float distanceDamping = 2f;
	public float normalHeightDamping = 2f;
	private float heightDamping = 2f;
	public float rotationFadeDamping = 3f;
	
	public int headRotation = 70;
	public float explosionDistance = 30;
	public float explosionHeight = 50;
	public int explosionLeftRightRotation = 180;
	public float explosionRotationDamping = 1;	
	public float overviewDistance = 100;
	public float overviewHeight = 50;
	public int overviewLeftRightRotation = 50;
	public float overviewRotationDamping = 0.2f;
	public float veryFarDistance = 70;
	public float veryFarHeight = 25;
	public int veryFarLeftRightRotation = 40;
	public float veryFarRotationDamping = 0.4f;
	public float farDistance = 30;
	public float farHeight = 10;
	public int farLeftRightRotation = 25;
	public float farRotationDamping = 2;
	public float nearDistance = 7;
	public float nearHeight = 1.5f;
	public float nearLeftRightRotation = 10;
	public float nearRotationDamping = 5;
	
	public float cockpitDistance = 0.1f;
	public float cockpitHeight = 0.9f;
	public float cockpitLeftRightRotation = 0;
	public float cockpitRotationDamping = 15;	

	public Transform target;
	
	/// <summary>
	/// Wanted distance, height, side angle and rotation damping for the active scale; the mouse and
	/// explosion view also overwrite them, and LateUpdate eases toward them.
	/// </summary>
	private float distance = 30;
	private float height = 5;
	
	private float leftRightRotation = 15;
	private float rotationDamping = 3;
	
	private bool noLeftRightRotation = false;
	private float currentLeftRightRotation = 0;
	
	/// <summary>
	/// Smoothed distance actually used for placement, eased each frame toward distance.
	/// </summary>
	private float currentDistance = 0; // When arriving far away
	
	private float[] distances;
	private float[] heights;
	private float[] leftRightRotations;
	private float[] rotationDampings;
	
	private MoveCycleDigitally.Direction rotationDirection = MoveCycleDigitally.Direction.None;
	private MoveCycleDigitally.Direction previousRotationDirection = MoveCycleDigitally.Direction.None;

	public MoveCycleDigitally moveCycleDigitally;
	
	private Transform myTransform;
	
	/// <summary>
	/// Counts CheckView runs only, for log output.
	/// </summary>
	private int frame = 0;
	private float lastCheck;

	public float CurrentLeftRightRotation {
        get {
            return currentLeftRightRotation;
        }
    }
	
	void Awake () {		
		myTransform = transform;
		// Starts disabled; LateUpdate only runs after something enables the component.
		enabled = false;
		// Arrays copy the inspector values once here, so later edits to the per-scale fields reach
		// TestView and CheckView's damping reset but not the scale methods' reads, which use the
		// fields directly.
		distances = new float[] {0, cockpitDistance, nearDistance, farDistance, veryFarDistance, overviewDistance};
		heights = new float[] {0, cockpitHeight, nearHeight, farHeight, veryFarHeight, overviewHeight};
		leftRightRotations = new float[] {0, cockpitLeftRightRotation, nearLeftRightRotation, 
		    farLeftRightRotation, veryFarLeftRightRotation, overviewLeftRightRotation};
		rotationDampings = new float[] {0, cockpitRotationDamping, nearRotationDamping, farRotationDamping, veryFarRotationDamping, overviewRotationDamping};
	}
	
	void LateUpdate () {		
		// With nothing to follow, hands control to the overview camera and skips all movement.
		if (target == null) {			
			CameraManager.Instance.CameraJumpActivation(false);
			CameraManager.Instance.CameraMainActivation(false);
			CameraManager.Instance.CameraOverviewActivation(true);
			return;
		}
		
		if (switchingBulletTime) {
			UpdateBulletSwitch();			
		}
		
		RenraVelProfilerMethod renravelProfilerMethod = RenraVelProfiler.Instance.StartCallStopWatch("SmoothFollowSide", gameObject.name, "LateUpdate");
		
		// A zero wanted distance falls back to far scale, and currentDistance is snapped so the
		// camera does not ease in from zero.
		if (distance == 0) {
			selectedScale = CameraScale.FarScale;
			FarCameraScale();
			currentDistance = distance;
		}
		
		CheckCameraKeys();
		CheckForTurn();			
				
		if (moveCycleDigitally != null && InputManager.Instance.WasdMouse) {
			HandleMouse();
		}		
			
		float deltaTime = 0;
		if (GameManager.Instance != null) {
			deltaTime = GameManager.Instance.CurrentGameGroup.TimeManager.DeltaTime;
		} else {
			deltaTime = Time.deltaTime;	
		}
				
		// Lerp clamps its factor to 0..1, so each frame closes a fixed share of the gap:
		// rotationFadeDamping 3 with deltaTime 0.02 moves 6% of the remaining angle. The side
		// offset is the direction's integer value times leftRightRotation, or zero when locked
		// behind.
		currentLeftRightRotation = Mathf.Lerp(currentLeftRightRotation,
			(int)rotationDirection * (noLeftRightRotation ? 0 : leftRightRotation), 
			rotationFadeDamping * deltaTime);		
		float wantedRotation = target.eulerAngles.y + currentLeftRightRotation;
	
		// Held q or e replaces the faded angle outright.
		wantedRotation = CheckSideLookKeys(wantedRotation);
	
		float wantedHeight = target.position.y + height;
		
		float currentRotation = myTransform.eulerAngles.y;
		float currentHeight = myTransform.position.y;		
		
		currentDistance = Mathf.Lerp(currentDistance, distance, distanceDamping * deltaTime);
		
		currentRotation = Mathf.LerpAngle(currentRotation, wantedRotation, rotationDamping * deltaTime);
		
		currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * deltaTime);

		Quaternion currentRotationQuaternion = Quaternion.Euler(0, currentRotation, 0);
		
		// The camera sits currentDistance back along the eased yaw; with yaw 0 and distance 30 it
		// lands at the target minus 30 on z. Height is then overwritten with the absolute eased
		// height.
		myTransform.position = target.position;			
		myTransform.position -= currentRotationQuaternion * Vector3.forward * currentDistance;				
		Vector3 pos = myTransform.position;
		pos.y = currentHeight;
		myTransform.position = pos;
						
		myTransform.LookAt(target);
		
		if (checkCameraSeesTarget) {
			CheckView();
		}
		renravelProfilerMethod.CallIsFinished();
	}
	
	public void CheckView() {
		if (target == null || !moveCycleDigitally) {
			return;
		}
		// Throttled by real time, not game time, so with checkSeconds 0.1 it runs at most ten
		// times a second whatever the game's time scale.
		if ((Time.realtimeSinceStartup - lastCheck) < checkSeconds) {
			return;
		}
		lastCheck = Time.realtimeSinceStartup;
		frame++;
		RenraVelProfilerMethod renravelProfilerMethod = RenraVelProfiler.Instance.StartCallStopWatch("SmoothFollowSide", gameObject.name, "CheckView");		
		Vector3 cameraPos = myTransform.position;
		cameraPos.y += addHeightCamera;
		Vector3 targetPos = target.position;
		targetPos.y += addHeightTarget;	
		Quaternion cycleRot = target.rotation;
		
		// First check if newly selected scale works
		if (selectedScale > currentScale) {			
			log.DebugFormat("{3}: selectedScale = {0} > {1} = currentScale => {2}", selectedScale, currentScale, selectedScale > currentScale, frame);
			for (CameraScale scale = currentScale + 1; scale <= selectedScale; scale++) {
				if (ConditionalSwitchScale(targetPos, cycleRot, scale)) {
					log.DebugFormat("Switched back from {0} to {1}", currentScale, scale);
					distanceDamping = normalDistanceDamping;
					heightDamping = normalHeightDamping;
					renravelProfilerMethod.CallIsFinished();
					return;
				}
			}			
		}

		// Then, see if chosen view fits
		if (Physics.Linecast(cameraPos, targetPos) ||
			Physics.Linecast(cameraPos + cycleRot * Vector3.forward * checkForwardDistance, targetPos)) {			
			// Walks down from the current scale; the first clear scale wins and the correction
			// dampings make the move fast. If none is clear, nothing changes.
			for (CameraScale scale = currentScale; scale >= CameraScale.CockpitScale; scale--) {
				if (ConditionalSwitchScale(targetPos, cycleRot, scale)) {
					rotationDamping = correctionRotationDamping;
					heightDamping = correctionHeightDamping;
					distanceDamping = correctionDistanceDamping;
					log.DebugFormat("{2}: Switched down from {0} to {1}", selectedScale, scale, frame);
					renravelProfilerMethod.CallIsFinished();
					return;
				}
			}						
		} else {
			// An unobstructed view restores normal easing and the active scale's own rotation
			// damping.
			distanceDamping = normalDistanceDamping;
			heightDamping = normalHeightDamping;
			rotationDamping = rotationDampings[(int)currentScale];
		}
		renravelProfilerMethod.CallIsFinished();
	}
	
	/// <summary>
	/// Locked mode tests only straight behind; otherwise the current side first, then the mirrored
	/// side, adopting the mirrored direction when only it is clear. SetScale leaves selectedScale
	/// untouched.
	/// </summary>
	private bool ConditionalSwitchScale(Vector3 targetPos, Quaternion cycleRot, CameraScale testScale) {
		if (noLeftRightRotation) {
			if (TestView(targetPos, cycleRot, testScale, MoveCycleDigitally.Direction.None)) {
				SetScale(testScale);
				return true;
			}
		} else {
			log.DebugFormat("{1}: Testing {0}", testScale, frame);
			if (TestView(targetPos, cycleRot, testScale, rotationDirection)) {
				log.DebugFormat("{1}: {0} does it - setting scale", testScale, frame);
				SetScale(testScale);
				return true;
			}
			
			// Neither direction of looking, switch left/right view
			MoveCycleDigitally.Direction invertedRotationDirection = 
				(MoveCycleDigitally.Direction)(-(int)rotationDirection);
			if (TestView(targetPos, cycleRot, testScale, invertedRotationDirection)) {
				log.DebugFormat("{1}: {0} does it with switched rotation - setting scale and switching rotation", 
					testScale, frame);
				rotationDirection = invertedRotationDirection;
				SetScale(testScale);
				return true;
			}
		}
		return false;
	}
	
	public bool TestView(Vector3 targetPos, Quaternion cycleRot, CameraScale camScale, MoveCycleDigitally.Direction direction) {
		// Builds the camera position the given scale and side would have, without moving the
		// camera, and passes only if both line casts used by CheckView hit nothing.
		float testRotation = (int)direction * (noLeftRightRotation ? 0 : leftRightRotations[(int)camScale]);
		float wantedRotation = target.eulerAngles.y + testRotation;
		float wantedHeight = target.position.y + heights[(int)camScale];
		Quaternion currentRotationQuaternion = Quaternion.Euler(0, wantedRotation, 0);
		Vector3 testCamPos = targetPos;
		testCamPos -= currentRotationQuaternion * Vector3.forward * distances[(int)camScale];
		// Starts from the raised target point but sets height from the raw target y plus the scale
		// height, as LateUpdate does.
		testCamPos.y = wantedHeight;
	
		return !Physics.Linecast(testCamPos, targetPos)
			&& !Physics.Linecast(testCamPos + target.rotation * Vector3.forward * checkForwardDistance, targetPos);
	}

	public void HandleMouse() {
		// Holding the left button locks the cursor and uses fast damping while mouse motion edits
		// the side angle and height; these edits last until a scale method overwrites them.
		if (Input.GetMouseButton(0)) {
			Screen.lockCursor = true;
			rotationDamping = mouseDownRotationDamping;
			leftRightRotation += Input.GetAxis("Mouse X") * leftRightRotationSpeedMouse;
			height += Input.GetAxis("Mouse Y") * upDownRotationSpeedMouse;
			if (height < minMouseHeight) {
				height = minMouseHeight;
			}
		} else {
			Screen.lockCursor = false;
			rotationDamping = mouseUpRotationDamping;
		}
		// Right click drops to cockpit view without changing selectedScale, so CheckView can later
		// climb back up.
		if (Input.GetMouseButtonDown(1)) {
			CockpitCameraScale();
		}
		// Scroll zoom applies whether or not a button is held, clamped at minMouseDistance.
		distance += Input.GetAxis("Mouse ScrollWheel") * zoomSpeedMouse;
		if (distance < minMouseDistance) {
			distance = minMouseDistance;
		}
	}
	
	private float CheckSideLookKeys(float defaultRotationAngle) {
		// q is tested first, so it wins when both keys are held.
		if (Input.GetKey("q")) {			
			return target.eulerAngles.y - headRotation;			
		} 
		if (Input.GetKey("e")) {
			return target.eulerAngles.y + headRotation;			
		}
		return defaultRotationAngle;
	}
	
	private void CheckCameraKeys() {
		// Each key sets both the chosen and the current scale; if several go down in one frame,
		// the last one checked wins.
		if (Input.GetKeyDown("1")) {
			selectedScale = CameraScale.CockpitScale;
			CockpitCameraScale();
		}
		if (Input.GetKeyDown("2")) {
			selectedScale = CameraScale.NearScale;
			NearCameraScale();
		}
		if (Input.GetKeyDown("3")) {
			selectedScale = CameraScale.FarScale;
			FarCameraScale();
		}
		if (Input.GetKeyDown("4")) {
			selectedScale = CameraScale.VeryFarScale;
			VeryFarCameraScale();
		}
		if (Input.GetKeyDown("5")) {
			selectedScale = CameraScale.OverviewScale;
			OverviewCameraScale();
		}
	}
	
	// Check rotation with cycle key press
	private void CheckForTurn() {		
		// Mirrors the mover's turn direction only when it changes, snapping the side offset
		// instead of fading it.
		if (moveCycleDigitally == null) {
			if (previousRotationDirection != MoveCycleDigitally.Direction.None) {
				previousRotationDirection = MoveCycleDigitally.Direction.None;
				rotationDirection =  MoveCycleDigitally.Direction.None;
				currentLeftRightRotation = (int)rotationDirection * leftRightRotation;
			}
		} else if (moveCycleDigitally.RotationDirection != previousRotationDirection) {
			previousRotationDirection = moveCycleDigitally.RotationDirection;
			rotationDirection = moveCycleDigitally.RotationDirection;
			currentLeftRightRotation = (int)rotationDirection * leftRightRotation;
		}
		// Key overrides leave previousRotationDirection alone, so they hold until the mover's
		// direction next changes.
		if (GameManager.Instance == null || GameManager.Instance.PlayerSelfData.IsAlive) {			
			bool reset = false;
			if (Input.GetKeyDown("a")) {
  				rotationDirection = MoveCycleDigitally.Direction.Right;
				reset = true;
			}
			if (Input.GetKeyDown("d")) {
  				rotationDirection = MoveCycleDigitally.Direction.Left;
				reset = true;
			}
			if (Input.GetKeyDown("y") || Input.GetKeyDown("z")) {
 				rotationDirection = MoveCycleDigitally.Direction.None;
				reset = true;
 			}
			if (reset) {
				currentLeftRightRotation = (int)rotationDirection * leftRightRotation;
			}
		}
	}
	
	/// <summary>
	/// Undefined matches no case and leaves the camera unchanged.
	/// </summary>
	public void SetScale(CameraScale scale) {
		switch (scale) {
		case CameraScale.CockpitScale:
			CockpitCameraScale();			
			return;
		case CameraScale.NearScale:
			NearCameraScale();
			return;
		case CameraScale.FarScale:
			FarCameraScale();
			return;
		case CameraScale.VeryFarScale:
			VeryFarCameraScale();
			return;
		case CameraScale.OverviewScale:
			OverviewCameraScale();
			return;
		}
	}
	
	/// <summary>
	/// Unlike the other presets this leaves currentScale unchanged, so CheckView still compares
	/// against the previous scale.
	/// </summary>
	public void ExplosionCameraScale() {
		distance = explosionDistance;
		height = explosionHeight;
		leftRightRotation = explosionLeftRightRotation;
		rotationDamping = explosionRotationDamping;
		distanceDamping = normalDistanceDamping;
		heightDamping = normalHeightDamping;
	}
	
	public void OverviewCameraScale() {
		currentScale = CameraScale.OverviewScale;
		distance = overviewDistance;
		height = overviewHeight;
		leftRightRotation = overviewLeftRightRotation;
		rotationDamping = overviewRotationDamping;
		distanceDamping = normalDistanceDamping;
		heightDamping = normalHeightDamping;
	}
	
	public void VeryFarCameraScale() {
		currentScale = CameraScale.VeryFarScale;
		distance = veryFarDistance;
		height = veryFarHeight;
		leftRightRotation = veryFarLeftRightRotation;
		rotationDamping = veryFarRotationDamping;
		distanceDamping = normalDistanceDamping;
		heightDamping = normalHeightDamping;
	}
	
	public void FarCameraScale() {
		currentScale = CameraScale.FarScale;
		distance = farDistance;
		height = farHeight;
		leftRightRotation = farLeftRightRotation;
		rotationDamping = farRotationDamping;
		distanceDamping = normalDistanceDamping;
		heightDamping = normalHeightDamping;
	}
	
	public void NearCameraScale() {
		currentScale = CameraScale.NearScale;
		distance = nearDistance;
		height = nearHeight;
		leftRightRotation = nearLeftRightRotation;
		rotationDamping = nearRotationDamping;
		distanceDamping = normalDistanceDamping;
		heightDamping = normalHeightDamping;
	}
	
	private void CockpitCameraScale() {
		currentScale = CameraScale.CockpitScale;
		distance = cockpitDistance;
		height = cockpitHeight;
		leftRightRotation = cockpitLeftRightRotation;
		rotationDamping = cockpitRotationDamping;
		distanceDamping = normalDistanceDamping;
		heightDamping = normalHeightDamping;
	}
	
	private bool switchingBulletTime = false;
	private bool isSwitchingOn = false;
	private float switchStartTime = 0;
	private float switchDuration = 0;
	
	public ParticleEmitter bulletTimeParticles;
	public Transform heatWave;	

	public float bulletSwitchFarPosFactor = 1.5f;
	private float bulletSwitchFarPos = 40;
	public float bulletSwitchClosePos = 2;
	
	public void UpdateBulletSwitch() {
		Vector3 pos = heatWave.transform.localPosition;
		// Runs on real time: with switchDuration 2 and one second elapsed, proportion is 0.5 and
		// the Hermite ease is halfway between its ends.
		float duration = Time.realtimeSinceStartup - switchStartTime;
		float proportion = duration / switchDuration;
		if (isSwitchingOn) {
			if (proportion > 1) {
				switchingBulletTime = false;
				pos.z = bulletSwitchClosePos;
			} else {
				pos.z = Mathfx.Hermite(bulletSwitchFarPos, bulletSwitchClosePos, proportion);
			}
		} else {
			// Switching off ends at the far position and deactivates the heat wave; switching on
			// ends at the close position.
			if (proportion > 1) {
				switchingBulletTime = false;
				pos.z = bulletSwitchFarPos;
				heatWave.gameObject.SetActiveRecursively(false);
			} else {
				pos.z = Mathfx.Hermite(bulletSwitchClosePos, bulletSwitchFarPos, proportion);
			}
		}
		heatWave.transform.localPosition = pos;
	}
	
	public void SwitchHeatWave(bool isHeatWaveOn, float fadeTime) {
		if (bulletTimeParticles == null || target == null) {
			log.WarnFormat("bulletTimeParticles or target not set for {0}", name);
			return;
		}
		bulletTimeParticles.emit = isHeatWaveOn;
		switchingBulletTime = true;
		isSwitchingOn = isHeatWaveOn;
		switchStartTime = Time.realtimeSinceStartup;
		switchDuration = fadeTime;
		// Far position scales with the current camera-to-target gap: 30 units times the 1.5 factor
		// gives 45, floored at 3.
		bulletSwitchFarPos = Vector3.Distance(target.position, myTransform.position) * bulletSwitchFarPosFactor;
		if (bulletSwitchFarPos < 3) {
			bulletSwitchFarPos = 3f;
		}
		// When switching on, the heat wave is placed at the far end and activated before
		// UpdateBulletSwitch eases it inward.
		if (isSwitchingOn) {
			Vector3 pos = heatWave.transform.localPosition;
			pos.z = bulletSwitchFarPos;
			heatWave.transform.localPosition = pos;
			heatWave.gameObject.SetActiveRecursively(isHeatWaveOn);
		}
	}
	
	public void ToggleSide() {
		// The lock only toggles while the system message display exists.
		if (GUISystemMessages.Instance != null) {
			if (noLeftRightRotation) {
				noLeftRightRotation = false;
				GUISystemMessages.Instance.ShowGameMessage("Camera floating by Cycle's side");
			} else {
				noLeftRightRotation = true;
				GUISystemMessages.Instance.ShowGameMessage("Locked Camera behind Cycle");
			}
		}
	}
}
