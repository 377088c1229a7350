/*
 * Drives a chase camera that orbits a target at a chosen zoom level (cockpit, near, far, very far,
 * overview, plus an explosion mode). Each LateUpdate eases the current distance, height and side
 * angle toward the active scale's values and poses a rotator transform. The camera's local z is
 * then set from those values, and a LerpSyncTransforms helper that this script updates by hand
 * follows the target. A throttled CheckView linecasts from the camera toward the target and walks
 * the scales up or down until a view without obstacles is found. A separate timed look-back turn
 * takes over the whole update while it runs. The player's chosen scale and the side-rotation lock
 * are kept in GamePreferences.
 */
using UnityEngine;

/// <summary>
/// This camera always looks at the target from a constant distance and height.
/// </summary>
[AddComponentMenu("Camera-Control/Camera Controller")]
public class CameraController : MonoBehaviour
{
    /// <summary>
    /// The values 1 to 5 are used as indexes into the per-scale arrays built in Awake, and the code
    /// compares them with &lt; and &gt;, so their order matters. Undefined, Explosion and the
    /// FrontLook values fall outside those arrays; SetScale treats FrontLook as commands and does
    /// nothing for the rest.
    /// </summary>
    public enum CameraScale
    {
        Undefined = -1,
        CockpitScale = 1,
        NearScale = 2,
        FarScale = 3,
        VeryFarScale = 4,
        OverviewScale = 5,
        Explosion = 20,
        FrontLookOn = 21,
        FrontLookOff = 22
    }
	   
		/// <summary>
		/// Apart from logging, IsDebugEnabled on this logger also decides whether CheckView and
		/// TestView draw their debug lines.
		/// </summary>
		private static readonly LoggingFacade log = new LoggingFacade(typeof(CameraController));
	
    [SerializeField]public bool checkCameraSeesTarget = true;
    /// <summary>
    /// Minimum real time in seconds between two obstacle checks in CheckView.
    /// </summary>
    [SerializeField]public float checkSeconds = 0.1f;
    /// <summary>
    /// The scale the player picked, stored under "currentScale" and defaulting to FarScale. It can
    /// differ from currentScale, which CheckView lowers when the view is blocked and raises again,
    /// but never past this value.
    /// </summary>
    public CameraScale SelectedScale {
        get {
            return (CameraScale) GamePreferences.Instance.GetInt("currentScale", (int) CameraScale.FarScale);
        }
        set {
            GamePreferences.Instance.SetInt("currentScale", (int) value);
        }
    }

    /// <summary>
    /// The scale whose values are in use right now. It is written by the *CameraScale methods and
    /// read by the jump, explosion and obstacle logic.
    /// </summary>
    public CameraScale currentScale = CameraScale.FarScale;

    /// <summary>
    /// Forward and up parts of the translator vector in CheckView, which shifts both ends of a
    /// second test line to catch obstacles above and ahead of the direct line.
    /// </summary>
    public float checkForwardDistance = 2.0f;
    public float checkUpDistance = 3.0f;
    /// <summary>
    /// Extra height added to the target and camera sample points in CheckView, for Near and wider
    /// scales only.
    /// </summary>
    public float addHeightTarget = 1.0f;
    public float addHeightCamera = 1.0f;
    /// <summary>
    /// Length of the forward probe in CheckView. The first probe ends at 0.5 of it and the second
    /// at its full length; both start at 0.2 of it.
    /// </summary>
    public float forwardNoChangeDistance = 5.0f;
	
    /// <summary>
    /// Damping values applied when CheckView has to pull the camera in, so that it reaches the new
    /// spot faster than the normal dampings would allow.
    /// </summary>
    public float correctionHeightDamping = 30.0f;
    public float correctionRotationDamping = 20.0f;
    public float correctionDistanceDamping = 20.0f;
    public float correctionPositionSmoothTime = 0.2f;

    public float leftRightRotationSpeedMouse = 1.0f;
    public float upDownRotationSpeedMouse = 1.0f;
    public float zoomSpeedMouse = 1.0f;
    /// <summary>
    /// While the left mouse button is held this replaces rotationDamping, so the camera follows
    /// mouse drags closely. mouseUpRotationDamping applies after release.
    /// </summary>
    public float mouseDownRotationDamping = 20.0f; // higher value means less damping
    public float mouseUpRotationDamping = 1.0f; // higher value means less damping
    /// <summary>
    /// Lower limits that HandleMouse applies to distance and height after scroll and drag input.
    /// </summary>
    public float minMouseDistance = 0.1f;
    public float minMouseHeight = 0.5f;
	
    public float normalDistanceDamping = 2.0f; // higher value means less damping
    /// <summary>
    /// The values the smoothing steps actually use. They switch between the normal values and the
    /// correction values depending on whether CheckView had to move the camera.
    /// </summary>
    private float distanceDamping = 2.0f; // higher value means less damping
    public float normalHeightDamping = 2.0f; // higher value means less damping
    private float heightDamping = 2.0f; // higher value means less damping
    /// <summary>
    /// Rate at which currentLeftRightRotation fades toward its goal, multiplied by the frame delta.
    /// At 3 and a 0.016 s frame, the gap closes by about 4.8% per frame.
    /// </summary>
    public float rotationFadeDamping = 3.0f;

    /// <summary>
    /// Degrees added to or subtracted from the target's yaw while Q or E is held.
    /// </summary>
    public int headRotation = 70;
    public float CurrentLeftRightRotation {
        get {
            return currentLeftRightRotation;
        }
    }
    
    /// <summary>
    /// Explosion mode values. The side value also seeds explosionCurrentRotationSpeed, in degrees
    /// per second of spin.
    /// </summary>
    public float explosionDistance = 80.0f;
    public float explosionHeight = 30.0f;
    public float explosionLeftRightRotation = 500.0f;
    public float explosionRotationDamping = 2.0f; // Higher value means less the camera damps to the rotation. 20 is perfect!
    public float explosionPositionSmoothTime = 0.1f; // higher value means faster
    public float explosionPositionOffset;
    
    public float overviewDistance = 100.0f;
    public float overviewHeight = 50.0f;
    public float overviewLeftRightRotation = 50.0f;
    public float overviewRotationDamping = 0.2f; // Higher value means less the camera damps to the rotation. 20 is perfect!
    public float overviewPositionSmoothTime = 0.5f; // higher value means faster
    public float overviewPositionOffset = 50.0f;

    public float veryFarDistance = 70.0f;
    public float veryFarHeight = 25.0f;
    public float veryFarLeftRightRotation = 40.0f;
    public float veryFarRotationDamping = 0.4f; // Higher value means less the camera damps to the rotation. 20 is perfect!
    public float veryFarPositionSmoothTime = 0.5f; // higher value means faster
    public float veryFarPositionOffset = 40.0f;

