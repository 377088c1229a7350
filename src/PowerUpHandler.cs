using System.Collections;
using UnityEngine;

/// <summary>
/// The power-ups and the jump physics of one cycle. The user's keys each use one power-up the
/// player holds: Space jumps, Up or W speeds up, Down or S slows down, F smokes, R drops the own
/// trace-walls, X shoots, T starts dream time, M shows the map and G drops the eaten apples. It also holds the cycle's
/// riding settings (speed, turn delay, strafing, which turns are blocked in the air) and checks
/// whether the cycle has ridden over an edge.
/// </summary>
public class PowerUpHandler : MonoBehaviour
{
    private static readonly LoggingFacade log = new LoggingFacade(typeof(PowerUpHandler));

    /// <summary> In the tutorial the player's cycle is safe and shows it in changing colours. </summary>
    public bool isSaviorMode = true;

    #region Riding settings

    public float standardGameVelocity = 40f;

    /// <summary>
    /// A speed-up adds, a slow-down takes this share of the standard velocity for
    /// speedChangeSeconds; the speed stays between the min and max shares of it.
    /// </summary>
    public float speedChangeFactor = 0.5f;
    public float speedChangeSeconds = 5f;
    public float minVelocityFactor = 0.25f;
    public float maxVelocityFactor = 2.5f;

    public float turnDelaySeconds = 0.1f;
    public bool immediateTurns;

    public float strafeForwardDecrease = 5f;
    public float strafeSideSpeed = 10f;
    public float strafeTurnDegrees = 15f;

    public bool blockTurnsWhileJumping;
    public bool blockStrafeTurns;
    public bool blockTiltTurns = true;
    public bool blockUpTurns = true;
    public bool blockDownTurns = true;

    #endregion

    #region Jump settings

    /// <summary> Pulls a falling cycle down, in m/s². </summary>
    public float gravity = 20f;

    /// <summary> A jump lifts the cycle jumpHeight metres in an arc that lasts jumpSeconds. </summary>
    public float jumpHeight = 6f;
    public float jumpSeconds = 1.2f;

    /// <summary> The ground counts as under the cycle within this distance. </summary>
    public float groundCheckDistance = 2f;

    /// <summary> After this long in the air the jump camera takes over from the main camera. </summary>
    public float jumpCamSeconds = 1.5f;

    // Read by the main camera while the cycle is in the air.
    public float jumpAddDistanceCockpitInstantly = 2f;
    public float jumpCockpitLeftRightRotation = 20f;
    public float jumpAddDistanceCockpit = 4f;
    public float jumpAddDistance = 8f;
    public float jumpLandAddHeightCockpit = 0.5f;

    #endregion

    #region Other power-ups

    public ParticleEmitter smokeParticles;
    public float smokeSeconds = 7f;

    /// <summary> The shot fired by Shoot Wall; it carries a Projectile. </summary>
    public Transform projectilePrefab;

    #endregion

    private MoveCycleDigitally moveCycleDigitally;
    private CycleParameters cycleParameters;
    private CycleCollisions cycleCollisions;
    private int groundMask;

    private bool isJumping;
    private bool isJumpingManually;
    private int jumpID;
    private float jumpTime;
    private float jumpArcHeight;
    // The distance from the cycle to the ground while riding, measured when last on the ground.
    private float rideHeight;

    private SmoothJumpCam jumpCam;
    private bool hasMap;

    private void Awake()
    {
        moveCycleDigitally = GetComponent<MoveCycleDigitally>();
        cycleParameters = GetComponent<CycleParameters>();
        cycleCollisions = GetComponent<CycleCollisions>();
        rideHeight = groundCheckDistance * 0.5f;
        groundMask = ~(1 << LayerMask.NameToLayer("PlaneTransitions") |
                       1 << LayerMask.NameToLayer("PowerUps") |
                       1 << LayerMask.NameToLayer("IgnoreInGameLogic"));
    }

    #region Properties

    public bool IsSaviorMode
    {
        get { return isSaviorMode && GUIMainConfig.Instance.selectedGameType == GUIMainConfig.GameType.Tutorial; }
    }

    /// <summary> True while the cycle is in the air, jumping or falling. </summary>
    public bool IsJumping
    {
        get { return isJumping; }
    }

    /// <summary> True during the arc of a jump, while this handler moves the cycle up and down. </summary>
    public bool IsJumpingManually
    {
        get { return isJumpingManually; }
    }

