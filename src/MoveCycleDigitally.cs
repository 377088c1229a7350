/*
 * Moves one light cycle each frame, turns it, and stretches the light-wall segment it trails.
 * UpdateRoutine either lets the head of pendingTurnCommands animate a delayed turn, or moves the
 * transform by its forward, up and side velocities over the group's delta time and then applies
 * input, AI or queued turns. Immediate turns go through Turn, and delayed ones through
 * ScheduleDelayedTurn into the queue. On a network, three counters (IgnoreServerMessages,
 * IgnoreLocalMotion, IgnoreServerMotion) decide whether incoming server positions are applied or
 * dropped, and each increment must be paired with a later decrement. Each turn ends the current
 * WallTimer in RPCHandleTurn and creates a new wall whose start point and axis
 * ConfigureCreatedWallObject stores for UpdateWallSize.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using ValnoLor.Unity.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Unity adds these components when the script is attached; Awake reads CycleParameters with
/// GetComponent, and every networkView.RPC call relies on the NetworkView.
/// </summary>
[RequireComponent(typeof(CycleParameters))]
[AddComponentMenu("TRaceON Cycles/MoveCycleDigitally")]
[RequireComponent(typeof(NetworkView))]
public class MoveCycleDigitally : MonoBehaviour
{
    /// <summary>
    /// Turn and ApplyTurn get the yaw angle as -(int)direction * 90, and they pick out None, Left
    /// and Right with Mathf.Abs(value) &lt; 2. The RPCs send values as int and cast them back, so
    /// changing a number changes both the rotation and the wire format.
    /// </summary>
    [System.Serializable]
    public enum Direction
    {
        None=0,
        /// <summary>
        /// -(-1) * 90 gives a +90 degree yaw, a clockwise turn seen from above.
        /// </summary>
        Right=-1,
        /// <summary>
        /// -(1) * 90 gives a -90 degree yaw.
        /// </summary>
        Left=1,
        Up=2,
        Down=3,
        TiltRight=4,
        TiltLeft=5,
        /// <summary>
        /// The four strafe values never rotate the transform; HandlePendingTurnCommand turns them
        /// into changes of side and forward velocity plus a banking of the model.
        /// </summary>
        StrafeLeftStart=6,
        StrafeRightStart=7,
        StrafeLeftStop=8,
        StrafeRightStop=9
    }

    public enum ScriptAction
    {
        TurnLeft, TurnRight, Jump, Shoot, BulletTime
    }

    /// <summary>
    /// Serves three purposes. Awake measures its distance from the cycle, RPCHandleTurn spawns new
    /// walls at its pose, and UpdateWallSize stretches walls up to it when not forced. Its
    /// AudioSource also plays on every turn.
    /// </summary>
    public Transform referenceObject;
    /// <summary>
    /// Prefab instantiated per wall segment; ConfigureCreatedWallObject reads its RootGODelegator
    /// and WallTimer components.
    /// </summary>
    public Transform wallObject;
    /// <summary>
    /// Prefab instantiated at the cycle's own pose next to each new wall segment.
    /// </summary>
    public Transform wallJointObject;

    /// <summary>
    /// Once set through DisableWalls, RPCHandleTurn masks createNewWall to false, so turns still
    /// close the current wall but start no new one.
    /// </summary>
    private bool disableWalls;
    
    public Transform turnIndicator;
    /// <summary>
    /// Multiplied by the frame's delta time to form the lerp factor, so larger values make the
    /// indicator reach its predicted spot faster.
    /// </summary>
    public float turnIndicatorDamping = 1f;
    
    public PowerUpHandler powerUpHandler;
    public CycleCollisions cycleCollisions;

    /// <summary>
    /// The time difference from the latest position or finish-turn message, scaled by the group's
    /// time scale; exposed through LastTimeDelta.
    /// </summary>
    private double lastTimeDelta;
    
    public AudioSource spawnSound;
    /// <summary>
    /// Forward, up and side speeds are in units per second along the cycle's local z, y and x axes,
    /// since Translate is applied in local space.
    /// </summary>
    private float currentVelocity;
    private float currentVelocityUp;
    private float currentVelocitySide;
    /// <summary>
    /// The three values hold the world-axis direction of wall growth, at half scale, and
    /// ConfigureCreatedWallObject sets them from the cycle's Euler angles. UpdateWallSize tests
    /// dirY first and dirZ second, so the initial dirZ of 0.5 selects the z axis until the first
    /// wall is configured.
    /// </summary>
    private float dirX;
    private float dirY;
    private float dirZ = 0.5f;
    /// <summary>
    /// Set by TurnAway. While it is true, user input is skipped and the next HandleAI call asks the
    /// AI for a forced turn, after which HandleAI clears it.
    /// </summary>
    private bool forceAITurn;
    /// <summary>
    /// Holds the last yaw direction applied; tilts record Left or Right, and Up and Down leave it
    /// unchanged.
    /// </summary>
    private Direction rotationDirection;
    /// <summary>
    /// Reset to needsInitialization every frame. Turn sets it when offline, so the same
    /// UpdateRoutine pass closes the old wall and starts a new one.
    /// </summary>
    private bool needsTurnUpdate;
    /// <summary>
    /// Stays true until ConfigureCreatedWallObject has built the first wall. Until then, an offline
    /// UpdateRoutine calls RPCHandleTurn every frame to create it.
    /// </summary>
    public bool needsInitialization = true;
    /// <summary>
    /// Set by RPCHandleTurn. While it is true, UpdateWallSize hides the new wall until the
    /// reference object has moved past the wall's start point.
    /// </summary>
    private bool hasJustTurned;
    private CycleParameters cycleParameters;

    private static readonly LoggingFacade log = new LoggingFacade(typeof(MoveCycleDigitally));
    private AudioSource engineSound;
    private CycleAI myCycleAI;
    /// <summary>
    /// A first-in, first-out queue of delayed turns. Only the head is animated, and each newly
    /// scheduled command starts from the predicted end of the last queued one.
    /// </summary>
    private RenraVelQueue<TracerTurnCommand> pendingTurnCommands = new RenraVelQueue<TracerTurnCommand>();

    /// <summary>
    /// Null between a turn and the creation of the next wall, and for as long as no wall is being
    /// laid; UpdateWallSize does nothing while it is null.
    /// </summary>
    private Transform currentWallObject;
    private Transform currentWallJointObject;
    private WallTimer previousWallTimer;

    public Transform ReferenceObject
    {
        get { return referenceObject; }
    }

    public bool DisableWalls
    {
        set { disableWalls = value; }
    }

    public PowerUpHandler PowerUpHandler
    {
        get { return powerUpHandler; }
    }

    public CycleCollisions CycleCollisions
    {
        get { return cycleCollisions; }
    }

    public double LastTimeDelta
    {
        get { return lastTimeDelta; }
    }

    public float CurrentVelocity
    {
        get { return currentVelocity; }
        set { currentVelocity = value; }
    }

    public float CurrentVelocityUp
    {
        get { return currentVelocityUp; }
        set { currentVelocityUp = value; }
    }
    
    private Quaternion modelLocalRotationBeforeTurn = Quaternion.identity;
    
    public Quaternion ModelLocalRotationBeforeTurn
    {
        get { return modelLocalRotationBeforeTurn; }
        set { modelLocalRotationBeforeTurn = value; }
    }

    public Direction RotationDirection
    {
        get { return rotationDirection; }
    }

    public CycleParameters CycleParameters
    {
        get { return cycleParameters; }
    }

    /// <summary>
    /// Reads through PlayerData without a null check; the RPC handlers scale network time by this
    /// group's TimeManager.TimeScale.
    /// </summary>
    public GameGroupData GameGroup
    {
        get
        {
            return cycleParameters.PlayerData.GameGroup;
        }
    }

    public CycleAI CycleAI
    {
        get { return myCycleAI; }
    }

    public WallTimer PreviousWallTimer
    {
        get { return previousWallTimer; }
    }

    public WallTimer CurrentWallTimer
    {
        get { return currentWallTimer; }
    }
    /// <summary>
    /// Every wall segment and every joint this cycle created, in creation order. RemoveWalls treats
    /// the last entry of myWalls as the current wall when asked to spare it, and RemoveWallObject
    /// drops entries.
    /// </summary>
    private List<WallTimer> myWalls = new List<WallTimer>(10);
    private List<WallTimer> myWallJoints = new List<WallTimer>(10);

    public List<WallTimer> ActiveWalls
    {
        get { return myWalls; }
    }

    private Transform myTransform;
    /// <summary>
    /// When non-null, this shadow transform is advanced with the same movement and with server
    /// poses, and on clients the visible transform is lerped toward it every frame.
    /// </summary>
    private Transform myNetworkPosition;

    private Transform wallTransform;
    private Transform referenceTransform;
    /// <summary>
    /// Increments once per wall, so names run _0, _1 and so on. The joint built just after takes
    /// the already incremented value.
    /// </summary>
    private int wallSegmentID;

    private WallTimer currentWallTimer;
    private WallTimer currentWallJointTimer;

    public Transform ReferenceTransform
    {
        get { return referenceTransform; }
    }

    /// <summary>
    /// Nested ignore levels rather than flags. Each += 1 must be balanced by a -= 1 from the
    /// matching server reply, and messages are only honoured at zero.
    /// </summary>
    private int ignoreServerMessages;
    public int IgnoreServerMessages
    {
        get { return ignoreServerMessages; }
        set
        {
            // A negative request, such as a decrement that arrives without its increment, stores 0
            // rather than the value and logs a warning. For example, 0 - 1 leaves the counter at
            // 0.
            if (value >= 0)
            {
                log.DebugFormat("{0}: IgnoreServerMessages = {1} -> {2}", name, ignoreServerMessages, value);
                ignoreServerMessages = value;
            }
            else
            {
                log.WarnFormat("{0}: Keeping IgnoreServerMessages = {1} | {2}", name, ignoreServerMessages, value);
                ignoreServerMessages = 0;
            }
        }
    }

    private int ignoreLocalMotion;
    public int IgnoreLocalMotion
    {
        get { return ignoreLocalMotion; }
        set
        {
            if (value >= 0)
            {
                log.DebugFormat("{0}: IgnoreLocalMotion = {1} -> {2}", name, ignoreLocalMotion, value);
                ignoreLocalMotion = value;
            }
            else
            {
                log.WarnFormat("{0}: Keeping IgnoreLocalMotion = {1} | {2}", name, ignoreLocalMotion, value);
                ignoreLocalMotion = 0;
            }
        }
    }

    private int ignoreServerMotion;
    public int IgnoreServerMotion
    {
        get { return ignoreServerMotion; }
        set
        {
            if (value >= 0)
            {
                log.DebugFormat("{0}: IgnoreServerMotion = {1} -> {2}", name, ignoreServerMotion, value);
                ignoreServerMotion = value;
            }
            else
            {
                log.WarnFormat("{0}: Keeping IgnoreServerMotion = {1} | {2}", name, ignoreServerMotion, value);
                ignoreServerMotion = 0;
            }
        }
    }

    /// <summary>
    /// The cycle position when the current wall was configured. It is the fixed start of the wall,
    /// and UpdateWallSize measures growth from it.
    /// </summary>
    private Vector3 lastPosition = Vector3.zero;
    /// <summary>
    /// The collider's x size minus 0.05. ConfigureCreatedWallObject moves the cycle forward by this
    /// amount after anchoring a wall.
    /// </summary>
    private float pivotReferenceDistance;
    /// <summary>
    /// The gap between the cycle and the reference object, measured on the first axis where they
    /// differ. UpdateWallSize divides by it to compute the fade of a newly turned wall.
    /// </summary>
    public float lightWallReferenceDistance;

    Direction lastTurnDirection = Direction.None;
    bool isStrafing = false;

    /// <summary>
    /// Both timestamps use Time.realtimeSinceStartup, so the strafe cooldowns ignore the game's
    /// time scale.
    /// </summary>
    float lastStrafeStart = 0;
    float lastStrafeEnd = 0;
    public float strafeStartCoolDown = 0.5f;
    public float strafeEndCoolDown = 0.05f;

    /// <summary>
    /// When true, the CheckIsFalling loop keeps polling every 0.1 seconds but does not test for
    /// falling.
    /// </summary>
    private bool deactivateIsFallingChecks;

    /// <summary>
    /// A turn handed over by QueueTurn and applied on the next UpdateRoutine pass, after input and
    /// AI have run.
    /// </summary>
    private Direction queuedTurn = Direction.None;
    /// <summary>
    /// Vector3.zero doubles as "no position given", so QueueTurn(direction) turns the cycle where
    /// it stands instead of teleporting it.
    /// </summary>
    private Vector3 queuedTurnPosition = Vector3.zero;

    private void Awake()
    {
        engineSound = GetComponent<AudioSource>();
        myCycleAI = GetComponent<CycleAI>();

        cycleParameters = GetComponent<CycleParameters>();
        myTransform = transform;
        referenceTransform = referenceObject.transform;
        // The cast assumes the attached collider is a BoxCollider; any other collider type makes
        // this cast throw.
        pivotReferenceDistance = ((BoxCollider)collider).size.x - 0.05f;

        // For example, a cycle at z = 10 with the reference at z = 7.5 gives 2.5. If the z gap is
        // under 0.001 the x gap is used instead, and then the y gap.
        lightWallReferenceDistance = Mathf.Abs(myTransform.position.z - referenceObject.transform.position.z);
        if (Mathf.Abs(lightWallReferenceDistance) < 0.001)
        {
            lightWallReferenceDistance = Mathf.Abs(myTransform.position.x - referenceObject.transform.position.x);
            if (Mathf.Abs(lightWallReferenceDistance) < 0.001)
            {
                lightWallReferenceDistance = Mathf.Abs(myTransform.position.y - referenceObject.transform.position.y);
            }
        }

        log.DebugFormat("Pivot-WallReferenceDistance = {0}", pivotReferenceDistance);

        if (spawnSound != null && SoundManager.Instance != null)
        {
            SoundManager.Instance.PlayEffect(spawnSound);
        }

        // Enabling here lets Update run from the first frame; Start then calls StartEngine for the
        // same flag.
        if (cycleParameters.startImmediately)
        {
            enabled = true;
        }
    }

    private void Start()
    {
        if (cycleParameters.startImmediately)
        {
            StartEngine();
        }

		// Cycles not controlled by the user get a pitch between 0.97 and 1.03, so several AI
		// engines do not sound the same.
		if (!cycleParameters.PlayerData.IsUserControlled) {
			engineSound.pitch = Random.Range(0.97f, 1.03f);
		}

        // Stores the model's resting local rotation; strafe stops and finished turns reset both
        // model levels of detail to this value.
        modelLocalRotationBeforeTurn = cycleParameters.cycleModelHi.transform.localRotation;
    }

    /// <summary>
    /// Marks the player alive, resets the speed to the power-up handler's standard value, starts
    /// the engine sound and enables the component.
    /// </summary>
    public void StartEngine()
    {
        cycleParameters.PlayerData.IsAlive = true;
        cycleParameters.PlayerData.Stats.PlayTimeAdded = false;
        cycleParameters.ToggleSaviorParticles(powerUpHandler.IsSaviorMode);
        currentVelocity = powerUpHandler.StandardGameVelocity;

        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.PlayEffect(engineSound);
        }

        enabled = true;

        bool tutorialMode = GUIMainConfig.Instance.selectedGameType == GUIMainConfig.GameType.Tutorial;
        if (! CameraManager.Instance.UseMobileCam)
        {
            CameraManager.Instance.CameraMainFollowSide.ActivateSaviorLight(tutorialMode);
        }

        // The falling check only runs offline, on a standalone server, or for the local player's
        // own cycle; other networked cycles take their falls from the server.
        if (!NetworkManager.Instance.IsNetworkActive || NetworkManager.Instance.IsStandaloneServer ||
            cycleParameters.PlayerData.Equals(GameManager.Instance.PlayerSelfData))
        {
            StartCoroutine(CheckIsFalling());
        }
    }

    /// <summary>
    /// Zeroing all three velocities halts motion at once. Disabling the component stops Update and
    /// makes the CheckIsFalling loop exit at its next condition check.
    /// </summary>
    public void MakeInactive()
    {
        currentVelocity = 0f;
        currentVelocityUp = 0f;
        currentVelocitySide = 0f;

        SoundManager.Instance.Stop(engineSound);

        enabled = false;
    }

    [RPC]
    public void RPCMakeInactive()
    {
        MakeInactive();
    }

    /// <summary>
    /// Turn taps are read only for a user-controlled cycle that is not being forced by the AI;
    /// movement runs for every cycle.
    /// </summary>
    private void Update()
    {
        if (cycleParameters.PlayerData.IsUserControlled && !forceAITurn)
        {
            StoreLastTurnKey();
            powerUpHandler.CheckPowerUpKeys();
        }
        UpdateRoutine(false);
    }

    /// <summary>
    /// The order of work in each pass is: savior colours, the ignore gate, the pending turn,
    /// movement, network smoothing, the jump, the indicator, controller input, the queued turn, and
    /// finally wall growth or wall creation.
    /// </summary>
    private void UpdateRoutine(bool isFixedUpdate)
    {
        if (powerUpHandler.IsSaviorMode)
        {
            if (NetworkManager.Instance == null || !NetworkManager.Instance.IsStandaloneServer)
            {
                cycleParameters.CycleSaviorColors();
            }
        }

        // While the server is resolving a turn started remotely, the cycle is frozen entirely
        // until RPCFinishTurn or RPCServerHasDeniedCrash lowers the counter.
        if (IgnoreLocalMotion > 0)
        {
            log.Debug("Ignoring local motion!");
            return;
        }

        // An active delayed turn sets the position by interpolation this frame, so the normal
        // translation below is skipped so the cycle is not moved twice.
        if (HandlePendingTurnCommand())
        {
            return;
        }

        ////////////////////////////////////////////////////////////////////
        //
        // Apply Velocity
        //
        ////////////////////////////////////////////////////////////////////

        float deltaTime = 0;
        // The group's TimeManager supplies the delta time when available, so time-scale effects
        // slow the cycle too; Time.deltaTime is the fallback.
        if (cycleParameters.PlayerData != null && cycleParameters.PlayerData.GameGroup != null)
        {
            deltaTime = cycleParameters.PlayerData.GameGroup.TimeManager.DeltaTime;
        }
        else
        {
            deltaTime = Time.deltaTime;
        }

        needsTurnUpdate = needsInitialization;

        float deltaPos = currentVelocity * deltaTime;
        float deltaPosUp = currentVelocityUp * deltaTime;
        float deltaPosSide = currentVelocitySide * deltaTime;
        // During a manual jump the vertical displacement is suppressed and the vertical speed is
        // zeroed, so HandleJump below receives 0.
        if (powerUpHandler.IsJumpingManually)
        {
            deltaPosUp = 0;
            currentVelocityUp = 0;
        }
        myTransform.Translate(deltaPosSide, deltaPosUp, deltaPos);

        // no server motion for A CLIENT
        if (NetworkManager.Instance != null && NetworkManager.Instance.IsNetworkActive &&
            !NetworkManager.Instance.IsStandaloneServer)
        {
            // The lerp factor is NetworkDamping times the delta time. For example, a damping of 5
            // at 0.02 seconds closes 10% of the gap to the server pose in this frame.
            if (myNetworkPosition != null)
            {
                myNetworkPosition.Translate(0, deltaPosUp, deltaPos);
                myTransform.position = Vector3.Lerp(myTransform.position, myNetworkPosition.position, NetworkManager.Instance.NetworkDamping * deltaTime);	
            }
        }

        powerUpHandler.HandleJump(deltaTime, ref currentVelocityUp);

        // no local visualization for a NetworkServer
        if (turnIndicator != null)
        {
            // The indicator is purely visual, so a standalone server skips it.
            if (NetworkManager.Instance == null || !NetworkManager.Instance.IsStandaloneServer)
            {
                HandleTurnIndicatorPositionUpdate(deltaTime);
            }
        }

        // Exactly one controller acts per frame: the player's taps, nothing for network- or
        // script-driven cycles, or the AI, which also covers forced AI turns for human players.
        if (cycleParameters.PlayerData.IsUserControlled && !forceAITurn)
        {
            CheckTurnKeys();
        }
        else if (cycleParameters.PlayerData.IsNetworkControlled ||
            cycleParameters.PlayerData.IsScriptControlled)
        {
            // do nothing
        }
        else
        {
            HandleAI();
        }

        // The queued position is applied first and the wall is forced to end there, so the old
        // segment stops exactly at the turn point before Turn rotates the cycle.
        if (queuedTurn != Direction.None)
        {
            if (queuedTurnPosition != Vector3.zero)
            {
                myTransform.position = queuedTurnPosition;
                queuedTurnPosition = Vector3.zero;
                UpdateWallSize(true);
            }
            Turn(queuedTurn);
            queuedTurn = Direction.None;
        }

        if (!needsTurnUpdate)
        {
            UpdateWallSize(false);
        }

        // Offline, a turn this frame (or a missing first wall) is finished here by closing the
        // wall and spawning a new one at the reference pose. On a network, SendTurnToNetwork
        // inside Turn already did this.
        if (needsTurnUpdate)
        {
            if (NetworkManager.Instance != null && NetworkManager.Instance.IsNetworkActive)
            {
            }
            else
            {
                RPCHandleTurn(referenceTransform.position, referenceTransform.rotation, true);
            }
        }
        else
        {
            UpdateWallSize(false);
        }
    }

    /// <summary>
    /// Predicts where the cycle will be once the turn delay has passed: forward v·t, sideways v·t,
    /// and for an automatic jump up (v − g·t/2)·t. For example, a speed of 20 with a 0.25 second
    /// delay gives 5 units ahead, and the indicator eases toward that local offset.
    /// </summary>
    private void HandleTurnIndicatorPositionUpdate(float deltaTime)
    {
        float turnDelay = powerUpHandler.TurnDelaySeconds;
        float deltaPos = currentVelocity * turnDelay;
        float deltaPosUp = 0;
        if (powerUpHandler.IsJumping && !powerUpHandler.IsJumpingManually)
        {
            deltaPosUp = (currentVelocityUp - PowerUpHandler.Gravity*(turnDelay/2))*turnDelay;
        }
        float deltaPosSide = currentVelocitySide*turnDelay;
        Vector3 turnPositionAdjustment = turnIndicator.localPosition;
        turnPositionAdjustment = Vector3.Lerp(turnPositionAdjustment,
            new Vector3(deltaPosSide, deltaPosUp, deltaPos), deltaTime*turnIndicatorDamping);

        turnIndicator.localPosition = turnPositionAdjustment;
    }

    /// <summary>
    /// Returns true when the head command controlled this frame, and false when the queue is empty
    /// or the head command's start time still lies in the future.
    /// </summary>
    private bool HandlePendingTurnCommand()
    {
        if( pendingTurnCommands.Count == 0 ) {
            return false;
        }
        TracerTurnCommand turnCommand = pendingTurnCommands.Peek();
        float cmdDeltaTime = Time.time - turnCommand.StartTime;
        if (cmdDeltaTime < 0) {
            return false;
        }
        
        // Input is still dispatched while a turn animates, so a new tap is scheduled behind the
        // current command instead of being lost.
        CheckTurnKeys();
        if (cmdDeltaTime > turnCommand.TurnDelaySeconds) {
            // finish the command that is in the queue
            myTransform.position = turnCommand.TurnPosition;
            if (turnCommand.Direction == Direction.Left ||
                turnCommand.Direction == Direction.Right ||
                turnCommand.Direction == Direction.Up ||
                turnCommand.Direction == Direction.Down ||
                turnCommand.Direction == Direction.TiltLeft ||
                turnCommand.Direction == Direction.TiltRight)
            {
                // A jumping cycle lays no wall, so the segment is only forced to the turn point on
                // the ground.
                if( ! PowerUpHandler.IsJumping ) {
                    UpdateWallSize(true);
                }
                // Both model levels of detail return to their resting local rotation, because the
                // world rotation was only borrowed for the animation and ApplyTurn now rotates the
                // cycle itself.
                cycleParameters.cycleModelHi.transform.localRotation = modelLocalRotationBeforeTurn;
                cycleParameters.cycleModelLo.transform.localRotation = modelLocalRotationBeforeTurn;
                ApplyTurn(turnCommand.Direction);
                RPCHandleTurn(referenceTransform.position, referenceTransform.rotation, true);
            } else if (turnCommand.Direction == Direction.StrafeLeftStart) {
                // update strafing ons speed
                currentVelocity -= powerUpHandler.strafeForwardDecrease;
                // Starting a strafe takes strafeForwardDecrease off the forward speed and adds
                // strafeSideSpeed to the left (negative) or right side.
                currentVelocitySide -= powerUpHandler.strafeSideSpeed;
            } else if (turnCommand.Direction == Direction.StrafeRightStart) {
                // update strafing ons speed
                currentVelocity -= powerUpHandler.strafeForwardDecrease;
                currentVelocitySide += powerUpHandler.strafeSideSpeed;
            } else if (turnCommand.Direction == Direction.StrafeLeftStop ||
                turnCommand.Direction == Direction.StrafeRightStop) {
                // Stopping a strafe adds the same forward decrease back, so a start followed by a
                // stop returns the forward speed to its earlier value.
                currentVelocitySide = 0;
                isStrafing = false;
                currentVelocity += powerUpHandler.strafeForwardDecrease;
                cycleParameters.cycleModelHi.transform.localRotation = modelLocalRotationBeforeTurn;
                cycleParameters.cycleModelLo.transform.localRotation = modelLocalRotationBeforeTurn;
                if (! PowerUpHandler.IsJumping) {
                    RPCHandleTurn(referenceTransform.position, referenceTransform.rotation, true);
                }
            }
            // immediately start next command
            Vector3 positionAtEndNow = GetPositionByTimeDiff(Time.time - turnCommand.EndTime);
            myTransform.position = positionAtEndNow;
            pendingTurnCommands.Dequeue();
            return true;
        }

        if (!turnCommand.IsActive) {
            // The first frame of a command computes the model's start and end rotations once;
            // later frames only interpolate between them.
            turnCommand.IsActive = true;
            if (turnCommand.Direction == Direction.Left ||
                turnCommand.Direction == Direction.Right ||
                turnCommand.Direction == Direction.Up ||
                turnCommand.Direction == Direction.Down ||
                turnCommand.Direction == Direction.TiltLeft ||
                turnCommand.Direction == Direction.TiltRight)
            {
                turnCommand.ModelRotationBeforeTurn = cycleParameters.cycleModelHi.transform.rotation;
                // apply turn results to end quaternion
                Quaternion rotationBackup = myTransform.rotation;
                // ApplyTurn rotates the cycle and changes rotationDirection. Both are backed up
                // and restored, so only the model's target world rotation is taken from this trial
                // turn.
                Direction rotationDirectionBackup = rotationDirection;
                ApplyTurn(turnCommand.Direction);
                turnCommand.ModelRotationAfterTurn = cycleParameters.cycleModelHi.transform.rotation;
                myTransform.rotation = rotationBackup;
                rotationDirection = rotationDirectionBackup;
            } else if (turnCommand.Direction == Direction.StrafeLeftStart || turnCommand.Direction == Direction.StrafeRightStart) {
                // apply turn results to end quaternion
                turnCommand.ModelRotationBeforeTurn = cycleParameters.cycleModelHi.transform.rotation;
                // The model banks around its z axis by strafeTurnDegrees, positive for left and
                // negative for right, and is restored straight after the target is read.
                cycleParameters.cycleModelHi.transform.Rotate(new Vector3(0, 0, turnCommand.Direction==Direction.StrafeLeftStart?powerUpHandler.strafeTurnDegrees:-powerUpHandler.strafeTurnDegrees));
                turnCommand.ModelRotationAfterTurn = cycleParameters.cycleModelHi.transform.rotation;
                cycleParameters.cycleModelHi.transform.rotation = turnCommand.ModelRotationBeforeTurn;
                
                // A strafe start closes the current wall at the cycle and passes false for
                // createNewWall, so no segment grows while the strafe starts. The strafe stop
                // branch above then asks for a new wall when not jumping.
                UpdateWallSize(true);
                RPCHandleTurn(referenceTransform.position, referenceTransform.rotation, false);
            } else if ( turnCommand.Direction == Direction.StrafeLeftStop ||
                turnCommand.Direction == Direction.StrafeRightStop) {
                // apply turn results to end quaternion
                turnCommand.ModelRotationBeforeTurn = cycleParameters.cycleModelHi.transform.rotation;
                // A strafe stop animates the model back toward the resting local rotation stored
                // in modelLocalRotationBeforeTurn.
                cycleParameters.cycleModelHi.transform.localRotation = modelLocalRotationBeforeTurn;
                turnCommand.ModelRotationAfterTurn = cycleParameters.cycleModelHi.transform.rotation;
                cycleParameters.cycleModelHi.transform.rotation = turnCommand.ModelRotationBeforeTurn;
            }
        }

        // The fraction lies between 0 and 1 here, because elapsed times past the delay were
        // handled above. For example, 0.1 seconds into a 0.25 second turn gives 40% of the
        // rotation.
        Quaternion lerpedRotation = Quaternion.Lerp(turnCommand.ModelRotationBeforeTurn, turnCommand.ModelRotationAfterTurn, cmdDeltaTime / turnCommand.TurnDelaySeconds);
        cycleParameters.cycleModelHi.transform.rotation = lerpedRotation;
        cycleParameters.cycleModelLo.transform.rotation = lerpedRotation;
        // Position follows a straight lerp from StartPosition to TurnPosition rather than the
        // velocity, so the turn lands exactly on the predicted point.
        Vector3 lerpedPosition = Vector3.Lerp(turnCommand.StartPosition, turnCommand.TurnPosition, cmdDeltaTime / turnCommand.TurnDelaySeconds);
        myTransform.position = lerpedPosition;
        UpdateWallSize(false);

        if( turnIndicator != null ) {
            // Pins the indicator to the point where the turn will happen for the rest of the
            // animation.
            turnIndicator.position = turnCommand.TurnPosition;
        }
        return true;
    }

    /// <summary>
    /// Does nothing without a CycleAI component, but forceAITurn is still cleared, so a forced turn
    /// request lasts at most one call.
    /// </summary>
    private void HandleAI()
    {
        if (myCycleAI != null)
        {
            if (forceAITurn)
            {
                myCycleAI.ForceAITurn(this);
            }
            else
            {
                myCycleAI.HandleAI(this);
            }
        }
        forceAITurn = false;
    }

    /// <summary>
    /// Both cooldowns must have passed: the start cooldown since the last strafe start, and the end
    /// cooldown plus the turn delay since the last strafe stop. For example, 0.05 + 0.25 means 0.3
    /// seconds after a stop.
    /// </summary>
    private bool IsStrafingAvailable
    {
        get
        {
            return Time.realtimeSinceStartup - lastStrafeStart > strafeStartCoolDown &&
                (Time.realtimeSinceStartup - lastStrafeEnd > strafeEndCoolDown + powerUpHandler.turnDelaySeconds);
        }
    }

    /// <summary>
    /// Turns the input manager's last tap into lastTurnDirection and then clears the taps, so each
    /// tap is taken once and only the most recent one counts.
    /// </summary>
    private void StoreLastTurnKey()
    {
        // When turns are blocked during a jump, the taps are thrown away rather than kept for the
        // landing.
        if (powerUpHandler.IsJumping && powerUpHandler.BlockTurnsWhileJumping)
        {
            InputManager.Instance.ClearTurnTaps();
            return;
        }

        // A strafe may start only on the ground, when strafes are not blocked, when the cooldowns
        // have passed and when no strafe is running; a refused start is only logged.
        if (InputManager.Instance.LastTurnTap == Direction.StrafeLeftStart && !powerUpHandler.IsJumping && !powerUpHandler.BlockStrafeTurns) {
            if (IsStrafingAvailable && ! isStrafing) {
                lastTurnDirection = Direction.StrafeLeftStart;
                isStrafing = true;
                lastStrafeStart = Time.realtimeSinceStartup;
            } else if (isStrafing) {
                log.Warn("Still strafing!!!");
            } else if (!IsStrafingAvailable) {
                log.Warn("Stafing cooldown not over!");
            }
        } else if (InputManager.Instance.LastTurnTap == Direction.StrafeRightStart && !powerUpHandler.IsJumping && !powerUpHandler.BlockStrafeTurns) {
            if (IsStrafingAvailable && ! isStrafing) {
                lastTurnDirection = Direction.StrafeRightStart;
                isStrafing = true;
                lastStrafeStart = Time.realtimeSinceStartup;
            } else if (isStrafing) {
                log.Warn("Still strafing!!!");
            } else if (!IsStrafingAvailable) {
                log.Warn("Stafing cooldown not over!");
            }
        } else if (isStrafing && InputManager.Instance.LastTurnTap == Direction.StrafeLeftStop && !powerUpHandler.BlockStrafeTurns) {
            lastTurnDirection = Direction.StrafeLeftStop;
            isStrafing = false;
            lastStrafeEnd = Time.realtimeSinceStartup; 
        } else if (isStrafing && InputManager.Instance.LastTurnTap == Direction.StrafeRightStop && !powerUpHandler.BlockStrafeTurns) {
            lastTurnDirection = Direction.StrafeRightStop;
            isStrafing = false;
            lastStrafeEnd = Time.realtimeSinceStartup; 
        } else if (!isStrafing && InputManager.Instance.LastTurnTap == Direction.Left) {
            // Left and right are ignored while strafing. While jumping they are kept unless shift
            // is held on a device without a keypad and tilt turns are allowed.
            if (!powerUpHandler.IsJumping || powerUpHandler.BlockTiltTurns ||
                !RenraVelInputManager.InputShiftKey || InputManager.Instance.KeypadAvailable) {
                lastTurnDirection = Direction.Left;
            }
        } else if (!isStrafing && InputManager.Instance.LastTurnTap == Direction.Right) {
            if (!powerUpHandler.IsJumping || powerUpHandler.BlockTiltTurns ||
                !RenraVelInputManager.InputShiftKey || InputManager.Instance.KeypadAvailable) {
                lastTurnDirection = Direction.Right;
            }
        } else if (powerUpHandler.IsJumping) {
            if (InputManager.Instance.LastTurnTap == Direction.Up && (!powerUpHandler.BlockUpTurns)) {
                lastTurnDirection = Direction.Up;            
            } else if (InputManager.Instance.LastTurnTap == Direction.Down  && (!powerUpHandler.BlockDownTurns)) {
                lastTurnDirection = Direction.Down;
            } else if (!powerUpHandler.BlockTiltTurns) {
                if (InputManager.Instance.LastTurnTap == Direction.TiltLeft) {
                    lastTurnDirection = Direction.TiltLeft;
                } else if (InputManager.Instance.LastTurnTap == Direction.TiltRight) {
                    lastTurnDirection = Direction.TiltRight;
                }
            }
        }
        
        InputManager.Instance.ClearTurnTaps();
    }

    /// <summary>
    /// Runs the stored direction once and resets it to None, so the same tap never turns the cycle
    /// twice.
    /// </summary>
    private void CheckTurnKeys()
    {
        if (lastTurnDirection == Direction.None) {
            return;
        }
        if (lastTurnDirection == Direction.Left) {
            TurnLeft();
        } else if (lastTurnDirection == Direction.Right) {
            TurnRight();
        } else if (lastTurnDirection == Direction.StrafeLeftStart || lastTurnDirection == Direction.StrafeLeftStop) {
            StrafeLeft(lastTurnDirection == Direction.StrafeLeftStart);
        } else if (lastTurnDirection == Direction.StrafeRightStart || lastTurnDirection == Direction.StrafeRightStop) {
            StrafeRight(lastTurnDirection == Direction.StrafeRightStart);
        } else if (lastTurnDirection == Direction.Up) {
            TurnUp();
        } else if (lastTurnDirection == Direction.Down) {
            TurnDown();
        } else if (lastTurnDirection == Direction.TiltLeft) {
            TiltLeft();
        } else if (lastTurnDirection == Direction.TiltRight) {
            TiltRight();
        }
        lastTurnDirection = Direction.None;
    }

    public bool DeactivateIsFallingChecks
    {
        set { deactivateIsFallingChecks = value; }
    }

    /// <summary>
    /// A coroutine that loops while the component is enabled. A fall is only committed after four
    /// positive checks in a row: one after the 0.2 second wait and three more at the ends of the
    /// following frames.
    /// </summary>
    public IEnumerator CheckIsFalling()
    {
        while (enabled)
        {
            if (deactivateIsFallingChecks)
            {
                yield return new WaitForSeconds(0.1f);
            }
            else
            {
                yield return new WaitForSeconds(0.2f);
                if (powerUpHandler.CheckIsFalling(false))
                {
                    bool doFall = true;
                    for (int i = 0; i < 3; i++)
                    {
                        yield return new WaitForEndOfFrame();
                        doFall &= powerUpHandler.CheckIsFalling(false);
                    }
                    if (doFall)
                    {
                        powerUpHandler.CheckIsFalling(true);
                    }
                }
            }
        }
    }

    [RPC]
    public void RPCHandlePosUpdate(Vector3 pos, bool isJumping, NetworkMessageInfo info)
    {
        // Server positions are dropped while any ignore counter is nonzero or just after a change
        // of plane, because a local turn or crash check owns the pose then.
        if (IgnoreServerMessages == 0 && IgnoreLocalMotion == 0 && IgnoreServerMotion == 0 &&
            !cycleCollisions.WasInPlaneTransition)
        {
            // The server reports that the cycle is on the ground while it still jumps locally, so
            // the landing is triggered here first.
            if (powerUpHandler.IsJumping && !isJumping)
            {
                powerUpHandler.RPCJumpLanded(pos, 0);
            }
                
            // The latency is scaled by the group's time scale, so extrapolation matches slowed
            // time. For example, a 0.1 second latency at a time scale of 0.5 extrapolates 0.05
            // seconds.
            double timeDiff = NetworkManager.TimeDiff(info, "RPCHandlePosUpdate") * GameGroup.TimeManager.TimeScale;
            lastTimeDelta = timeDiff;
            // The checked result, not the raw server vector, becomes the base position that is
            // then extrapolated forward.
            pos = NetworkManager.CheckVectorDist(pos, myTransform.position, "RPCHandlePosUpdate");
            myTransform.position = pos;

            // Moves from the server position along the current heading by the latency. For
            // example, a speed of 20 and 0.1 seconds places the cycle 2 units ahead.
            myTransform.position = GetPositionByTimeDiff(timeDiff);

            UpdateWallSize(false);

            log.DebugFormat("RPCHandlePosUpdate(): Received position {0} of {1} after {2}, interpolated with to {3}", pos, name, timeDiff.ToString("0.###", CultureInfo.InvariantCulture), myTransform.position);
        }
        else
        {
            log.DebugFormat("RPCHandlePosUpdate(): IGNORED position {0} for {1}", pos, name);
        }
    }

    /// <summary>
    /// Like RPCHandlePosUpdate, but it also adopts the server's speeds and gravity. During a manual
    /// jump the local vertical values are kept.
    /// </summary>
    [RPC]
    public void RPCHandlePosUpdateJump(Vector3 pos, float networkCurrentVelocity, float networkCurrentVelocityUp, float networkGravity, 
        NetworkMessageInfo info)
    {
        if(IgnoreServerMessages == 0 && IgnoreLocalMotion == 0 && IgnoreServerMotion == 0 &&
            !cycleCollisions.WasInPlaneTransition)
        {
            double timeDiff = NetworkManager.TimeDiff(info, "RPCHandlePosUpdateJump") * GameGroup.TimeManager.TimeScale;
            lastTimeDelta = timeDiff;
            
            currentVelocity = networkCurrentVelocity;
            if (!powerUpHandler.IsJumpingManually)
            {
                currentVelocityUp = networkCurrentVelocityUp;
                powerUpHandler.Gravity = networkGravity;
            }

            pos = NetworkManager.CheckVectorDist(pos, myTransform.position, "RPCHandlePosUpdateJump");
            myTransform.position = pos;

            myTransform.position = GetPositionByTimeDiff(timeDiff);

            if (!powerUpHandler.IsJumpingManually)
            {
                // After the position is extrapolated, the vertical speed is brought to the same
                // moment. For example, 10 − 20 × 0.1 = 8.
                currentVelocityUp -= (float)(powerUpHandler.Gravity*timeDiff);
            }
            
            log.DebugFormat("RPCHandlePosUpdateJump(): Received position {0} of {1} after {2}, interpolated with to {3}", pos, name, timeDiff.ToString("0.###", CultureInfo.InvariantCulture), myTransform.position);
        }
        else
        {
            log.DebugFormat("RPCHandlePosUpdateJump(): IGNORED position {0} for {1}", pos, name);
        }
    }

    /// <summary>
    /// Only the last call before the next UpdateRoutine survives, because each call overwrites
    /// queuedTurn.
    /// </summary>
    public void QueueTurn(Direction direction)
    {
        queuedTurn = direction;
    }

    public void QueueTurn(Direction direction, Vector3 position)
    {
        QueueTurn(direction);
        queuedTurnPosition = position;
    }

    /// <summary>
    /// With immediateTurns on, the turn happens this frame; otherwise it is queued and animated
    /// over TurnDelaySeconds.
    /// </summary>
    public void TurnRight()
    {
        if (PowerUpHandler.immediateTurns)
        {
            Turn(Direction.Right);
        }
        else
        {
            ScheduleDelayedTurn(Direction.Right);
        }
    }

    public void TurnLeft()
    {
        if (PowerUpHandler.immediateTurns)
        {
            Turn(Direction.Left);
        }
        else
        {
            ScheduleDelayedTurn(Direction.Left);
        }
    }

    public void StrafeRight(bool start)
    {
        // Strafes are always delayed, whatever the immediateTurns setting.
        ScheduleDelayedTurn(start ? Direction.StrafeRightStart : Direction.StrafeRightStop);
    }
    public void StrafeLeft(bool start)
    {
        ScheduleDelayedTurn(start ? Direction.StrafeLeftStart : Direction.StrafeLeftStop);
    }
    private void TiltRight()
    {
        if (PowerUpHandler.immediateTurns)
        {
            Turn(Direction.TiltRight);
        }
        else
        {
            ScheduleDelayedTurn(Direction.TiltRight);
        }
    }

    private void TiltLeft()
    {
        if (PowerUpHandler.immediateTurns)
        {
            Turn(Direction.TiltLeft);
        }
        else
        {
            ScheduleDelayedTurn(Direction.TiltLeft);
        }
    }

    private void TurnUp()
    {
        if (PowerUpHandler.immediateTurns)
        {
            Turn(Direction.Up);
        }
        else
        {
            ScheduleDelayedTurn(Direction.Up);
        }
    }

    private void TurnDown()
    {
        if (PowerUpHandler.immediateTurns)
        {
            Turn(Direction.Down);
        }
        else
        {
            ScheduleDelayedTurn(Direction.Down);
        }
    }

    /// <summary>
    /// Builds a command that moves the cycle from a start point to a predicted turn point over
    /// TurnDelaySeconds. A strafe or an empty queue predicts straight ahead from the current pose;
    /// otherwise the prediction continues from the last queued turn.
    /// </summary>
    public void ScheduleDelayedTurn(Direction direction)
    {
        float powerUpTurnDelay = PowerUpHandler.TurnDelaySeconds;
        TracerTurnCommand turnCommand = null;
        if (pendingTurnCommands.Count == 0 ||
            direction == Direction.StrafeLeftStart || direction == Direction.StrafeLeftStop ||
            direction == Direction.StrafeRightStart || direction == Direction.StrafeRightStop
            ) {
          // calculate current start position imagining that we move linearly
          Vector3 turnPosition = GetPositionByTimeDiff(powerUpTurnDelay);
          // The turn point is where the cycle would be after the delay without turning, for
          // example 5 units ahead at a speed of 20 with a 0.25 second delay.
          turnCommand = new TracerTurnCommand(transform.position, turnPosition, 
              Time.time, Time.time + powerUpTurnDelay, powerUpTurnDelay, direction);
        } else {
            // The cycle's pose and rotationDirection are saved, because the loop below temporarily
            // rotates and moves the live transform to simulate the queued turns.
            Vector3 oldPosition = myTransform.position;
            Quaternion oldRotation = myTransform.rotation;
            Direction oldRotationDirection = rotationDirection;
            // Only the rotations of the queued turns are applied; ApplyTurn creates no walls and
            // sends nothing.
            foreach( TracerTurnCommand cmd in pendingTurnCommands.QueueOrderedList) {
                ApplyTurn(cmd.Direction);
            }
            TracerTurnCommand lastTurnCommand = pendingTurnCommands.PeekLastInLine();
            myTransform.position = lastTurnCommand.TurnPosition;
            Vector3 oldPositionTurnEnd = myTransform.position;
            // The prediction covers the time between the last queued turn ending and this one
            // ending. For example, a last EndTime at now + 0.1 with a 0.25 second delay predicts
            // 0.15 seconds past that turn point, along the heading after all queued turns.
            Vector3 newPositionAtTurnEnd = GetPositionByTimeDiff(Time.time + powerUpTurnDelay - lastTurnCommand.EndTime);
            turnCommand = new TracerTurnCommand(oldPositionTurnEnd, newPositionAtTurnEnd, 
                Time.time, Time.time + powerUpTurnDelay, powerUpTurnDelay, direction);
            rotationDirection = oldRotationDirection;
            myTransform.position = oldPosition;
            myTransform.rotation = oldRotation;            
        }
        
        pendingTurnCommands.Enqueue(turnCommand);
        // On a network the server is sent the whole command. RPCReceiveDelayedTurn is the handler
        // with the same arguments plus serverTimeDelta.
        if (NetworkManager.Instance != null && NetworkManager.Instance.IsNetworkActive)
        {
            networkView.RPC("RPCReceiveDelayedTurnServer", RPCMode.Server, turnCommand.SequenceNumber,
                turnCommand.StartPosition, turnCommand.TurnPosition, turnCommand.StartTime, turnCommand.EndTime, 
                turnCommand.TurnDelaySeconds, (int)turnCommand.Direction);
        }
    }

    
    /// <summary>
    /// The RPC target named by ScheduleDelayedTurn for RPCMode.Server; its body is empty on this
    /// side.
    /// </summary>
    [RPC]
    public void RPCReceiveDelayedTurnServer(int sequenceNumber, Vector3 startPosition, Vector3 turnPosition, float startTime, float endTime, float turnDelaySeconds, int directionInt, NetworkMessageInfo info)
    {
    }
    
    /// <summary>
    /// Queues a turn announced by the server. The start and end times are rebuilt from local time
    /// minus the latency and serverTimeDelta, and the delay comes from the local power-up handler
    /// instead of the sent values.
    /// </summary>
    [RPC]
    public void RPCReceiveDelayedTurn(int sequenceNumber, Vector3 startPosition, Vector3 turnPosition, float startTime, 
        float endTime, float turnDelaySeconds, int directionInt, float serverTimeDelta, NetworkMessageInfo info)
    {
        double diffToNow = NetworkManager.TimeDiff(info, "RPCReceiveDelayedTurn") + serverTimeDelta;
        Direction direction = (Direction) directionInt;
        turnDelaySeconds = powerUpHandler.TurnDelaySeconds;
        // For example, at a local time of 12.0 with a total lag of 0.08 and a delay of 0.25, the
        // command starts at 11.92 and ends at 12.17.
        startTime = (float)(Time.time - diffToNow);
        endTime = startTime + turnDelaySeconds;
        TracerTurnCommand turnCommand = new TracerTurnCommand(sequenceNumber, startPosition, turnPosition, startTime, endTime, turnDelaySeconds, direction);
        pendingTurnCommands.Enqueue(turnCommand);
    }
    
    /// <summary>
    /// Returns a prediction without moving anything, using the current heading and speeds. The
    /// vertical term is kinematic and only applies during an automatic jump, and a negative
    /// timeDiff extrapolates backwards.
    /// </summary>
    public Vector3 GetPositionByTimeDiff(double timeDiff)
    {
        float deltaPos = (float)(currentVelocity*timeDiff);
        float deltaPosUp = 0;
        float deltaPosSide = (float)(currentVelocitySide*timeDiff);
        if (powerUpHandler.IsJumping && !powerUpHandler.IsJumpingManually)
        {
            deltaPosUp =
                (float)((currentVelocityUp - PowerUpHandler.Gravity*(timeDiff/2))*timeDiff);
        }
        Vector3 newPosition = transform.position + transform.up*deltaPosUp + transform.forward*deltaPos + transform.right *deltaPosSide;
        return newPosition;
    }

    /// <summary>
    /// Only raises the flag; the turn itself happens in the next HandleAI call.
    /// </summary>
    public void TurnAway()
    {
        forceAITurn = true;
    }

    /// <summary>
    /// Turns the cycle at once. Yaw and tilt first close the wall at the cycle via StartTurn and
    /// then rotate; Down pitches forward and steps 1 unit ahead; Up goes through HandleUpTurn. The
    /// new wall is then made through the network or by the offline path in UpdateRoutine.
    /// </summary>
    public void Turn(Direction direction)
    {
        if (!CheckTurnAllowed(direction))
        {
            return;
        }

        if (Mathf.Abs((int)direction) < 2)
        {
            StartTurn(direction);
            rotationDirection = direction;
            // For example, Right (-1) gives a +90 degree yaw and Left (1) a -90 degree yaw.
            myTransform.Rotate(0, -(int)direction * 90, 0);
        }
        else if( direction==Direction.TiltLeft || direction==Direction.TiltRight) {
            StartTurn(direction);
            // A tilt rolls the cycle 90 degrees around its forward axis, and the roll is recorded
            // as the matching yaw direction.
            rotationDirection = direction==Direction.TiltLeft?Direction.Left:Direction.Right;
            myTransform.Rotate(0, 0, direction==Direction.TiltLeft?90:-90);
        }
        else if (direction == Direction.Down)
        {
            StartTurn(direction);
            myTransform.Rotate(90, 0, 0);
            myTransform.Translate(0, 0, 1);		
        } 
        else if (direction == Direction.Up)
        {
            if( ! HandleUpTurn(true) ) {
                return;
            }
        }

        // share direction with network
        if (NetworkManager.Instance != null && NetworkManager.Instance.IsNetworkActive)
        {
            // Networked turns create their wall through SendTurnToNetwork, so the offline wall
            // path in UpdateRoutine is switched off for this frame.
            needsTurnUpdate = false;
            SendTurnToNetwork(direction);
        }
        else
        {
            needsTurnUpdate = true;
        }
    }
    
    /// <summary>
    /// On the ground, the cycle is stepped 2 units forward so the forced wall update reaches past
    /// the edge, then stepped back. A server or an offline game handles the turn bookkeeping
    /// itself, and both then request the wall network IDs.
    /// </summary>
    public void HandleFullUpTurn() {
        if (!PowerUpHandler.IsJumping)
        {
            transform.Translate(0, 0, 2);
            UpdateWallSize(true);
            transform.Translate(0, 0, -2);
        }
        bool manageTurn = NetworkManager.Instance == null || NetworkManager.Instance.IsStandaloneServer;
        if( HandleUpTurn(manageTurn)) {
            RPCHandleTurn(referenceTransform.position, referenceTransform.rotation, true);
            if (!PowerUpHandler.IsJumping) {
                if (NetworkManager.Instance == null || NetworkManager.Instance.IsStandaloneServer ||
                    !NetworkManager.Instance.IsNetworkActive) {
                    AfterWallInstantiation();
                }
            }
        }
    }

    /// <summary>
    /// On the ground, the cycle probes the climb: it pitches up, moves 3 units along its new
    /// forward axis and casts a ray along its negative up axis. A hit closer than 4 units moves it
    /// down by the hit distance, and the -3 and +90 steps then undo the probe, leaving only that
    /// snap. Jumping cycles skip the probe; in both cases the final -90 pitch and 1 unit step make
    /// the climb.
    /// </summary>
    private bool HandleUpTurn(bool manageTurn)
    {
        if (!powerUpHandler.IsJumping)
        {
            myTransform.Rotate(-90, 0, 0);
            myTransform.Translate(0, 0, 3);
            RaycastHit hit;
            if (Physics.Raycast(myTransform.position, -myTransform.up, out hit) && hit.distance < 4)
            {
                myTransform.Translate(0, -hit.distance, 0);
                log.DebugFormat("Translated down: {0}, hitting: {1}", hit.distance, hit.collider.gameObject.name);
			}
			else
			{
                // When the probe misses, the cycle undoes the probe, asks CycleAI for a yaw
                // direction, turns that way and probes again without casting, so the common undo
                // below stays balanced.
                string errorString = String.Format("Problem with {0} ({2}), {1} - ignoring turn starting AI control", 
                    gameObject.name, myTransform.position, cycleParameters.PlayerData);
                if (hit.collider != null && hit.collider.gameObject != null)
                {
                    errorString += String.Format(" - distance: {0}, object: {1}",
                        hit.distance, hit.collider.gameObject.name);
                }
                log.Fatal(errorString);
				myTransform.Translate(0, 0, -3);
				myTransform.Rotate(90, 0, 0);
				Direction requiredDirection = CycleAI.GetRequiredUpTurnDirection();
				if (requiredDirection == Direction.None)
				{
					log.FatalFormat("DAMN! Can't figure out where to turn, this will result in a bug :-( ({0}, {1})", gameObject.name, cycleParameters.PlayerData);
				}
				
		        // The plane-transition flag is cleared and the wall is updated before the fallback
		        // turn is applied.
		        cycleCollisions.IsInPlaneTransition = false;
				UpdateWallSize(false);
			    ApplyTurn(requiredDirection);
				myTransform.Rotate(-90, 0, 0);
				myTransform.Translate(0, 0, 3);
            }
            myTransform.Translate(0, 0, -3);
            myTransform.Rotate(90, 0, 0);
            if (manageTurn) {
                StartTurn(Direction.Up);
            }
        }
        
        myTransform.Rotate(-90, 0, 0);
        myTransform.Translate(0, 0, 1);
        return true;
    }

    /// <summary>
    /// The wall is forced to end at the cycle. A networked client then ignores server messages
    /// until RPCServerHasFinishedTurn and sends its absolute position to the server.
    /// </summary>
    public void StartTurn(Direction direction)
    {
        UpdateWallSize(true);
        if (NetworkManager.Instance != null && NetworkManager.Instance.IsNetworkActive && !NetworkManager.Instance.IsStandaloneServer)
        {
            IgnoreServerMessages += 1;

            Vector3 posAbs = myTransform.position;
            log.DebugFormat("StartTurn(): Sending absolut position {0} of {1}", posAbs, name);
            networkView.RPC("RPCStartNetworkTurnServer", RPCMode.Server, posAbs, (int)direction);
        }
    }
    
    /// <summary>
    /// The order matters: the new wall is created locally at the reference pose, then the server
    /// receives the rotation, is asked for the wall's network IDs, and finally receives the end
    /// pose.
    /// </summary>
    public void SendTurnToNetwork(Direction direction)
    {
        RPCHandleTurn(referenceTransform.position, referenceTransform.rotation, true);
        networkView.RPC("RPCTurnServer", RPCMode.Server, (int)direction, transform.rotation);
        AfterWallInstantiation();
        networkView.RPC("RPCFinishTurnServer", RPCMode.Server, (int)direction, myTransform.position, myTransform.rotation);
        if (myNetworkPosition != null)
        {
            myNetworkPosition.rotation = myTransform.rotation;
        }
    }

    /// <summary>
    /// On the ground, Left and Right are always allowed and strafes are allowed unless blocked; Up,
    /// Down and tilt are refused. In the air, everything is refused when turns are blocked while
    /// jumping; otherwise Left and Right pass, Up, Down and tilt pass unless individually blocked,
    /// and strafes are refused. None is always refused.
    /// </summary>
    public bool CheckTurnAllowed(Direction direction)
    {
        if (this.powerUpHandler.IsJumping)
        {
            if (this.powerUpHandler.BlockTurnsWhileJumping)
            {
                return false;
            }

            if (direction == Direction.Left || direction == Direction.Right
                ||
                (direction == Direction.TiltLeft || direction == Direction.TiltRight) && (!this.powerUpHandler.BlockTiltTurns)
                 ||
                direction == Direction.Up && (!this.powerUpHandler.BlockUpTurns)
                 ||
                direction == Direction.Down && (!this.powerUpHandler.BlockDownTurns)
                 )
            {
                return true;
            }

            return false;
        }
        else if (this.powerUpHandler.BlockStrafeTurns) {
            return (direction == Direction.Left || direction == Direction.Right);
        } else {
            return (direction == Direction.Left || direction == Direction.Right ||
                direction == Direction.StrafeLeftStart || direction == Direction.StrafeLeftStop ||
                direction == Direction.StrafeRightStart || direction == Direction.StrafeRightStop);
        }
    }

    /// <summary>
    /// The RPC target named by StartTurn for RPCMode.Server; its body is empty on this side.
    /// </summary>
    [RPC]
    public void RPCStartNetworkTurnServer(Vector3 posAbs, int direction, NetworkMessageInfo info)
    {
    }

    /// <summary>
    /// Snaps a cycle to the server's turn position and freezes its local motion until RPCFinishTurn
    /// lowers IgnoreLocalMotion again. A cycle waiting on its own turn reply drops the message.
    /// </summary>
    [RPC]
    public void RPCStartNetworkTurn(Vector3 posAbs)
    {
        if (IgnoreServerMessages == 0)
        {
            IgnoreLocalMotion += 1;
            posAbs = NetworkManager.CheckVectorDist(posAbs, myTransform.position, "RPCStartNetworkTurn");
            myTransform.position = posAbs;
            log.DebugFormat("Received absolute position {0} of {1}", posAbs, name);

            UpdateWallSize(true);
        }
        else
        {
            log.WarnFormat("Ignoring RPCStartNetworkTurn({0})", posAbs);
        }
    }

    /// <summary>
    /// Only sends the request when a wall exists and the network is active; the server's answer
    /// arrives as RPCAfterWallInstantiation.
    /// </summary>
    public void AfterWallInstantiation()
    {
        if (currentWallObject == null)
        {
            log.WarnFormat("Had called AfterWallInstantiation with currentWall being null ({0})", gameObject.name);
            return;
        }
        
        if (NetworkManager.Instance != null && NetworkManager.Instance.IsNetworkActive)
        {
            networkView.RPC("RPCAfterWallInstantiationServer", RPCMode.Server);
        }
    }

    [RPC]
    public void RPCAfterWallInstantiationServer(NetworkMessageInfo info)
    {
    }

    /// <summary>
    /// Gives the newest wall and joint the view IDs allocated by the server and places them in the
    /// level's network group; both objects must exist at this point.
    /// </summary>
    [RPC]
    public void RPCAfterWallInstantiation(NetworkViewID wallViewID, NetworkViewID wallJointViewID)
    {
        currentWallObject.networkView.viewID = wallViewID;
        currentWallObject.networkView.group = GameGroup.NetworkGroupInLevel;
        currentWallJointObject.networkView.viewID = wallJointViewID;
        currentWallJointObject.networkView.group = GameGroup.NetworkGroupInLevel;
    }    
    
    [RPC]
    public void RPCTurnServer(int direction, Quaternion rotation, NetworkMessageInfo info)
    {
    }

    /// <summary>
    /// Applies a turn the server relays, unless the cycle is waiting on its own turn, and then
    /// closes the old wall and starts a new one.
    /// </summary>
    [RPC]
    public void RPCTurn(int directionInt, Quaternion rotation, NetworkMessageInfo info)
    {
        if (IgnoreServerMessages == 0)
        {
            Direction direction = (Direction)directionInt;

            ApplyTurn(direction);
            
            if (myNetworkPosition != null)
            {
                myNetworkPosition.rotation = rotation;
            }
            RPCHandleTurn(referenceTransform.position, referenceTransform.rotation, true);
        }
    }

    /// <summary>
    /// Only rotates the cycle and updates rotationDirection. Unlike Turn, it does not translate,
    /// touch walls or send RPCs, which is why ScheduleDelayedTurn can use it to simulate turns and
    /// then roll them back.
    /// </summary>
    private void ApplyTurn(Direction direction)
    {
        if (Mathf.Abs((int)direction) < 2)
        {
            myTransform.Rotate(0, -(int)direction * 90, 0);
            rotationDirection = direction;
        }
        else if (direction == Direction.TiltLeft || direction == Direction.TiltRight)
        {
            myTransform.Rotate(0, 0, direction==Direction.TiltLeft?90:-90);
            rotationDirection = direction==Direction.TiltLeft?Direction.Left:Direction.Right;
        } 
        else if (direction == Direction.Down) 
        {
            myTransform.Rotate(90, 0, 0);
        }
        else if (direction == Direction.Up)
        {
            myTransform.Rotate(-90, 0, 0);
        }
    }

    /// <summary>
    /// Sets the absolute position first and then runs the wall handling at the given reference
    /// pose. It is skipped while waiting on a turn reply or just after a change of plane.
    /// </summary>
    [RPC]
    public void RPCSetPositionAndTurn(Vector3 posReference, Quaternion rotReference, bool createNewWall, Vector3 posAbs)
    {
        if (IgnoreServerMessages == 0 && !cycleCollisions.WasInPlaneTransition)
        {
            posAbs = NetworkManager.CheckVectorDist(posAbs, myTransform.position, "RPCSetPositionAndTurn");
            myTransform.position = posAbs;
            RPCHandleTurn(posReference, rotReference, createNewWall);
        }
    }

    [RPC]
    public void RPCHandleTurn(Vector3 posReference, Quaternion rotReference, bool createNewWall)
    {
        // Disabling walls always wins over the caller's request for a new wall.
        createNewWall &= !disableWalls;
        log.DebugFormat("RPCHandleTurn(pos={0}, rot={1}, createNewWall={2})",
            posReference, rotReference.eulerAngles, createNewWall);
        if (NetworkManager.Instance != null && !NetworkManager.Instance.IsStandaloneServer)
        {
            if (SoundManager.Instance != null)
            {
                // so we have a desynced engine note
                AudioSource audioSource = referenceObject.GetComponent<AudioSource>();
                // Each turn plays the reference object's sound at a random pitch between 0.9 and
                // 1.1.
                audioSource.pitch = Random.Range(0.9f, 1.1f);
                SoundManager.Instance.PlayEffect(audioSource);
            }
        }

        // The finished wall starts its WallTimer and becomes the previous wall; the joint also
        // starts its timer.
        if (currentWallTimer != null)
        {
            currentWallTimer.StartTimer();
            previousWallTimer = currentWallTimer;
            currentWallTimer = null;
        }
        if (currentWallJointTimer != null) {
            currentWallJointTimer.StartTimer();
        }

        // Until a new wall is created, UpdateWallSize has nothing to stretch. A jump or
        // createNewWall = false leaves the cycle without a wall until a later turn.
        currentWallObject = null;
        hasJustTurned = true;
        cycleParameters.ShowWallTransition(false);
        if (createNewWall && !PowerUpHandler.IsJumping)
        {
            // Instantiate Wall and set position
            currentWallObject = (Transform)Instantiate(wallObject, posReference, rotReference);
            ConfigureCreatedWallObject();
            UpdateWallSize(false);
        }
    }

    [RPC]
    public void RPCFinishTurnServer(int direction, Vector3 position, Quaternion rotation, NetworkMessageInfo info)
    {
    }

    /// <summary>
    /// Places the cycle at the server's final pose, advanced by the latency plus serverTimeDelta.
    /// For example, a speed of 20 with 0.05 + 0.03 seconds gives 1.6 units forward. It also
    /// releases the freeze set in RPCStartNetworkTurn.
    /// </summary>
    [RPC]
    public void RPCFinishTurn(float serverTimeDelta, Vector3 position, Quaternion rotation, NetworkMessageInfo info)
    {
        double timeDiff = NetworkManager.TimeDiff(info, "RPCFinishTurn") * GameGroup.TimeManager.TimeScale + serverTimeDelta;
        lastTimeDelta = timeDiff;
        
        double deltaPosUp = currentVelocityUp*timeDiff;
        // During a manual jump the vertical speed is not used for the extrapolation.
        if (powerUpHandler.IsJumpingManually)
        {
            deltaPosUp = 0;
        }
        double deltaPosFwd = currentVelocity*timeDiff;
        double deltaPosSide = currentVelocitySide*timeDiff;

        position = NetworkManager.CheckVectorDist(position, myTransform.position, "RPCFinishTurn");
        myTransform.rotation = rotation;
        myTransform.position = position;
        myTransform.Translate((float)deltaPosSide, (float)deltaPosUp, (float)deltaPosFwd);
        
        if (myNetworkPosition != null)
        {
            myNetworkPosition.rotation = myTransform.rotation;
            myNetworkPosition.position = position;
            myNetworkPosition.Translate((float)deltaPosSide, (float)deltaPosUp, (float)deltaPosFwd);
        }

        IgnoreLocalMotion -= 1;
        UpdateWallSize(false);

        // The turn is reported to the game group once it has been applied.
        GameGroup.ActionOccured();
    }

    [RPC]
    public void RPCServerHasFinishedTurn()
    {
        log.Debug("Received RPCServerHasFinishedTurn() - no longer ignoring local motion and server messages");
        // Balances the increment that StartTurn makes on a client.
        IgnoreServerMessages -= 1;
    }

    [RPC]
    public void RPCServerHasDeniedCrash()
    {
        log.Debug("Received RPCServerHasDeniedCrash() - no longer ignoring local motion");
        // Lowers both motion counters by one, ending a freeze that was held while the server
        // checked a crash.
        IgnoreLocalMotion -= 1;
        IgnoreServerMotion -= 1;
    }
    
    /// <summary>
    /// Sets the wall's colour and name, puts the wall and its joint under the level's wall root,
    /// and registers both with this cycle. It then records the wall's start point and growth axis
    /// and steps the cycle forward by pivotReferenceDistance.
    /// </summary>
    private void ConfigureCreatedWallObject()
    {
        // set wall material and name
        var wallPartController = currentWallObject.GetComponent<RootGODelegator>();
        wallPartController.ColorMaterial.color = cycleParameters.PlayerData.WallColor;
        // The format places the player name first, for example "Names_LightWall_3"; the
        // post-increment gives the next wall 4.
        currentWallObject.name = String.Format("{1}s_LightWall_{0}", wallSegmentID++, cycleParameters.PlayerData.PlayerName);

        LevelStatus level = null;
        if (cycleParameters.PlayerData != null && cycleParameters.PlayerData.GameGroup != null)
        {
            level = LevelStatus.GetLevelByData(cycleParameters.PlayerData.GameGroup.CurrentLevel);
            if (currentWallObject != null && level != null && level.wallRoot != null)
            {
                currentWallObject.parent = level.wallRoot.transform;
            }
        }

        // The wall that was current becomes the previous one before being replaced.
        if (currentWallTimer != null)
        {
            previousWallTimer = currentWallTimer;
        }

        currentWallTimer = currentWallObject.GetComponent<WallTimer>();
        currentWallTimer.owner = this; 
        currentWallTimer.OwnerPlayer = cycleParameters.PlayerData;
        myWalls.Add(currentWallTimer);
        log.TraceFormat("Adding {0} to myWalls ({1})", currentWallTimer.name, myWalls.Count);

        // Wall joints
        currentWallJointObject = (Transform)Instantiate(wallJointObject, myTransform.position, myTransform.rotation);
        
        // set wall material and name
        var wallJointController = currentWallJointObject.GetComponent<RootGODelegator>();
        wallJointController.ColorMaterial.color = cycleParameters.PlayerData.WallColor;
        currentWallJointObject.name = String.Format("{1}s_LightWall_{0}_Joint", wallSegmentID, cycleParameters.PlayerData.PlayerName);

        if (level != null && level.wallRoot != null)
        {
            currentWallJointObject.parent = level.wallRoot.transform;
        }

        currentWallJointTimer = currentWallJointObject.GetComponent<WallTimer>();
        if (currentWallJointTimer == null)
        {
            log.WarnFormat("{0} has no WallTimer attached to it!", currentWallJointObject.name);
        }
        else
        {
            currentWallJointTimer.owner = this; 
            currentWallJointTimer.OwnerPlayer = cycleParameters.PlayerData;
            myWallJoints.Add(currentWallJointTimer);
        }

        if (NetworkManager.Instance.IsNetworkActive) {
            currentWallTimer.networkView.group = cycleParameters.PlayerData.GameGroup.NetworkGroupInLevel;
            currentWallJointTimer.networkView.group = cycleParameters.PlayerData.GameGroup.NetworkGroupInLevel;
        }

        wallTransform = currentWallObject.transform;
        lastPosition = myTransform.position;
        log.TraceFormat("ConfigureCreatedWallObject(): Set lastPosition = {0} for {1}", lastPosition, name);

        // A rounded yaw of 0 maps to +z, 90 to +x, 180 to −z and 270 to −x, each at half scale.
        // Any other yaw keeps the previous values.
        if (Mathf.Round(myTransform.eulerAngles.y) == 0)
        {
            dirZ = 0.5f;
            dirX = 0.0f;
        }
		else if (Mathf.Round(myTransform.eulerAngles.y) == 90) 
        {
            dirZ = 0;
            dirX = +0.5f;
        } else if (Mathf.Round(myTransform.eulerAngles.y) == 180) 
        {
            dirZ = -0.5f;
            dirX = 0;
        } else if (Mathf.Round(myTransform.eulerAngles.y) == 270) 
        {
            dirZ = 0;
            dirX = -0.5f;
		}
	
		// A rounded pitch of 90 makes the wall grow along −y and 270 along +y; 0 and 180 leave
		// dirY at zero, so the yaw axis is used.
		if (Mathf.Round(myTransform.eulerAngles.x) == 0)
        {
            dirY = 0;
		}
		else if (Mathf.Round(myTransform.eulerAngles.x) == 90)
		{
			dirY = -0.5f;
		} 
        else if (Mathf.Round(myTransform.eulerAngles.x) == 180)
        {
            dirY = 0;
        } 
        else if (Mathf.Round(myTransform.eulerAngles.x) == 270)
        {
            dirY = 0.5f;
        }

        // The cycle is moved forward after lastPosition has been recorded, so the wall starts at
        // the pre-move point.
        myTransform.Translate(0, 0, pivotReferenceDistance);
            
        needsInitialization = false;
    }

    /// <summary>
    /// Stretches the current wall from lastPosition to the reference object, or to the cycle itself
    /// when forced. The length is 2 × dir × distance moved along the axis, and the centre sits half
    /// that length from lastPosition. For example, with dirZ = 0.5 and a move of 6 units along z,
    /// the length is 6 and the centre is at lastPosition.z + 3.
    /// </summary>
    public void UpdateWallSize(bool force)
    {
        // While local motion is frozen, only forced updates, such as at turn points, resize the
        // wall.
        if (IgnoreLocalMotion > 0 && !force)
        {
            log.DebugFormat("Ignored UpdateWallSize() for {0}", name);
            return;
        }
        
        if (currentWallObject != null)
        {
            if (force)
            {
                log.DebugFormat("Forcing UpdateWallSize() for {0}", name);
            }

            Vector3 size = wallTransform.localScale;
            Vector3 pos = wallTransform.position;

            float dif = 0;
            float newSize = 0;

            if (dirY != 0)
            {
                dif = (force ? myTransform.position.y : referenceTransform.position.y) - lastPosition.y;
                // A negative direction cancels a negative distance. For example, with dirY = −0.5
                // and a drop of 4 units, the length is 2 × −0.5 × −4 = 4.
                newSize = 2 * dirY * dif;
            }
            else if (dirZ == 0)
            {
                dif = (force ? myTransform.position.x : referenceTransform.position.x) - lastPosition.x;
                newSize = 2 * dirX * dif;
            }
            else
            {
                dif = (force ? myTransform.position.z : referenceTransform.position.z) - lastPosition.z;
                newSize = 2 * dirZ * dif;
            }

            if (hasJustTurned && !force)
            {
                // The reference object has not yet passed the wall start, so the wall stays hidden
                // and a transition fades in. For example, a reference distance of 2 and a length
                // of −0.5 gives a fade of 0.75.
                if (newSize < 0)
                {
                    size.z = 0;
                    pos.z = lastPosition.z;
                    pos.x = lastPosition.x;
                    wallTransform.gameObject.active = false;
                    cycleParameters.SetWallTransitionFade((lightWallReferenceDistance+newSize)/lightWallReferenceDistance);
                    cycleParameters.ShowWallTransition(true);
                }
                else
                {
                    // Once the length is zero or more, the wall is shown for good at full fade and
                    // normal stretching resumes next frame.
                    wallTransform.gameObject.active = true;
                    hasJustTurned = false;
                    cycleParameters.SetWallTransitionFade(1);
                    cycleParameters.ShowWallTransition(true);
                }
            }
            else
            {
                if (force)
                {
                    wallTransform.gameObject.active = true;
                }
                size.z = newSize;

                if (dirY == 0)
                {
                    // Horizontal walls move their centre along both z and x, since one of dirZ and
                    // dirX is zero; vertical walls move only along y.
                    pos.z = lastPosition.z + size.z*dirZ;
                }
                if (dirY == 0)
                {
                    pos.x = lastPosition.x + size.z*dirX;
                }
                if (dirY != 0)
                {
                    pos.y = lastPosition.y + size.z*dirY;
                }
            }

            wallTransform.localScale = size;
            wallTransform.position = pos;
        }
    }

    /// <summary>
    /// The shorter overload always removes the current wall as well.
    /// </summary>
    public void RemoveWalls(bool tint, bool removeImmediately)
    {
        RemoveWalls(tint, removeImmediately, true);
    }

    /// <summary>
    /// With includingCurrent false, the last entry in myWalls (the wall being laid) is spared and
    /// the wall transition stays visible. Tinting turns the removed walls white, and removal is
    /// either immediate or via the timer started after an explosion.
    /// </summary>
    public void RemoveWalls(bool tint, bool removeImmediately, bool includingCurrent)
    {
        // remove the blur for this PLAYER
        cycleParameters.ShowWallTransition(! includingCurrent);
        if (currentWallObject != null)
        {
            currentWallObject.gameObject.active = true;
        }

        int i = 0;
        foreach (var wallObject in myWalls) 
        {
            if( wallObject != null && (includingCurrent || i < myWalls.Count - 1) ) {
                if (tint)
                {
                    var delegator = wallObject.GetComponent<RootGODelegator>();
                    delegator.ColorMaterial.color = new Color(1f, 1f, 1f, 1f);
                }
                if (removeImmediately)
                {
                    log.DebugFormat("Removing {0} immediately", wallObject.name);
                    wallObject.RemoveImmediately();
                }
                else
                {
                    wallObject.StartTimerAfterExplosion();
                }
            } else {
                // The same warning is logged both for null entries and for the spared current
                // wall.
                log.WarnFormat("There was a null-wall in myWalls of {0}", gameObject);
            }
            i++;
        }
        i = 0;
        foreach (var wallObject in myWallJoints) {
            if( wallObject != null && (includingCurrent || i < myWalls.Count - 1) ) {
                if (tint)
                {
                    var delegator = wallObject.GetComponent<RootGODelegator>();
                    delegator.ColorMaterial.color = new Color(1f, 1f, 1f, 1f);
                }
                if (removeImmediately)
                {
                    wallObject.RemoveImmediately();
                } else {
                    wallObject.StartTimerAfterExplosion();
                }
            } else {
                log.WarnFormat("There was a null-wall in myWallJoints of {0}", gameObject);
            }
            i++;
        }
    }

    /// <summary>
    /// Removes the entry from both lists, whichever one holds it, so later RemoveWalls calls skip
    /// it.
    /// </summary>
    public void RemoveWallObject(WallTimer wallObject)
    {
        myWalls.Remove(wallObject);
        myWallJoints.Remove(wallObject);
    }
}