    public float farDistance = 30.0f;
    public float farHeight = 10.0f;
    public float farLeftRightRotation = 25.0f;
    public float farRotationDamping = 2.0f; // Higher value means less the camera damps to the rotation. 20 is perfect!
    public float farPositionSmoothTime = 0.2f; // higher value means faster
    public float farPositionOffset = 17.0f;

    public float nearDistance = 7.0f;
    public float nearHeight = 1.5f;
    public float nearLeftRightRotation = 10.0f;
    public float nearRotationDamping = 5.0f; // Higher value means less the camera damps to the rotation. 20 is perfect!
    public float nearPositionSmoothTime = 0.18f; // higher value means faster
    public float nearPositionOffset = 10.0f;
    
    public float cockpitDistance = 0.1f;
    public float cockpitHeight;
    public float cockpitLeftRightRotation;
    public float cockpitRotationDamping = 15.0f; // Higher value means less the camera damps to the rotation. 20 is perfect!
    public float cockpitPositionSmoothTime = 0.11f; // higher value means faster
    public float cockpitPositionOffset = 5.0f;

    // standard camera values
    private float explosionCurrentRotationSpeed;
    /// <summary>
    /// Working values of the active scale, overwritten by each *CameraScale method and partly by
    /// CheckView and HandleMouse.
    /// </summary>
    private float leftRightRotation = 15.0f;
    private float rotationDamping = 3.0f; // Higher value means less the camera damps to the rotation. 20 is perfect!
    private float positionSmoothTime = 3.0f; // higher value means faster

    /// <summary>
    /// Written into the target's local z every frame, and also used to step back along the target's
    /// forward when CheckView builds its probe lines.
    /// </summary>
    private float positionOffset = 3.0f;
    /// <summary>
    /// Smoothed vehicle speed. It starts at 40, so the smooth-time factor 40 / speed begins at
    /// exactly 1.
    /// </summary>
    private float dampedVehicleVelocity = 40.0f;

    // scale-based values
    private float[] distances;
    private float[] heights;
    private float[] leftRightRotations;
    private float[] rotationDampings;
    private float[] positionSmoothTimes;
    private float[] positionOffsets;
    /// <summary>
    /// Layer mask passed to every linecast. It is built in Awake so that all layers except three
    /// named ones are hit.
    /// </summary>
    private int ignoreRaycastMask;
    
    // default values
    public float currentDistance = 2.0f;
    public float currentHeight = 2.5f;
    /// <summary>
    /// distance stays 0 until some scale method runs, and LateUpdate uses that 0 to detect a camera
    /// with no scale and fall back to Far.
    /// </summary>
    private float distance;
    private float height;
    private float currentLeftRightRotation;
    
    /// <summary>
    /// currentRotationDirection is the side the camera is leaning to now. rotationDirection is the
    /// last side taken from the vehicle or the A and D keys. previousRotationDirection is the last
    /// vehicle direction seen, used to notice changes.
    /// </summary>
    MoveCycleDigitally.Direction currentRotationDirection;
    MoveCycleDigitally.Direction rotationDirection;
    MoveCycleDigitally.Direction previousRotationDirection;

    public Transform target;
    public Transform rotator;
    public LerpSyncTransforms lerpSyncTransforms;
    public MoveCycleDigitally moveCycleDigitally;

    /// <summary>
    /// Only toggled through ActivateSaviorLight.
    /// </summary>
    public Light saviorLight; // light emitted to save crashed players from despawning

    private Transform myTransform;
	
		// sum up for look back system
		private float actualCurrentHeight;
		private float actualCurrentDistance;
		private float actualCurrentRotationAngle;
		/// <summary>
		/// Durations of the look-back turn in seconds. A user-started turn takes lookBackTurnTime
		/// both ways, while a scripted one uses the two longer tutorial times.
		/// </summary>
		private float lookBackTurnTime = 0.5f;
		private float crazyProTutorialTurnTime = 1.2f;
		private float crazyProTutorialReTurnTime = 4.0f;
		public float crazyProTutorialTurnDistance = 3.3f;
		public float crazyProTutorialTurnHeight = 0.1f;
		public float crazyProTutorialRotationAngle = 20.0f;
		private float actualSmoothTime;
		private float actualRotationDamping;
		private float myCurrentRotationAngle;
		/// <summary>
		/// crazyProTutorialTurn is true during the outward phase and crazyProTutorialReTurn during
		/// the return phase. isInCrazyTutorialTurn stays true from the start until the return ends,
		/// so the turned view is held between the two phases.
		/// </summary>
		private bool crazyProTutorialTurn;
		private bool crazyProTutorialReTurn;
		private bool isInCrazyTutorialTurn;
		/// <summary>
		/// Real time at which the current turn phase began.
		/// </summary>
		private float startTime;
		/// <summary>
		/// Set only by the 0 key. It picks the short timings, the angle that follows the vehicle's
		/// side, and key handling during the turn. It is cleared when the return phase ends.
		/// </summary>
		private bool userControlled;
	
		/// <summary>
		/// Runs before Start, so the arrays and mask are ready before the first SetScale.
		/// </summary>
		private void Awake()
		{
			// this script/feature is disabled in standalone server mode
			if ((NetworkManager.Instance != null && NetworkManager.Instance.IsStandaloneServer) || (CameraManager.Instance != null && CameraManager.Instance.UseMobileCam))
			{
				// The whole object is switched off and the method stops, so nothing below is ever
				// set up on a server or with the mobile camera.
				enabled = false; 
                gameObject.active = false;
				return;
			}

			myTransform = transform;
			// These arrays copy the inspector values once, when Awake runs. Fields changed later
			// still affect the *CameraScale methods, but not TestView or the restore branch of
			// CheckView, which read the arrays.
			distances = new float [] {0, cockpitDistance, nearDistance, farDistance, veryFarDistance, overviewDistance};
			heights = new float [] {0, cockpitHeight, nearHeight, farHeight, veryFarHeight, overviewHeight};
			leftRightRotations = new float [] {0, cockpitLeftRightRotation, nearLeftRightRotation, farLeftRightRotation, veryFarLeftRightRotation, overviewLeftRightRotation};
			rotationDampings = new float [] {0, cockpitRotationDamping, nearRotationDamping, farRotationDamping, veryFarRotationDamping, overviewRotationDamping};
			positionSmoothTimes = new float [] {0, cockpitPositionSmoothTime, nearPositionSmoothTime, farPositionSmoothTime, veryFarPositionSmoothTime, overviewPositionSmoothTime};
			positionOffsets = new float [] {0, cockpitPositionOffset, nearPositionOffset, farPositionOffset, veryFarPositionOffset, overviewPositionOffset};
			// Each term sets the bit of one named layer. The next line inverts the mask, so
			// linecasts ignore exactly those layers.
			ignoreRaycastMask = 1 << LayerMask.NameToLayer("PlaneTransitions") | 1 << LayerMask.NameToLayer("PowerUps") | 1 << LayerMask.NameToLayer("IgnoreInGameLogic");
			ignoreRaycastMask = ~ignoreRaycastMask;
			// LateUpdate calls lerpSyncTransforms.MyUpdate itself, so the helper runs after this
			// script's source and damping settings are in place.
			lerpSyncTransforms.enabled = false;
		}
	
