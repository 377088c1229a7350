/*
 * Sorts a cycle's trigger contacts into falling-check zones, special areas, pickups, plane
 * transitions, power-up areas and potential crashes, and turns confirmed crashes into statistics,
 * explosion effects and the removal of the cycle. With no active network, pickups and crashes are
 * applied at once. In a networked game, a locally controlled cycle marks the crash as pending and
 * sends it to the server by RPC, and the server's answer comes back through RPCCycleCrashed. A
 * network-controlled cycle only holds its motion for one movement step. Nothing counts until
 * SetReady has set isReady, and a real crash clears it again. Each pending crash raises the
 * IgnoreLocalMotion and IgnoreServerMotion counters once, and CancelPendingCrash lowers them once.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Xml.Serialization;
using UnityEngine;

[AddComponentMenu("TRaceON Cycles/Cycle Collisions")]
[RequireComponent(typeof(MoveCycleDigitally))]
[RequireComponent(typeof(CycleParameters))]
[RequireComponent(typeof(NetworkView))]
public class CycleCollisions : MonoBehaviour
{
	/// <summary>
	/// Shared by every instance; used only for debug, warning and error traces.
	/// </summary>
	private static readonly LoggingFacade log = new LoggingFacade(typeof(CycleCollisions));

    public enum ExitReason
    {
        GameOver,
        CrashedOwnWall,
        CrashedTeamMateWall,
        CrashedOtherPlayerWall,
        CrashedLevelWall,
        CrashedOtherPlayer,
        ShotSelf,
        FellToNothing
    }

    /// <summary>
    /// Read by the other cycle's CycleCollisions when two cycles crash into each other, so that
    /// only the first kamikaze crash of a pair is counted as one.
    /// </summary>
    public bool HasCrashedKamikaze
    {
        get 
        {
            return hasCrashedKamikaze;
        }
    }

    /// <summary>
    /// Prefab cloned at the cycle's position and rotation when it crashes on any instance that is
    /// not a standalone server.
    /// </summary>
    public Transform explosion;

    /// <summary>
    /// Set from the camera manager's main camera on each crash before the explosion camera effects
    /// are looked up, so a value set in the inspector is replaced.
    /// </summary>
    public Transform activeCamera;

    /// <summary>
    /// Gates OnTriggerEnter, OnTriggerStay and CycleCrashed; a real (non-tutorial-player) crash
    /// sets it back to false, so later contacts and crash RPCs are ignored.
    /// </summary>
    public bool isReady = false;

    private MoveCycleDigitally moveCycleDigitally;
    private CycleParameters cycleParameters;

    /// <summary>
    /// Set the first time this cycle rams another cycle that had not itself crashed kamikaze.
    /// </summary>
    private bool hasCrashedKamikaze;

    /// <summary>
    /// True between raising the motion-ignore counters for a crash and releasing them in
    /// CancelPendingCrash, so the counters are lowered at most once per raise.
    /// </summary>
    private bool isCrashPending;
    /// <summary>
    /// Reset only through the IsInPlaneTransition setter, which also drives the
    /// wasInPlaneTransition grace period.
    /// </summary>
    private bool isInPlaneTransition = false;
    /// <summary>
    /// Stays true until EndIsInPlaneTransition has seen isInPlaneTransition stay false for a 0.5 s
    /// wait.
    /// </summary>
    private bool wasInPlaneTransition = false;

    /// <summary>
    /// Must be called before the cycle reacts to any trigger entry or crash.
    /// </summary>
    public void SetReady()
    {
        isReady = true;
    }

	public void Awake()
	{
		// Both components are guaranteed by the RequireComponent attributes, so these lookups are
		// expected to succeed.
		moveCycleDigitally = GetComponent<MoveCycleDigitally>();
		cycleParameters = GetComponent<CycleParameters>();
	}

	/// <summary>
	/// Not gated by isReady, and the three checks are independent, so a collider carrying several
	/// of these components undoes each matching state.
	/// </summary>
	public void OnTriggerExit(Collider otherCollider)
	{
        if (otherCollider.GetComponent<PlaneTransition>() != null)
        {
            // Going through the setter starts the coroutine that later clears
            // wasInPlaneTransition.
            IsInPlaneTransition = false;
        }

        if (otherCollider.GetComponent<DontCheckFallingArea>() != null)
        {
            moveCycleDigitally.DeactivateIsFallingChecks = false;
        }

        if (otherCollider.GetComponent<PowerUp>() != null)
        {
            ExitedPowerUpArea(otherCollider.GetComponent<PowerUp>());
        }
	}

    public void OnTriggerStay(Collider otherCollider)
    {
        if (!isReady)
            return;
    }

	/// <summary>
	/// The else-if chain means only the first matching component type is handled; a falling-check
	/// zone wins over everything else.
	/// </summary>
	public void OnTriggerEnter(Collider otherCollider)
	{
        if (!isReady)
            return;

        log.DebugFormat("{0}: {1} ({2}) triggered on {3} ({4})",
                        cycleParameters.PlayerData.GameGroup != null ? cycleParameters.PlayerData.GameGroup.GameGroupName : "No Game Group",
                        otherCollider.name,
                        otherCollider.GetInstanceID(),
                        name,
                        collider.GetInstanceID());

        if (otherCollider.GetComponent<DontCheckFallingArea>() != null)
        {
            // Stays deactivated until OnTriggerExit leaves the same kind of zone.
            moveCycleDigitally.DeactivateIsFallingChecks = true;
        }
        else if (otherCollider.GetComponent<EnterExitSpecialArea>() != null)
        {
            // Special areas are neither pickups nor obstacles, so they never reach the crash path.
            return;
        }
        else if (otherCollider.GetComponent<PickupItem>() != null)
        {
            EnteredPickupItem(otherCollider.GetComponent<PickupItem>());
        }
        else if (otherCollider.GetComponent<PlaneTransition>() != null)
        {
            EnteredPlaneTransition();
        }
        else
        {
            // Any other collider is treated as an obstacle, except while the cycle is driving
            // through a plane transition or when it belongs to a power-up collision volume.
            if (!IsInPlaneTransition && otherCollider.GetComponent<PowerUpCollision>() == null)
            {
                EnterPotentialCrash(otherCollider);
            }
        }
	}

    /// <summary>
    /// Cancelling first releases the motion counters held by a crash reported just before the
    /// transition was recognised, so the turn onto the new plane is not blocked.
    /// </summary>
    private void EnteredPlaneTransition()
    {
        log.DebugFormat("Recognized PlaneTransition");
        CancelPendingCrash();
        IsInPlaneTransition = true;
        moveCycleDigitally.HandleFullUpTurn();
    }

    public bool IsInPlaneTransition
    {
        get
        {
            return isInPlaneTransition;
        }
        // Setting false does not clear the "was" flag at once. It starts a coroutine per call, so
        // repeated exits can leave several of them running; each ends by clearing
        // wasInPlaneTransition.
        set
        {
            isInPlaneTransition = value;

            if (value)
            {
                wasInPlaneTransition = true;
                log.DebugFormat("Set isInPlaneTransition/wasInPlaneTransition = true ({0})", gameObject.name);
            }
            else
            {
                log.DebugFormat("Set isInPlaneTransition = false, starting coroutine ({0})", gameObject.name);
                StartCoroutine(EndIsInPlaneTransition());
            }
        }
    }

    public bool WasInPlaneTransition
    {
        get
        {
            return wasInPlaneTransition;
        }
    } 

    /// <summary>
    /// Example: exit at time t, and the loop sees false and waits 0.5 s; if still false,
    /// wasInPlaneTransition is cleared at about t+0.5. If a new transition starts during the wait,
    /// it polls every 0.1 s until that one ends and then waits another 0.5 s.
    /// </summary>
    private IEnumerator EndIsInPlaneTransition()
    {
        do
        {
            while (isInPlaneTransition)
            {
                yield return new WaitForSeconds(0.1f);
            }

            log.DebugFormat("Now waiting 0.5s, isInPlaneTransition = {0}, wasInPlaneTransition = {1} ({2})",
                            isInPlaneTransition,
                            wasInPlaneTransition,
                            gameObject.name);

            yield return new WaitForSeconds(0.5f);

            log.DebugFormat("Waited 0.5s, isInPlaneTransition = {0}, wasInPlaneTransition = {1} ({2})",
                            isInPlaneTransition,
                            wasInPlaneTransition,
                            gameObject.name);

        }
        while (isInPlaneTransition);

        log.DebugFormat("Out of loop - isInPlaneTransition = {0}, wasInPlaneTransition = {1} ({2})",
                        isInPlaneTransition,
                        wasInPlaneTransition,
                        gameObject.name);

        wasInPlaneTransition = false;
    }

    /// <summary>
    /// Only power-ups flagged as areas have an exit effect; plain power-ups are consumed on entry.
    /// </summary>
    private void ExitedPowerUpArea(PowerUp powerUp)
    {
        if (powerUp.IsPowerUpArea)
        {
            cycleParameters.PlayerData.PowerUpAreaLeft(powerUp.powerUpType);
            powerUp.OnPowerUpAreaLeft(cycleParameters.PlayerData.IsUserControlled);
        }
    }

    private void EnteredPickupItem(PickupItem pickupItem)
    {
        // Items flagged this way are never collected by driving through them.
        if (pickupItem.IgnoreTracerCollisions)
        {
            return;
        }

        // In a networked game nothing is collected here; collection then happens only when
        // RPCPickupItemCollected is invoked.
        if (NetworkManager.Instance == null || !NetworkManager.Instance.IsNetworkActive)
        {
            PickupItemCollected(pickupItem);   
        }
    }

    /// <summary>
    /// Resolves the pickup from its network view ID and applies the same collection as the local
    /// path.
    /// </summary>
    [RPC]
    public void RPCPickupItemCollected(NetworkViewID viewID)
    {
        NetworkView view = NetworkView.Find(viewID);

        PickupItem pickupItem = view.GetComponent<PickupItem>();

        PickupItemCollected(pickupItem);
    }

    /// <summary>
    /// The game group is told first, then the item's own type decides which player state changes;
    /// item types not listed in the switch change nothing beyond the group notification.
    /// </summary>
    private void PickupItemCollected(PickupItem pickupItem)
    {
        if (cycleParameters.PlayerData.GameGroup != null)
        {
            cycleParameters.PlayerData.GameGroup.PickupItemCollected(pickupItem);
        }

        switch (pickupItem.ItemType)
        {
            case PickupItem.PickupItemTypes.Apple:
                AppleCollected(pickupItem.GetComponent<Apple>());
                break;

            case PickupItem.PickupItemTypes.PowerUp:
                PowerUpCollected(pickupItem.GetComponent<PowerUp>());
                break;

            case PickupItem.PickupItemTypes.PowerUpArea:
                PowerUpAreaEntered(pickupItem.GetComponent<PowerUp>());
                break;
        }
    }

    /// <summary>
    /// Adds the apple's score with its type as score detail, stores the apple on the player and
    /// lets the apple react to its collector.
    /// </summary>
    private void AppleCollected(Apple apple)
    {
        cycleParameters.PlayerData.Stats.AddScore(apple.Score, PlayerStats.ScoreType.AteApple, (int)apple.MyType);
        cycleParameters.PlayerData.AddApple(apple);
        apple.OnAppleCollected(cycleParameters.PlayerData);
    }

    private void PowerUpCollected(PowerUp powerUp)
    {
        cycleParameters.PlayerData.Stats.AddPowerUpCollected(powerUp.powerUpType);
        cycleParameters.PlayerData.AddPowerUp(powerUp.powerUpType);
        log.DebugFormat("{0} collected {1}", cycleParameters.PlayerData.PlayerName, (int)powerUp.powerUpType);
        powerUp.OnPowerUpCollected();
    }

    /// <summary>
    /// Paired with ExitedPowerUpArea, which reverses this on leaving an area power-up.
    /// </summary>
    private void PowerUpAreaEntered(PowerUp powerUpArea)
    {
        cycleParameters.PlayerData.PowerUpAreaEntered(powerUpArea.powerUpType);
        powerUpArea.OnPowerUpAreaEntered(cycleParameters.PlayerData.IsUserControlled);
    }

    /// <summary>
    /// Projectiles owned by another player are dropped here, so only the cycle's own projectiles
    /// can lead to a crash.
    /// </summary>
    private void EnterPotentialCrash(Collider otherCollider)
    {
        if (otherCollider.GetComponent<Projectile>() != null)
        {
            Projectile pr = otherCollider.GetComponent<Projectile>();

            if (pr.Owner != cycleParameters.PlayerData)
            {
                return;
            }
        }

        // Releases any earlier pending crash first, so the counters below are raised only once
        // even if several obstacles are hit in a row.
        CancelPendingCrash();

        if (NetworkManager.Instance == null || !NetworkManager.Instance.IsNetworkActive)
        {
             // No crash-reporting player is passed in the non-networked case.
             CycleCrashed(otherCollider, null);
        }

        else if (!cycleParameters.PlayerData.IsNetworkControlled)
        {
            // The crash stays pending, and motion is frozen, until the server calls
            // RPCCycleCrashed on this cycle or something else cancels it.
            isCrashPending = true;
            moveCycleDigitally.IgnoreLocalMotion++;
            moveCycleDigitally.IgnoreServerMotion++;
            log.Debug("Sending local crash to server");
            networkView.RPC("RPCCycleCrashed",
                            RPCMode.Server,
                            otherCollider.networkView.viewID,
                            cycleParameters.PlayerData.UniqueID);
        }

        else if (cycleParameters.PlayerData.IsNetworkControlled)
        {
            // A remote cycle never reports its own crash; it only holds motion for one movement
            // step, in case the server's crash message arrives, and then releases it.
            isCrashPending = true;
            moveCycleDigitally.IgnoreLocalMotion++;
            moveCycleDigitally.IgnoreServerMotion++;
            StartCoroutine(DelayedCancelCrash());
        }
    }

    private IEnumerator DelayedCancelCrash()
    {
        // Waits the duration of the last movement step reported by MoveCycleDigitally.
        yield return new WaitForSeconds((float)moveCycleDigitally.LastTimeDelta);
        CancelPendingCrash();
    }

    /// <summary>
    /// Lowers IgnoreLocalMotion every time; IgnoreServerMotion is lowered only on instances that
    /// are not a standalone server.
    /// </summary>
    public void CancelPendingCrash()
    {
        if (isCrashPending)
        {
            log.DebugFormat("Cancelled pending crash for {0}", name);
            isCrashPending = false;
            moveCycleDigitally.IgnoreLocalMotion--;

            // If we are a "pure" client, or we sent a crash request to the server, we will influence move calculations on the server too
            if (!NetworkManager.Instance.IsStandaloneServer)
            {
                moveCycleDigitally.IgnoreServerMotion--;
            }
        }
    }

    /// <summary>
    /// Runs on whichever instance the RPC targets; the pending crash is released before the crash
    /// itself is resolved, and if the view ID no longer resolves only that release happens.
    /// </summary>
    [RPC]
    public void RPCCycleCrashed(NetworkViewID viewID, int playerID, NetworkMessageInfo info)
    {
        CancelPendingCrash();

        NetworkView view = NetworkView.Find(viewID);
        PlayerData playerSender = PlayerManager.Instance.GetPlayer(playerID);

        if (view != null)
        {
            CycleCrashed(view.collider, playerSender);
        }
    }

    public void CycleCrashed(Collider otherCollider, PlayerData playerSender)
    {
        CycleCrashed(otherCollider, playerSender, false);
    }

	/// <summary>
	/// Later steps depend on the earlier ones: validity checks may return early, then statistics
	/// are recorded, then the player is marked dead, effects are shown, and the cycle is removed or
	/// kept for the tutorial.
	/// </summary>
	public void CycleCrashed(Collider otherCollider, PlayerData playerSender, bool fellIntoNothing)
	{
        if (!isReady)
        {
            return;
        }

        CancelPendingCrash();

        log.DebugFormat("CycleCollisions: Collision detected {0}, {1}, {2}, {3}",
                        transform.position,
                        moveCycleDigitally.CurrentVelocityUp,
                        otherCollider.gameObject.name,
                        fellIntoNothing);

        string tutorialMessage = null;

        // Collided object information
        WallTimer wTimer = otherCollider.GetComponent<WallTimer>();
        MoveCycleDigitally mcd = otherCollider.GetComponent<MoveCycleDigitally>();
        Projectile projectile = otherCollider.GetComponent<Projectile>();

        // First check whether crash is valid - crash into own active wall should be ignored
        if (wTimer != null && wTimer.OwnerPlayer.Equals(cycleParameters.PlayerData))
        {
            if (wTimer.Equals(wTimer.owner.CurrentWallTimer) || wTimer.Equals(wTimer.owner.PreviousWallTimer))
            {
                tutorialMessage = String.Format("Ignoring {0} colliding with current trace-wall after {1} seconds",
                                                wTimer.OwnerPlayer.PlayerName,
                                                cycleParameters.PlayerData.GameGroup.TimePlayingInGame.ToString("0"));
                log.Warn(tutorialMessage);
                // The notice is broadcast to the game group only on a standalone server or when no
                // network is active; otherwise it is only logged.
                if (isReady && NetworkManager.Instance != null)
                {
                    if (NetworkManager.Instance.IsStandaloneServer || !NetworkManager.Instance.IsNetworkActive)
                    {
                        cycleParameters.PlayerData.GameGroup.SendGameGroupMessage(tutorialMessage);
                    }
                }
                return;
            }
        }

        // A projectile that has not bounced off another player yet is ignored
        if (projectile != null && projectile.LastBouncedPlayer == null)
        {
            return;
        }

        if (isReady && GUIMainConfig.Instance.selectedGameType == GUIMainConfig.GameType.Tutorial) 
        {
            if (projectile != null && projectile.LastBouncedPlayer != null)
            {
                TutorialStateManager.Instance.InstantKarma();
            }
        }

        // Statistics are kept outside the tutorial; inside it, only a fall reaches this block, and
        // then it only logs a warning.
        if (GUIMainConfig.Instance.selectedGameType != GUIMainConfig.GameType.Tutorial || fellIntoNothing)
        {
            if (fellIntoNothing)
            {
                if (GUIMainConfig.Instance.selectedGameType != GUIMainConfig.GameType.Tutorial)
                {
                    cycleParameters.PlayerData.Stats.AddSuicideFalling();
                }
                else
                {
                    tutorialMessage = String.Format("Ooops - that should never happen. {0}, please exit the tutorial and file a bug report!",
                                                    cycleParameters.PlayerData.PlayerName);

                    log.Warn(tutorialMessage);
                }
            }
            else if (wTimer != null)
            {
                // Suicide!
                if (wTimer.OwnerPlayer.Equals(cycleParameters.PlayerData))
                {
                    cycleParameters.PlayerData.Stats.AddSuicideOwnWall();
                }
                // Victim of another player's wall
                else
                {
                    wTimer.OwnerPlayer.Stats.AddWallVictim(cycleParameters.PlayerData);
                }
            }
            else if (mcd != null)
            {
                // Reads the other cycle's private parameters directly, which works because both
                // sides are CycleCollisions instances.
                PlayerData victim = mcd.CycleCollisions.cycleParameters.PlayerData;

                // "Victim" crashed kamikaze (didn't try to avoid collision)
                bool victimCrashedKamikaze = mcd.CycleCollisions.HasCrashedKamikaze;

                // The first argument tells whether this crash counts as kamikaze: it is false when
                // the other cycle had already rammed kamikaze, so one collision between two cycles
                // yields only one kamikaze.
                cycleParameters.PlayerData.Stats.AddKamikazeCrash(!victimCrashedKamikaze, victim);
                
                if (!victimCrashedKamikaze)
                {
                    // Only the first kamikaze crash should be counted
                    hasCrashedKamikaze = true;
                }
            }
            else if (projectile != null)
            {
                if (projectile.LastBouncedPlayer != null)
                {
                    cycleParameters.PlayerData.Stats.AddShotSelf(projectile.LastBouncedPlayer);
                }
                else
                {
                    log.ErrorFormat("{0} collided with own projectile before it hit another tracer (should not happen!)",
                                    cycleParameters.PlayerData.PlayerName);
                }
            }
            else
            {
                cycleParameters.PlayerData.Stats.AddNoRespectCrash();
            }
        }

        // Such a crash keeps the cycle alive for the tutorial instead of removing it.
        bool isTutorialPlayerCrash = GUIMainConfig.Instance.selectedGameType == GUIMainConfig.GameType.Tutorial
                                      && cycleParameters.PlayerData.IsUserControlled
                                      && !fellIntoNothing
                                      && projectile == null;        // We don't really crash into projectiles - just get "accelerated"

        // Only outside the tutorial does a crash end the player's life and add the elapsed game
        // time to the play time statistic.
        if (GUIMainConfig.Instance.selectedGameType != GUIMainConfig.GameType.Tutorial)
        {
            cycleParameters.PlayerData.IsAlive = false;
            if (cycleParameters.PlayerData.GameGroup != null)
            {
                cycleParameters.PlayerData.Stats.AddPlayTime(cycleParameters.PlayerData.GameGroup.TimePlayingInGame);
            }
        }

        // Visual and audio effects run on clients and hosts, never on a standalone server.
        if (isReady && NetworkManager.Instance != null && !NetworkManager.Instance.IsStandaloneServer)
        {
            activeCamera = CameraManager.Instance.CameraMain.transform;

            Transform explosionObject = (Transform)Instantiate(explosion, transform.position, transform.rotation);
            StartCoroutine(CheckExplosionActive(explosionObject,
                                                cycleParameters.PlayerData.IsUserControlled,
                                                isTutorialPlayerCrash));
            ExplosionCamera explosionCamera = activeCamera.GetComponent<ExplosionCamera>();

            CameraController cameraFollowSide = CameraManager.Instance.CameraMainFollowSide;
            if (!cycleParameters.PlayerData.IsUserControlled)
            {
                if (cameraFollowSide.target == null)
                {
                    log.InfoFormat("Ignoring effects, because camera is not active!");
                }
                else
                {
                    float distance = Vector3.Distance(cameraFollowSide.target.transform.position,
                                                      explosionObject.transform.position);

                    // Example: at distance 100 the volume is 20/100.1, about 0.2; at 10 it would
                    // be about 2, so it is capped at 0.8; very far explosions bottom out at 0.01.
                    float soundFactor = Mathf.Clamp(20f / (distance + 0.1f), 0.01f, 0.8f);
                    
                    AudioSource audioSource = explosionObject.GetComponent<AudioSource>();
                    audioSource.volume = soundFactor;
                    audioSource.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
                    
                    // Example: at distance 400 the shake is 200/400.1, about 0.5; at 100 it is
                    // about 2.0, capped to 1; at 30 it is 40/30.1, about 1.33; at 10 it is capped
                    // at 1.5. So explosions within 50 units never shake less than far ones.
                    float effectFactor = distance > 50 ? Mathf.Clamp(200f / (distance + 0.1f), 0.35f, 1f) :
                                                         Mathf.Clamp(40f / (distance + 0.1f), 1f, 1.5f);
                    
                    explosionCamera.ExplodeOpponent(effectFactor);
                    log.DebugFormat("Distance to explosion {0}, using sound factor {1}, effect factor {2}",
                                    distance,
                                    soundFactor,
                                    effectFactor); 
                }
            }
            else
            {
                explosionCamera.ExplodeSelf(true);
                if (GUIMainConfig.Instance.selectedGameType != GUIMainConfig.GameType.Tutorial)
                {
                    // Outside the tutorial, zoom the camera onto our own explosion
                    CameraController cameraShow = CameraManager.Instance.CameraMainFollowSide;
                    cameraShow.target = explosionObject;
                    cameraShow.moveCycleDigitally = null;
                    cameraShow.ExplosionCameraScale();
                }
            }
        }

        else if (!isReady)
        {
            log.WarnFormat("Entered CycleCollisions with isReady = false, {0}!", gameObject.name);
        }

        // The second argument is true only for the tutorial's user-controlled cycle.
        moveCycleDigitally.RemoveWalls(true,
                                       GUIMainConfig.Instance.selectedGameType == GUIMainConfig.GameType.Tutorial &&
                                       cycleParameters.PlayerData.IsUserControlled);

        // Raising the ignore counters, disabling movement and this component, and hiding both
        // model levels takes the cycle out of play; isReady = false also makes later crash RPCs
        // for it no-ops.
        if (!isTutorialPlayerCrash)
        {
            moveCycleDigitally.IgnoreLocalMotion++;
            moveCycleDigitally.IgnoreServerMessages++;
            moveCycleDigitally.enabled = false;
            isReady = false;
            this.enabled = false;
            cycleParameters.cycleModelHi.SetActiveRecursively(false);
            cycleParameters.cycleModelLo.SetActiveRecursively(false);
        }
        else 
        {
            TutorialStateManager.Instance.RegisterCrash();
        }
	}

    private void DestroyCycleAfterDelay()
    {
        System.Threading.Thread.Sleep(1000);
        Destroy(gameObject);
    }

    /// <summary>
    /// Counts the explosion for the performance display while it lasts, polling every 0.2 s until
    /// the explosion object is gone or 4 s of real time have passed. It then destroys this cycle's
    /// GameObject unless the crash was a tutorial player crash.
    /// </summary>
    private IEnumerator CheckExplosionActive(Transform explosionObject, bool isSelfExplosion, bool dontDestroy)
    {
		GUIPerformance.Instance.ChangeExplosionCount(true);
		if (isSelfExplosion)
		{
			GUIPerformance.Instance.IsSelfExplosion = true;
		}

		float timeStamp = Time.realtimeSinceStartup;

        while (explosionObject != null && Time.realtimeSinceStartup - timeStamp < 4)
        {   
            yield return new WaitForSeconds(0.2f);
        }
		GUIPerformance.Instance.ChangeExplosionCount(false);
		if (isSelfExplosion)
		{
			GUIPerformance.Instance.IsSelfExplosion = false;
		}

        if (!dontDestroy && gameObject != null)
        {
            Destroy(gameObject);
        }
    }
}