    public float JumpingManuallyRemainingTime
    {
        get { return isJumpingManually ? Mathf.Max(0, jumpSeconds - jumpTime) : 0; }
    }

    public bool JumpTimeOverForCam
    {
        get { return isJumping && jumpTime > jumpCamSeconds; }
    }

    public float StandardGameVelocity
    {
        get { return standardGameVelocity; }
    }

    public float TurnDelaySeconds
    {
        get { return turnDelaySeconds; }
    }

    public float Gravity
    {
        get { return gravity; }
        set { gravity = value; }
    }

    public bool BlockTurnsWhileJumping
    {
        get { return blockTurnsWhileJumping; }
    }

    public bool BlockStrafeTurns
    {
        get { return blockStrafeTurns; }
    }

    public bool BlockTiltTurns
    {
        get { return blockTiltTurns; }
    }

    public bool BlockUpTurns
    {
        get { return blockUpTurns; }
    }

    public bool BlockDownTurns
    {
        get { return blockDownTurns; }
    }

    #endregion

    /// <summary> The user's power-up keys; called each frame while the user rides this cycle. </summary>
    public void CheckPowerUpKeys()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Jump();
        }
        if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W))
        {
            ChangeSpeed(PowerUp.PowerUpType.SpeedUp);
        }
        if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S))
        {
            ChangeSpeed(PowerUp.PowerUpType.SlowDown);
        }
        if (Input.GetKeyDown(KeyCode.F))
        {
            StartSmoke();
        }
        // Ctrl+R belongs to the tutorial, so it does not waste a Drop Wall.
        if (Input.GetKeyDown(KeyCode.R) && !RenraVelInputManager.InputCtrlKey)
        {
            DropWall();
        }
        if (Input.GetKeyDown(KeyCode.X))
        {
            ShootWall();
        }
        if (Input.GetKeyDown(KeyCode.T))
        {
            StartDreamTime();
        }
        if (Input.GetKeyDown(KeyCode.M))
        {
            ToggleMap();
        }
        if (Input.GetKeyDown(KeyCode.G))
        {
            DropApples();
        }
    }

    private bool UsePowerUp(PowerUp.PowerUpType type)
    {
        bool used = cycleParameters.PlayerData.UsePowerUp(type);
        log.DebugFormat("{0} uses {1}: {2}", cycleParameters.PlayerData.PlayerName, type, used);
        return used;
    }

    #region Jump

    /// <summary> Jumps with a Jump power-up, unless the cycle is in the air already. </summary>
    public void Jump()
    {
        if (isJumping || !UsePowerUp(PowerUp.PowerUpType.Jump))
        {
            return;
        }
        RaycastHit hit;
        if (GroundBelow(groundCheckDistance, out hit))
        {
            rideHeight = hit.distance;
        }
        StartJump(true);
    }

    /// <summary>
    /// The trace-wall ends where the cycle leaves the ground; no wall is laid in the air.
    /// </summary>
    private void StartJump(bool manually)
    {
        isJumping = true;
        isJumpingManually = manually;
        jumpID++;
        jumpTime = 0;
        jumpArcHeight = 0;
        moveCycleDigitally.CurrentVelocityUp = 0;
        moveCycleDigitally.UpdateWallSize(true);
        moveCycleDigitally.RPCHandleTurn(moveCycleDigitally.ReferenceTransform.position,
            moveCycleDigitally.ReferenceTransform.rotation, true);
        log.DebugFormat("{0} {1} (jump {2})", name, manually ? "jumps" : "falls", jumpID);
    }

    /// <summary>
    /// Moves the cycle through the air. During the arc of a jump the height follows a sine over
    /// jumpSeconds; when the arc ends above nothing to land on, the cycle falls on under gravity
    /// with the arc's last speed. The cycle lands when the ground below is nearer than its next
    /// step down.
    /// </summary>
    public void HandleJump(float deltaTime, ref float velocityUp)
    {
        if (!isJumping)
        {
            return;
        }
        jumpTime += deltaTime;
        if (isJumpingManually)
        {
            float frac = Mathf.Clamp01(jumpTime / jumpSeconds);
            float arcHeight = jumpHeight * Mathf.Sin(Mathf.PI * frac);
            float step = arcHeight - jumpArcHeight;
            jumpArcHeight = arcHeight;
            if (step < 0 && TryLand(-step))
            {
                return;
            }
            transform.Translate(0, step, 0);
            if (frac >= 1)
            {
                isJumpingManually = false;
                velocityUp = -jumpHeight * Mathf.PI / jumpSeconds;
            }
        }
        else
        {
            velocityUp -= gravity * deltaTime;
            if (velocityUp < 0)
            {
                TryLand(-velocityUp * deltaTime);
            }
        }
    }

    private bool TryLand(float stepDown)
    {
        RaycastHit hit;
        if (GroundBelow(rideHeight + stepDown, out hit))
        {
            transform.Translate(0, rideHeight - hit.distance, 0);
            RPCJumpLanded(transform.position, jumpID);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Ends jump landedJumpID at position (0 ends whatever jump is running) and starts a new
    /// trace-wall there.
    /// </summary>
    [RPC]
    public void RPCJumpLanded(Vector3 position, int landedJumpID)
    {
        if (!isJumping || (landedJumpID != 0 && landedJumpID != jumpID))
        {
            return;
        }
        log.DebugFormat("{0} landed at {1} after {2} s", name, position, jumpTime);
        transform.position = position;
        isJumping = false;
        isJumpingManually = false;
        moveCycleDigitally.CurrentVelocityUp = 0;
        moveCycleDigitally.RPCHandleTurn(moveCycleDigitally.ReferenceTransform.position,
            moveCycleDigitally.ReferenceTransform.rotation, true);
    }

    /// <summary>
    /// True when the cycle has no ground under it: on the ground when none is within
    /// groundCheckDistance, in the air when it is falling and there is nothing below at all. With
    /// doFall the cycle then falls towards the ground below, or crashes if there is none.
    /// </summary>
    public bool CheckIsFalling(bool doFall)
    {
        RaycastHit hit;
        if (isJumping)
        {
            if (isJumpingManually || moveCycleDigitally.CurrentVelocityUp >= 0 || GroundBelow(Mathf.Infinity, out hit))
            {
                return false;
            }
        }
        else if (GroundBelow(groundCheckDistance, out hit))
        {
            rideHeight = hit.distance;
            return false;
        }
        if (doFall)
        {
            if (!isJumping && GroundBelow(Mathf.Infinity, out hit))
            {
                StartJump(false);
            }
            else
            {
                log.InfoFormat("{0} fell into nothing", name);
                cycleCollisions.CycleCrashed(collider, null, true);
            }
        }
        return true;
    }

    /// <summary> Trace-walls are not ground: a cycle over one falls on past it (or crashes into it). </summary>
    private bool GroundBelow(float maxDistance, out RaycastHit hit)
    {
        return Physics.Raycast(transform.position, -transform.up, out hit, maxDistance, groundMask) &&
               hit.collider.GetComponent<WallTimer>() == null;
    }

    /// <summary>
    /// The user's own long jumps are shown by the jump camera; it gives back to the main camera on
    /// landing or when the cycle has crashed.
    /// </summary>
    private void Update()
    {
        bool showJumpCam = JumpTimeOverForCam && moveCycleDigitally.enabled &&
                           cycleParameters.PlayerData.IsUserControlled && CameraManager.Instance != null &&
                           !CameraManager.Instance.UseMobileCam && CameraManager.Instance.cameraJump != null;
        if (showJumpCam && jumpCam == null)
        {
            jumpCam = CameraManager.Instance.cameraJump.GetComponent<SmoothJumpCam>();
            jumpCam.Initialize(moveCycleDigitally);
        }
        else if (!showJumpCam && jumpCam != null)
        {
            jumpCam.Done();
            jumpCam = null;
        }
    }

    #endregion

    #region Speed, smoke, walls, map

    /// <summary> Uses a SpeedUp or SlowDown power-up: the speed changes for speedChangeSeconds. </summary>
    public void ChangeSpeed(PowerUp.PowerUpType type)
    {
        if (!UsePowerUp(type))
        {
            return;
        }
        float change = standardGameVelocity * speedChangeFactor;
        StartCoroutine(SpeedChange(type == PowerUp.PowerUpType.SpeedUp ? change : -change));
    }

    private IEnumerator SpeedChange(float change)
    {
        float velocity = moveCycleDigitally.CurrentVelocity;
        // Only the part of the change within the limits is applied, and only that part is taken back.
        float applied = Mathf.Clamp(velocity + change, standardGameVelocity * minVelocityFactor,
                                    standardGameVelocity * maxVelocityFactor) - velocity;
        moveCycleDigitally.CurrentVelocity += applied;
        yield return new WaitForSeconds(speedChangeSeconds);
        moveCycleDigitally.CurrentVelocity -= applied;
    }

    /// <summary> Uses a Smoke power-up: the cycle smokes for smokeSeconds. </summary>
    public void StartSmoke()
    {
        if (!UsePowerUp(PowerUp.PowerUpType.Smoke))
        {
            return;
        }
        if (smokeParticles != null)
        {
            smokeParticles.emit = true;
        }
        GUIPerformance.Instance.HasSmokeActivated = true;
        CancelInvoke("StopSmoke");
        Invoke("StopSmoke", smokeSeconds);
    }

    private void StopSmoke()
    {
        if (smokeParticles != null)
        {
            smokeParticles.emit = false;
        }
        GUIPerformance.Instance.HasSmokeActivated = false;
    }

    /// <summary> Uses a Drop Wall power-up: all own trace-walls go at once, the trace stays off until the next turn. </summary>
    private void DropWall()
    {
        if (UsePowerUp(PowerUp.PowerUpType.DropWall))
        {
            moveCycleDigitally.RemoveWalls(false, true);
        }
    }

    /// <summary> Uses a Drop Apples power-up: the apples the player has eaten come back where they were. </summary>
    private void DropApples()
    {
        if (UsePowerUp(PowerUp.PowerUpType.DropApples))
        {
            foreach (Apple apple in cycleParameters.PlayerData.TakeApples())
            {
                // Apples of a level left behind are gone.
                if (apple != null)
                {
                    apple.OnAppleDropped(cycleParameters.PlayerData);
                }
            }
        }
    }

    /// <summary> Uses a Shoot Wall power-up: fires a shot straight ahead. </summary>
    private void ShootWall()
    {
        if (UsePowerUp(PowerUp.PowerUpType.ShootWall))
        {
            Transform shot = (Transform)Instantiate(projectilePrefab, transform.position, transform.rotation);
            shot.GetComponent<Projectile>().Owner = cycleParameters.PlayerData;
        }
    }

    /// <summary>
    /// The first M of a cycle's life uses a Map power-up; from then on M shows and hides the map,
    /// which follows this cycle.
    /// </summary>
    private void ToggleMap()
    {
        if (!hasMap && !UsePowerUp(PowerUp.PowerUpType.Map))
        {
            return;
        }
        hasMap = true;
        Camera mapCamera = CameraManager.Instance.CameraMap;
        bool show = !mapCamera.gameObject.active;
        mapCamera.gameObject.active = show;
        mapCamera.enabled = show;
        if (show)
        {
            MapCamController mapCamController = mapCamera.GetComponent<MapCamController>();
            mapCamController.target = transform;
            mapCamController.FarCameraScale();
        }
    }

    #endregion

    #region Dream time

    /// <summary>
    /// Uses a Dream Time power-up, unless the game group is in bullet time already: the group's
    /// time slows down for its bullet time, and the user's camera shows the dream-time effects
    /// meanwhile, or until the user's cycle crashes.
    /// </summary>
    private void StartDreamTime()
    {
        TimeManager timeManager = moveCycleDigitally.GameGroup.TimeManager;
        if (timeManager.IsBulletTime || !UsePowerUp(PowerUp.PowerUpType.DreamTime))
        {
            return;
        }
        log.InfoFormat("{0} starts dream time for {1} s", cycleParameters.PlayerData.PlayerName, timeManager.bulletTimeDurationSeconds);
        timeManager.RPCClientStartBulletTime();
        if (cycleParameters.PlayerData.IsUserControlled && !CameraManager.Instance.UseMobileCam)
        {
            DreamTimeCamera dreamTimeCamera = CameraManager.Instance.CameraMain.GetComponent<DreamTimeCamera>();
            dreamTimeCamera.target = transform;
            dreamTimeCamera.moveCycleDigitally = moveCycleDigitally;
            // Runs on the camera, which follows the bullet time to its end or the cycle to its crash.
            dreamTimeCamera.StartCoroutine(ShowDreamTime(dreamTimeCamera, timeManager, cycleParameters.PlayerData));
        }
    }

    private static IEnumerator ShowDreamTime(DreamTimeCamera dreamTimeCamera, TimeManager timeManager, PlayerData rider)
    {
        dreamTimeCamera.SwitchHeatWave(true, timeManager.bulletTimeFadeSeconds);
        while (timeManager.IsBulletTime && rider.IsAlive)
        {
            yield return null;
        }
        dreamTimeCamera.SwitchHeatWave(false, timeManager.bulletTimeFadeSeconds);
    }

    #endregion
}