    private void Start()
    {
        // Applies the stored choice. If the stored value is Undefined or Explosion, SetScale does
        // nothing and distance stays 0, so the first LateUpdate falls back to FarScale.
        SetScale(SelectedScale);
    }



		/// <summary>
		/// Runs after the target has moved. The look-back turn, when active, replaces the whole
		/// normal path.
		/// </summary>
		private void LateUpdate()
		{
			// With nothing to follow, the main and jump cameras are turned off and the overview
			// camera is turned on instead.
			if (target == null || rotator == null)
			{
        if (CameraManager.Instance != null)
        {
          CameraManager.Instance.CameraJumpActivation(false);
          CameraManager.Instance.CameraMainActivation(false);
          CameraManager.Instance.CameraOverviewActivation(true);
        }
				return;
			}
			
			// While a turn runs, only the turn animation runs here. Keys are read only for a turn
			// the player started, so that 0 or a scale key can end it.
			if (isInCrazyTutorialTurn)
			{
				DoCrazyProTutorialTurn();
				if (userControlled)
				{
					CheckCameraKeys();
				}
				return;
			}

            // start profiling
            RenraVelProfilerMethod profMethod = RenraVelProfiler.Instance.StartCallStopWatch("CameraController",gameObject.name,"LateUpdate");
			
			if (moveCycleDigitally != null)
			{
				// Eases toward the vehicle speed at rate 2 times the frame delta, which keeps
				// speed spikes from jerking the follow smoothing.
				dampedVehicleVelocity = Mathf.Lerp(dampedVehicleVelocity, moveCycleDigitally.CurrentVelocity,Time.deltaTime*2f);
			}

			lerpSyncTransforms.source = target;
			lerpSyncTransforms.rotationDamping = rotationDamping;
			// The smooth time shrinks as speed rises, so the camera keeps up at high speed. For
			// example, farPositionSmoothTime 0.2 at a smoothed speed of 80 gives 0.2 × 40 / 80 =
			// 0.1.
			lerpSyncTransforms.positionSmoothTime = positionSmoothTime * 40f/dampedVehicleVelocity;
			Vector3 targetLocalPos = target.localPosition;
			// Moves the target point along its local z by the scale's offset before the follow
			// helper copies it.
			targetLocalPos.z = positionOffset;
			target.localPosition = targetLocalPos;
			
			// A distance of 0 means no scale has been applied yet. Far is then stored and applied,
			// and the follow helper is restarted with the new values.
			if (distance==0)
			{
				SelectedScale = CameraScale.FarScale;
				FarCameraScale();
				lerpSyncTransforms.Start();
			}
			
			float timeDelta = 0;
			if (GameManager.Instance!=null)
			{
				// Uses the game group's own clock when a GameManager exists, otherwise Unity's
				// frame delta.
				timeDelta = GameManager.Instance.CurrentGameGroup.TimeManager.DeltaTime;
			}
			else
			{
				timeDelta = Time.deltaTime;
			}
			lerpSyncTransforms.MyUpdate();
			
			// check for keyboard input
			CheckCameraKeys();
			// Keys are read first, so a scale switch or a new turn started this frame already
			// shapes the values used below.
			CheckForTurn();

            if (moveCycleDigitally != null && InputManager.Instance.WasdMouse)
            {
                HandleMouse();
            }

			
			// When the side lock is on, the lean fades to 0. The exception is a jump whose camera
			// time is not over, where the normal side lean stays.
			if (NoLeftRightRotation)
			{
				if (moveCycleDigitally == null || !moveCycleDigitally.PowerUpHandler.IsJumping || moveCycleDigitally.PowerUpHandler.JumpTimeOverForCam)
				{
                    // Ease toward 0 for the locked camera.
                    currentLeftRightRotation = Mathf.Lerp(currentLeftRightRotation, 0f,
                                                          rotationFadeDamping * timeDelta);
				}
				else
                    currentLeftRightRotation = Mathf.Lerp(currentLeftRightRotation, (int)currentRotationDirection * leftRightRotation, 
				                                      rotationFadeDamping * timeDelta);
			}
			else
                currentLeftRightRotation = Mathf.Lerp(currentLeftRightRotation, (int)currentRotationDirection * leftRightRotation, 
				                                      rotationFadeDamping * timeDelta);
			
			// Q or E can replace the lean with an angle taken from the target's yaw.
			float rotationAngle = currentLeftRightRotation;
			
			rotationAngle = CheckSideLookKeys(rotationAngle);
			
			float rotatorAngle = rotator.localEulerAngles.y;
			
			float wantedDistance = distance;
			
			// satisfy jump height/distance settings
			if (moveCycleDigitally != null && moveCycleDigitally.PowerUpHandler.IsJumping)
			{
				// The instant cockpit jump shift is applied only while distance still equals
				// cockpitDistance. Adding to distance breaks that equality, so it happens once per
				// jump.
				if (currentScale == CameraScale.CockpitScale && distance == cockpitDistance)
				{
					distance += moveCycleDigitally.PowerUpHandler.jumpAddDistanceCockpitInstantly;
					currentDistance += moveCycleDigitally.PowerUpHandler.jumpAddDistanceCockpitInstantly;
					height -= moveCycleDigitally.PowerUpHandler.jumpAddDistanceCockpitInstantly;
					leftRightRotation = moveCycleDigitally.PowerUpHandler.jumpCockpitLeftRightRotation;
				}

                // Jump extra goes only into this frame's goal. distance itself is kept, so the
                // camera eases back when the jump ends.
                wantedDistance += currentScale == CameraScale.CockpitScale
                                      ? moveCycleDigitally.PowerUpHandler.jumpAddDistanceCockpit
                                      : moveCycleDigitally.PowerUpHandler.jumpAddDistance;
			}
			else if (currentScale == CameraScale.CockpitScale && distance > cockpitDistance)
			{
				CockpitCameraScale();
				if (moveCycleDigitally != null)
					currentHeight += moveCycleDigitally.PowerUpHandler.jumpLandAddHeightCockpit;
			}
			
			// calculate distance and height using damping (to get a interpolated value between current and desired values)
			currentDistance = Mathf.Lerp(currentDistance, wantedDistance, distanceDamping * timeDelta);
			// LerpAngle takes the shorter way around 360°, so a goal of 350° from 10° turns by 20°
			// and not by 340°.
			rotatorAngle = Mathf.LerpAngle(rotatorAngle, rotationAngle, rotationDamping * timeDelta);
			
			currentHeight = Mathf.Lerp(currentHeight, height, heightDamping * timeDelta);

		    if (currentScale != CameraScale.Explosion)
			{
				Vector3 rotatorAngles = rotator.localEulerAngles;
				rotatorAngles.y = rotatorAngle;
                // Pitch is asin(height / distance) in degrees. The ratio is clamped to [-1, 1] and
                // a distance of 0 or below is replaced by 0.01, so asin stays defined. Far (10
                // over 30) gives about 19.5°.
                rotatorAngles.x = Mathf.Clamp(Mathf.Rad2Deg*Mathf.Asin(Mathf.Clamp(currentHeight/(currentDistance > 0 ? currentDistance : 0.01f),-1,1)),0.1f,175);
  			    rotator.localEulerAngles = rotatorAngles;
			}
			// EXPLOSION !
		    else
			{
				Vector3 rotatorAngles = rotator.localEulerAngles;
				// Pitch eases toward 5°, while yaw keeps spinning at the decaying speed, wrapped
				// with % 360.
				rotatorAngles.x = Mathf.LerpAngle(rotatorAngles.x,5,timeDelta*explosionRotationDamping);
				rotatorAngles.y = (rotatorAngles.y + explosionCurrentRotationSpeed*timeDelta) % 360;
				rotator.localEulerAngles = rotatorAngles;
				// The spin slows by the same damping each frame, so the orbit winds down to a
				// stop.
				explosionCurrentRotationSpeed = Mathf.Lerp(explosionCurrentRotationSpeed, 0, timeDelta*explosionRotationDamping);
			}
			
			// calculate camera world-position using euklidic distance between (currentDistance,0) and (0,currentHeight) and setting transform.position.z to negative value
			Vector3 newLocalPosition = myTransform.localPosition;
            // The camera sits back along the rotator's local z at the length of the hypotenuse.
            // Far gives sqrt(30² + 10²) ≈ 31.6, so local z ≈ -31.6, and the pitch above supplies
            // the height.
            newLocalPosition.z = -Vector2.Distance(new Vector2(currentDistance, 0), new Vector2(0, currentHeight));
			myTransform.localPosition = newLocalPosition;
			
			if (checkCameraSeesTarget)
				CheckView();
			
            profMethod.CallIsFinished();
		}

	
		/// <summary>
		/// Saves the follow helper's damping and smooth time along with the current distance,
		/// height and yaw, so the return phase can restore them. LateUpdate hands control to
		/// DoCrazyProTutorialTurn from the next frame on.
		/// </summary>
		public void StartCrazyTutorialTurn()
		{
			actualRotationDamping = lerpSyncTransforms.rotationDamping;
			actualSmoothTime = lerpSyncTransforms.positionSmoothTime;
			
			crazyProTutorialTurn = true;
			isInCrazyTutorialTurn = true;
			startTime = Time.realtimeSinceStartup;
			actualCurrentDistance = currentDistance;
			actualCurrentHeight = currentHeight;
			actualCurrentRotationAngle = rotator.localEulerAngles.y;
		}
		
		/// <summary>
		/// Starts the return phase timed from now. The return begins from the full turn values,
		/// even if the outward phase had not finished.
		/// </summary>
		public void EndCrazyTutorialTurn()
		{
			crazyProTutorialTurn = false;
			crazyProTutorialReTurn = true;
			startTime = Time.realtimeSinceStartup;
		}
		
		/// <summary>
		/// Animates the look-back turn using real time, so the game's time scale does not affect
		/// it. currTime runs from 0 to 1 over the phase length. For example, 0.25 s into a 0.5 s
		/// user turn gives 0.5.
		/// </summary>
		private void DoCrazyProTutorialTurn()
		{
			lerpSyncTransforms.MyUpdate();
			// The default yaw for a scripted turn. A user turn uses 180 minus the lean side times
			// crazyProTutorialRotationAngle.
			float rotationAngle = 200;
			if (userControlled)
			{
				rotationAngle = 180 - (int)currentRotationDirection * crazyProTutorialRotationAngle;
			}
			
			float now = Time.realtimeSinceStartup;
			float currTime;
			if (crazyProTutorialTurn)
			{
				currTime = (now - startTime) / (userControlled ? lookBackTurnTime : crazyProTutorialTurnTime);
				// Once currTime passes 1 it is held there and the outward flag is cleared. The
				// turned view then stays until EndCrazyTutorialTurn starts the return.
				if (currTime > 1)
				{
					currTime  = 1;
					crazyProTutorialTurn = false;
				}
				
				currentDistance = Mathfx.Hermite(actualCurrentDistance,crazyProTutorialTurnDistance,currTime);
				currentHeight = Mathfx.Hermite(actualCurrentHeight,crazyProTutorialTurnHeight,currTime);
				myCurrentRotationAngle = Mathfx.Hermite(actualCurrentRotationAngle,rotationAngle,currTime);
				// Near-instant following (0.05 s, damping 15) during the turn keeps the view
				// locked to the target.
				lerpSyncTransforms.positionSmoothTime = Mathfx.Lerp(actualSmoothTime,0.05f,currTime);
				lerpSyncTransforms.rotationDamping = Mathfx.Lerp(actualRotationDamping,15,currTime);
				
				Vector3 newZ = target.localPosition;
				// The target offset eases from the scale's offset toward 2.
				newZ.z = Mathfx.Hermite(positionOffset,2,currTime);
				target.localPosition = newZ;
			}
			if (crazyProTutorialReTurn)
			{
				currTime = (now - startTime) / (userControlled ? lookBackTurnTime : crazyProTutorialReTurnTime);
				// When the return finishes, all turn flags are cleared and LateUpdate goes back to
				// its normal path on the next frame.
				if (currTime > 1)
				{
					currTime  = 1;
					crazyProTutorialReTurn = false;
					isInCrazyTutorialTurn = false;
					userControlled = false;
				}
				currentDistance = Mathfx.Hermite(crazyProTutorialTurnDistance,actualCurrentDistance,currTime);
				currentHeight = Mathfx.Hermite(crazyProTutorialTurnHeight,actualCurrentHeight,currTime);
				myCurrentRotationAngle = Mathfx.Hermite(rotationAngle,actualCurrentRotationAngle,currTime);
				lerpSyncTransforms.positionSmoothTime = Mathfx.Hermite(0.05f,actualSmoothTime,currTime);
				lerpSyncTransforms.rotationDamping = Mathfx.Hermite(15,actualRotationDamping,currTime);

				Vector3 newZ = target.localPosition;
				newZ.z = Mathfx.Hermite(2,positionOffset,currTime);
				target.localPosition = newZ;
			}
			// calculate rotator angles
			Vector3 rotatorAngles = rotator.localEulerAngles;
			rotatorAngles.y = myCurrentRotationAngle;
            rotatorAngles.x = Mathf.Clamp(Mathf.Rad2Deg*Mathf.Asin(Mathf.Clamp(currentHeight/(currentDistance > 0 ? currentDistance : 0.01f),-1,1)),0.1f,175);
			rotator.localEulerAngles = rotatorAngles;
			
			// calculate camera world-position using euklidic distance between (currentDistance,0) and (0,currentHeight) and setting transform.position.z to negative value
			Vector3 newLocalPosition = myTransform.localPosition;
            newLocalPosition.z = -Vector2.Distance(new Vector2(currentDistance, 0), new Vector2(0, currentHeight));
			myTransform.localPosition = newLocalPosition;
		}
		

    /// <summary>
    /// Checks if any terrain or construction object is between the camera and the target using quaded raycasts and changes the designated camera scale if neccessary
    /// </summary>
    public void CheckView()
    {
        // do not move the camera when target equals null
        if (target == null || moveCycleDigitally == null || (Time.realtimeSinceStartup - lastCheck < checkSeconds))
            return;

        // The timestamp is updated before the cockpit and explosion early return, so those calls
        // also count toward the throttle.
        lastCheck = Time.realtimeSinceStartup;
        // Used only to tag log lines.
        frame++;

        // no check in these scales
        if (SelectedScale == CameraScale.CockpitScale ||
            currentScale == CameraScale.Explosion)
            return;
			
			
        // start profiling
        RenraVelProfilerMethod profMethod = RenraVelProfiler.Instance.StartCallStopWatch("CameraController",gameObject.name,"CheckView");
			
        // The raw camera and target world positions. They may be raised below, and targetPos is
        // stepped back by positionOffset.
        Vector3 cameraPosition = myTransform.position;
        Vector3 targetPos = target.position;
        
        // position (casted from)
        Vector3 posA = targetPos - target.forward * positionOffset;
        
        // is there anything before the target (besides the plane itself) ???
        // do this first because it is much easier !
        if (LinecastBoth(posA + target.forward * forwardNoChangeDistance * 0.2f, posA + target.forward * forwardNoChangeDistance * 0.5f + target.up * (nearHeight + 0.4f), ignoreRaycastMask))
        {
            // A blocked short probe just ahead forces cockpit view. SetScale runs after these
            // assignments, so the damping and smooth-time values left in place are the ones
            // CockpitCameraScale writes.
            rotationDamping = correctionRotationDamping;
            heightDamping = correctionHeightDamping;
            distanceDamping = correctionDistanceDamping;
            if (currentScale == CameraScale.CockpitScale)
            {
                positionSmoothTime = cockpitPositionSmoothTime;
            }
            else
            {
                positionSmoothTime = correctionPositionSmoothTime;
            }
            SetScale(CameraScale.CockpitScale);
            // HEIGHT/DISTANCE FIX FOR COCKPIT VIEW YOU GUYS WANT :D
            currentHeight = Mathf.Lerp(currentHeight, height, 0.8f);
            currentDistance = Mathf.Lerp(currentDistance, distance, 0.5f);
            profMethod.CallIsFinished();
            return;
        }
        
        // is the forward noten view never change distance
        if (LinecastBoth(posA + target.forward * forwardNoChangeDistance * 0.2f, posA + target.forward * forwardNoChangeDistance, ignoreRaycastMask))
        {
            // An obstacle within the no-change distance ahead leaves the scale as it is for this
            // check.
            profMethod.CallIsFinished();
            return;        	
        }
        
        // only "not-cockpit" has reserve that the end of the object can "stick" beyond the camera 
			if (currentScale >= CameraScale.NearScale)
			{
				// Each Translate pair moves a transform up in its own space, reads the position
				// and moves it back. This gives raised sample points without leaving the transform
				// moved.
				myTransform.Translate(0,addHeightCamera,0);
				cameraPosition = myTransform.position;
				myTransform.Translate(0,-addHeightCamera,0);
				target.Translate(0,addHeightTarget,0);
				targetPos = target.position;
				target.Translate(0,-addHeightTarget,0);
			} 	
        
        // save target rotation
		Quaternion oldRotation = target.rotation;
        
        // target-position (casted to - position for 2nd raycast)
		targetPos -= target.forward * positionOffset;
		
        
        // vector which the plane can be translated by to compensate for overpasses and power lines
        Vector3 translator = target.forward * checkForwardDistance + target.up * checkUpDistance;
        
		// predicted camera-position
        Vector3 posTargetAdd = cameraPosition + translator;
        // predicted plane-position
		Vector3 camPosDirectAdd = targetPos + translator; 
		
        // for debugging only draw lines to that positions !
        if (log.IsDebugEnabled)
        {
            bool isContact = LinecastBoth(cameraPosition, targetPos, ignoreRaycastMask) || LinecastBoth(posTargetAdd, camPosDirectAdd, ignoreRaycastMask);
            Debug.DrawLine(cameraPosition, targetPos, isContact ? new Color(1, 0, 0) : new Color(0, 1, 1));
            Debug.DrawLine(posTargetAdd, camPosDirectAdd, isContact ? new Color(1, 0, 0) : new Color(0, 0.5f, 0.5f));
        }
        
        // camera -> target from front
        if (SelectedScale > currentScale)
        {
        		log.DebugFormat("{3}: SelectedScale = {0} > {1} = currentScale => {2}",SelectedScale,currentScale,SelectedScale > currentScale,frame);
            // Tries each scale above the current one, lowest first, up to the selected one. From
            // Near with VeryFar selected, Far is tested first and wins if it is clear, so the
            // camera climbs one clear step at a time.
            for (CameraScale key = currentScale + 1; key <= SelectedScale; key++)
            {
                if (ConditionalSwitchScale(targetPos, oldRotation, camPosDirectAdd, translator, key))
                {
                    log.DebugFormat("SWITCHED BACK from {0} to {1}",currentScale,key);
                    // Back at a wider scale, distance and height ease at the normal rates again.
                    distanceDamping = normalDistanceDamping;
                    heightDamping = normalHeightDamping;                     
                    profMethod.CallIsFinished();
                    return;
                }
            }
        }
        // Either the direct line or the shifted line is blocked.
        if (LinecastBoth(cameraPosition, targetPos, ignoreRaycastMask) || LinecastBoth(posTargetAdd, camPosDirectAdd, ignoreRaycastMask))
        {
            // Tries the current scale first, then each narrower one down to cockpit. If none is
            // clear, nothing changes until the next check.
            for (CameraScale key = currentScale; key >= CameraScale.CockpitScale; key--)
            {
                log.DebugFormat("Testing: {0}", key);
                if (ConditionalSwitchScale(targetPos, oldRotation, camPosDirectAdd, translator, key))
                {
                    log.DebugFormat("{2}: SWITCHED DOWN from {0}/{3} to {1}", currentScale, key, frame, SelectedScale);
                    // Applied after ConditionalSwitchScale's SetScale, so these correction values
                    // replace the normal ones that SetScale wrote.
                    rotationDamping = correctionRotationDamping;
                    heightDamping = correctionHeightDamping;
                    distanceDamping = correctionDistanceDamping;
                    positionSmoothTime = correctionPositionSmoothTime;
                    profMethod.CallIsFinished();
                    return;
                }
            }
        }
        else
        {
            distanceDamping = normalDistanceDamping;
            heightDamping = normalHeightDamping;
            // A clear view restores the active scale's stored rotation damping, smooth time and
            // offset, which undoes any correction values.
            rotationDamping = rotationDampings[(int)currentScale];
            positionSmoothTime = positionSmoothTimes[(int)currentScale];
            positionOffset = positionOffsets[(int)currentScale];
            
        }

        profMethod.CallIsFinished();
    }

    private float lastCheck;
    private int frame = 0;
    #region helper
	    /// <summary>
	    /// Physics.Linecast does not report a collider that the line starts inside, so casting both
	    /// ways also catches a surface that either end is embedded in or behind.
	    /// </summary>
	    private bool LinecastBoth(Vector3 posA, Vector3 posB)
	    {
	        bool isContact = false;
	        isContact |= Physics.Linecast(posA, posB);
	        isContact |= Physics.Linecast(posB, posA);
	        return isContact;
	    }

	    private bool LinecastBoth(Vector3 posA, Vector3 posB, int layerMask)
        {
            bool isContact = false;
            isContact |= Physics.Linecast(posA, posB, layerMask);
            isContact |= Physics.Linecast(posB, posA, layerMask);
            return isContact;
        }
    #endregion
    
    
    // tests a specific height and distance (by scale) to see if something got in the normal way again
    // if so, returns true meaning the scale should be switched to this testing scale
    // if switching is allowed by the performance pref (this is not used to "calculate a new position")
    private bool ConditionalSwitchScale(Vector3 camTargetPos, Quaternion camTargetRot, Vector3 camTargetPosTranslated, Vector3 translator, CameraScale testScale)
    {
    	// With the side lock on, only the centred pose is tested.
    	if (NoLeftRightRotation)
    	{
            if (TestView(camTargetPos, camTargetRot, camTargetPosTranslated, translator, testScale,
                         MoveCycleDigitally.Direction.None, testScale))
            {
    		        log.DebugFormat("{1}: {0} does it - setting scale",testScale,frame);
		            SetScale(testScale);
		            return true;
            }
    	}
    	else
    	{
    		// init
    		MoveCycleDigitally.Direction otherRotationDirection = (MoveCycleDigitally.Direction)(-(int)rotationDirection);
    		
    		// try current scale with current rotation direction
            if (TestView(camTargetPos, camTargetRot, camTargetPosTranslated, translator, testScale, rotationDirection, testScale))
            {
		            log.DebugFormat("{1}: {0} does it - setting scale",testScale,frame);
                currentRotationDirection = rotationDirection; // we don't really change anything but let it be safe
                SetScale(testScale);
                return true;
            }
            
            // try current scale with opposed rotation direction
            if (TestView(camTargetPos, camTargetRot, camTargetPosTranslated, translator, testScale, otherRotationDirection, testScale))
            {
		            log.DebugFormat("{1}: {0} does it with switched rotation {2} (before: {3}) - setting scale and switching rotation",testScale,frame,otherRotationDirection,currentRotationDirection);
                currentRotationDirection = otherRotationDirection;
                SetScale(testScale);
                return true;
            }
            
            // try current scale without rotation
            if (TestView(camTargetPos, camTargetRot, camTargetPosTranslated, translator, testScale, MoveCycleDigitally.Direction.None, testScale))
            {
		            log.DebugFormat("{1}: {0} does it with locked camera - setting scale and switching rotation",testScale,frame);
                currentRotationDirection = MoveCycleDigitally.Direction.None;
                SetScale(testScale);
                return true;
            }
    	}
        
        return false;
    }
    
    // tests with which settings the line is never interrupted by terrain or plane - forcing a new position.
    // returns true if a safe configuration has been found or if no safety test has to be done in general because of
    // disabled performance setting - else false
    public bool TestView(Vector3 camTargetPos, Quaternion camTargetRot, Vector3 camTargetPosTranslated, Vector3 translator, CameraScale camScale, MoveCycleDigitally.Direction direction, CameraScale testScale)
    {
        // With the lock on, or with direction None, the test yaw is 0.
        float rotationAngle = (int)direction*(NoLeftRightRotation ? 0 : leftRightRotations[(int)camScale]);
        float scaleHeight = heights[(int)camScale];
        float scaleDistance = distances[(int)camScale];
        
        // calculate camera world-position
        Vector3 originalValues = rotator.localEulerAngles;
        Vector3 origianlValuesCamLocPos = myTransform.localPosition;
        Vector3 rotatorAngles = rotator.localEulerAngles;
        rotatorAngles.y = rotationAngle;
        
        // Same pitch and distance formula as LateUpdate, fed with the test scale's stored height
        // and distance.
        rotatorAngles.x = Mathf.Clamp(Mathf.Rad2Deg*Mathf.Asin(Mathf.Clamp(scaleHeight/(scaleDistance > 0 ? scaleDistance : 0.01f),-1,1)),0.1f,175);
        rotator.localEulerAngles = rotatorAngles;
        
        Vector3 newLocalPosition = myTransform.localPosition;
        newLocalPosition.z = -Vector2.Distance(new Vector2(scaleDistance, 0), new Vector2(0, scaleHeight));
        myTransform.localPosition = newLocalPosition;
        Vector3 tryedPos = myTransform.position;
        
        rotator.localEulerAngles = originalValues;
        myTransform.localPosition = origianlValuesCamLocPos;
        
        // for debugging only draw lines to that positions !
        
        if (log.IsDebugEnabled)
        {
            // Only tints debug lines. Scales further from the current one are drawn more
            // transparent.
            float factor = Mathf.Abs((int)currentScale - (int)testScale)*0.3f;
            Debug.DrawLine(tryedPos, camTargetPos, currentScale == testScale ? new Color(1, 1, 1) : new Color(1, 0.3f, 0, 1-factor));
            Debug.DrawLine(tryedPos+translator, camTargetPosTranslated, currentScale == testScale ? new Color(0.8f, 0.8f, 0.8f) : new Color(0.8f, 0.1f, 0, 1-factor));
        }
        
        // is there anything (terrain, plane) between the target and the new position?
        if (log.IsDebugEnabled)
        {
            log.DebugFormat("{2}: ORIG-POS: {0} ({3}->{4}), SAFE-POS: {1} ({5}->{6})", 
            	!LinecastBoth(tryedPos, camTargetPos, ignoreRaycastMask),
            	!LinecastBoth(tryedPos+translator, camTargetPosTranslated, ignoreRaycastMask),
            	testScale,
            	camTargetPos, tryedPos, camTargetPosTranslated, tryedPos+translator
            );
        }
        // Passes when the direct line is clear and the shifted line is clear too. For Cockpit and
        // Near, only the direct line has to be clear.
        return (!LinecastBoth(tryedPos, camTargetPos, ignoreRaycastMask)
                && (!LinecastBoth(tryedPos + translator, camTargetPosTranslated, ignoreRaycastMask) || testScale <= CameraScale.NearScale));
    }
		
		
		/// <summary>
		/// Mouse input changes the working values directly. The next SetScale or CheckView switch
		/// replaces them.
		/// </summary>
		public void HandleMouse()
		{
			if (Input.GetMouseButton(0))
			{
				// While the left button is held, the cursor is locked and the faster follow
				// damping is used. Horizontal motion widens the side angle and vertical motion
				// raises the height, with a floor at minMouseHeight.
				Screen.lockCursor = true;
				rotationDamping = mouseDownRotationDamping;
				leftRightRotation += Input.GetAxis("Mouse X")*leftRightRotationSpeedMouse;
				height +=  Input.GetAxis("Mouse Y")*upDownRotationSpeedMouse;
				if (height < minMouseHeight)
					height = minMouseHeight;
			}
			else
			{
				Screen.lockCursor = false;
				rotationDamping = mouseUpRotationDamping;
			}
			
			// A right click jumps to cockpit view without changing the stored scale.
			if (Input.GetMouseButtonDown(1))
			{
				CockpitCameraScale();
			}
			
			// The scroll wheel changes the goal distance, with a floor at minMouseDistance.
			distance += Input.GetAxis("Mouse ScrollWheel")*zoomSpeedMouse;
			if (distance < minMouseDistance)
				distance = minMouseDistance;
		}
		
		/// <summary>
		/// Returns the default angle unless Q or E is held. Q is checked first, so it wins when
		/// both are held.
		/// </summary>
		private float CheckSideLookKeys(float defaultRotationAngle)
		{
			if (Input.GetKey("q"))
        	{
            	return target.localEulerAngles.y - headRotation;
          	}
			if (Input.GetKey("e"))
        	{
            	return target.localEulerAngles.y + headRotation;
          	}
			return defaultRotationAngle;
		}
		
    private void CheckCameraKeys()
    {
        // The 0 key starts a user look-back turn, or starts the return if a turn is already
        // running.
        if (Input.GetKeyDown("0") || Input.GetKeyDown(KeyCode.Keypad0))
        {
			if (isInCrazyTutorialTurn)
			{
				EndCrazyTutorialTurn();
			}
			else
			{
				userControlled = true;
				StartCrazyTutorialTurn();
			}
        }

        // Keys 1 to 5 end any turn, store the choice and apply it right away.
        if (Input.GetKeyDown("1"))
        {
			if (isInCrazyTutorialTurn)
			{
				EndCrazyTutorialTurn();
			}
			SelectedScale = CameraScale.CockpitScale;
            CockpitCameraScale();
        }

        if (Input.GetKeyDown("2"))
        {
			if (isInCrazyTutorialTurn)
			{
				EndCrazyTutorialTurn();
			}
			SelectedScale = CameraScale.NearScale;
            NearCameraScale();
        }

        if (Input.GetKeyDown("3"))
        {
			if (isInCrazyTutorialTurn)
			{
				EndCrazyTutorialTurn();
			}
			SelectedScale = CameraScale.FarScale;
            FarCameraScale();
        }

        if (Input.GetKeyDown("4"))
        {
			if (isInCrazyTutorialTurn)
			{
				EndCrazyTutorialTurn();
			}
			SelectedScale = CameraScale.VeryFarScale;
            VeryFarCameraScale();
        }

        if (Input.GetKeyDown("5"))
        {
			if (isInCrazyTutorialTurn)
			{
				EndCrazyTutorialTurn();
			}
			SelectedScale = CameraScale.OverviewScale;
            OverviewCameraScale();
        }
    }

    /// <summary>
    /// Follows the vehicle's turn side. The lean is reset at once rather than faded, so a side
    /// change swings the camera immediately.
    /// </summary>
    private void CheckForTurn()
    {
        if (moveCycleDigitally == null)
        {
            // With no vehicle, the lean is cleared once and then left alone.
            if (previousRotationDirection != MoveCycleDigitally.Direction.None)
            {
                previousRotationDirection = MoveCycleDigitally.Direction.None;
                rotationDirection = MoveCycleDigitally.Direction.None;
                currentRotationDirection = rotationDirection;
                currentLeftRightRotation = (int)currentRotationDirection*leftRightRotation;
            }
        }
        else if (moveCycleDigitally.RotationDirection != previousRotationDirection &&
            moveCycleDigitally.RotationDirection != MoveCycleDigitally.Direction.None &&
          moveCycleDigitally.RotationDirection != MoveCycleDigitally.Direction.Up &&
          moveCycleDigitally.RotationDirection != MoveCycleDigitally.Direction.Down )   
        {
            previousRotationDirection = moveCycleDigitally.RotationDirection;
            rotationDirection = moveCycleDigitally.RotationDirection;
            currentRotationDirection = rotationDirection;
            currentLeftRightRotation = (int)currentRotationDirection*leftRightRotation;
        }
		
		// The A and D keys override the lean side while the player is alive, or always when there
		// is no GameManager.
		if (GameManager.Instance == null || GameManager.Instance.PlayerSelfData.IsAlive)
		{
	        bool rotationManuallySet = false;
	
	        if (Input.GetKeyDown("a"))
	        {
	            rotationDirection = MoveCycleDigitally.Direction.Right;
	            currentRotationDirection = rotationDirection;
	            rotationManuallySet = true;
	        }
	        
	        if (Input.GetKeyDown("d"))
	        {
	            rotationDirection = MoveCycleDigitally.Direction.Left;
	            currentRotationDirection = rotationDirection;
	            rotationManuallySet = true;
	        }
	        
	        if (rotationManuallySet)
	        {
	            currentLeftRightRotation = (int)currentRotationDirection*leftRightRotation;
	        }		
		}
    }

    /// <summary>
    /// Undefined and Explosion fall through to default and change nothing. Explosion has to be
    /// entered through ExplosionCameraScale.
    /// </summary>
    public void SetScale(CameraScale scale)
    {
        switch (scale)
        {
            case CameraScale.CockpitScale: CockpitCameraScale(); break;
            case CameraScale.NearScale: NearCameraScale(); break;
            case CameraScale.FarScale: FarCameraScale(); break;
            case CameraScale.VeryFarScale: VeryFarCameraScale(); break;
            case CameraScale.OverviewScale: OverviewCameraScale(); break;
            // INGAME VIEW -> ON
            case CameraScale.FrontLookOn: StartCrazyTutorialTurn(); break;
            // INGAME VIEW -> OFF
            case CameraScale.FrontLookOff: EndCrazyTutorialTurn(); break;
            default: break;
        }
    }
    
    /// <summary>
    /// The camera starts close (0.1, height 10) and eases out to the explosion distance and height
    /// while spinning.
    /// </summary>
    public void ExplosionCameraScale()
    {
        currentScale = CameraScale.Explosion;
        distance = explosionDistance;
        height = explosionHeight;
        currentDistance = 0.1f;
        currentHeight = 10.0f;
        leftRightRotation = explosionLeftRightRotation;
        explosionCurrentRotationSpeed = explosionLeftRightRotation;
        rotationDamping = explosionRotationDamping;
        positionSmoothTime = explosionPositionSmoothTime;
        positionOffset = explosionPositionOffset;
        distanceDamping = normalDistanceDamping;
        heightDamping = normalHeightDamping;
   }
    
    /// <summary>
    /// Each of these methods loads one scale's values into the working fields and resets distance
    /// and height damping to normal. They do not write SelectedScale.
    /// </summary>
    public void OverviewCameraScale()
    {
        currentScale = CameraScale.OverviewScale;
        distance = overviewDistance;
        height = overviewHeight;
        leftRightRotation = overviewLeftRightRotation;
        rotationDamping = overviewRotationDamping;
        positionSmoothTime = overviewPositionSmoothTime;
        positionOffset = overviewPositionOffset;
        distanceDamping = normalDistanceDamping;
        heightDamping = normalHeightDamping;
    }
    
    public void VeryFarCameraScale()
    {
        currentScale = CameraScale.VeryFarScale;
        distance = veryFarDistance;
        height = veryFarHeight;
        leftRightRotation = veryFarLeftRightRotation;
        rotationDamping = veryFarRotationDamping;
        positionSmoothTime = veryFarPositionSmoothTime;
        positionOffset = veryFarPositionOffset;
        distanceDamping = normalDistanceDamping;
        heightDamping = normalHeightDamping;
    }

    public void FarCameraScale()
    {
        currentScale = CameraScale.FarScale;
        distance = farDistance;
        height = farHeight;
        leftRightRotation = farLeftRightRotation;
        rotationDamping = farRotationDamping;
        positionSmoothTime = farPositionSmoothTime;
        positionOffset = farPositionOffset;
        distanceDamping = normalDistanceDamping;
        heightDamping = normalHeightDamping;
    }

    public void NearCameraScale()
    {
        currentScale = CameraScale.NearScale;
        distance = nearDistance;
        height = nearHeight;
        leftRightRotation = nearLeftRightRotation;
        rotationDamping = nearRotationDamping;
        positionSmoothTime = nearPositionSmoothTime;
        positionOffset = nearPositionOffset;
        distanceDamping = normalDistanceDamping;
        heightDamping = normalHeightDamping;
    }

    /// <summary>
    /// Private, unlike the other scale methods. Other classes reach it through
    /// SetScale(CockpitScale).
    /// </summary>
    private void CockpitCameraScale()
    {
        currentScale = CameraScale.CockpitScale;
        distance = cockpitDistance;
        height = cockpitHeight;
        leftRightRotation = cockpitLeftRightRotation;
        rotationDamping = cockpitRotationDamping;
        positionSmoothTime = cockpitPositionSmoothTime;
        positionOffset = cockpitPositionOffset;
        distanceDamping = normalDistanceDamping;
        heightDamping = normalHeightDamping;
    }

        /// <summary>
        /// Nothing happens unless GUISystemMessages exists. Each call flips the stored lock and
        /// snaps the lean to match, and outside multiplayer a message is shown.
        /// </summary>
        public void ToggleSide()
		{
			if (GUISystemMessages.Instance != null)
			{
				if (NoLeftRightRotation)
				{
					NoLeftRightRotation = false;
					currentRotationDirection = rotationDirection;
        			currentLeftRightRotation = (int)currentRotationDirection*leftRightRotation;
					if (GUIMainConfig.Instance != null && GUIMainConfig.Instance.selectedGameType!=GUIMainConfig.GameType.Multiplayer)
						GUISystemMessages.Instance.ShowGameMessage("Camera floating by your side");
				}
				else
				{
					NoLeftRightRotation = true;
					currentRotationDirection = MoveCycleDigitally.Direction.None;
					currentLeftRightRotation = (int)currentRotationDirection*leftRightRotation;
					if (GUIMainConfig.Instance != null && GUIMainConfig.Instance.selectedGameType!=GUIMainConfig.GameType.Multiplayer)
						GUISystemMessages.Instance.ShowGameMessage("Locked Camera behind you");
				}
			}
		}
		/// <summary>
		/// Read from GamePreferences on every access, default false, so the lock persists and is
		/// shared by every use in this class.
		/// </summary>
		private bool NoLeftRightRotation
        {
			get
			{
            	return GamePreferences.Instance.GetBool("NoLeftRightRotation",false);
			
			}
			set
			{
				GamePreferences.Instance.SetBool("NoLeftRightRotation",value);
			}
        }	
		
		
		/// <summary>
		/// Turns the light on or off; the light has to be assigned.
		/// </summary>
		public void ActivateSaviorLight(bool active)
		{
		    saviorLight.enabled = active;
		}
	}
