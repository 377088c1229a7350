/*
 * Runs the tutorial as a chain of TutorialStep objects and places the scripted props and computer
 * cycles that the steps use. ExecuteSteps drives each step: it shows the message, waits a time
 * that GetWaitTime can align to the music, and reacts to the last key pressed through
 * CheckContinue. ExecuteStepsWithBranch switches to a second list when a check fails. The spawn
 * routines move named scene objects in front of the player and set liftStructure, or create cycles
 * that SpawnCyclesForBulletTime steers with queued turns. The hasCheated, crashRegistered and
 * waitForAction fields are set elsewhere and checked at every wait, so a sequence can stop
 * partway.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class TutorialStateManager : AnimEffectBox
{
    /// <summary>
    /// Coroutine for the bullet-time scene. Four cycles spawn around the player, swing out and
    /// back, then follow per-cycle lists of distances and turns. Every loop and step checks
    /// hasCheated, and the later ones also check crashRegistered, so the scene stops early once
    /// either is set. Whatever cycles are left are crashed at the end.
    /// </summary>
    IEnumerator SpawnCyclesForBulletTime()
    {
        cyclesSpawned = true;
        InitCrashRegistered();
        hasCheated = false;
        CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;
        player.MoveCycleDigitally.RemoveWalls(false, true, false);
        CycleParameters[] cycles = new CycleParameters[4];
        Vector3[] position = new Vector3[4];
        for (int i = 0; i < cycles.Length && !hasCheated; i++)
        {
            position[i] = player.transform.position + player.transform.right * powerUpBulletTimeCycle[i].x + player.transform.up * powerUpBulletTimeCycle[i].y + player.transform.forward * powerUpBulletTimeCycle[i].z;
            // Indices 0 and 1 get colour (0,0,1,1), which is blue, and indices 2 and 3 get
            // (1,0,0,1), which is red.
            cycles[i] = SpawnCycle(string.Empty, new Color(i > 1 ? 1 : 0, 0, i > 1 ? 0 : 1, 1),
                position[i], player.transform.rotation);
        }
        if (!hasCheated)
        {
            // Cycles 0 and 2 turn right and cycles 1 and 3 turn left, so each pair splits away
            // from the player's line. The turns queued after the wait below reverse them.
            cycles[0].MoveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
            cycles[2].MoveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
            cycles[1].MoveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
            cycles[3].MoveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
        }
        // Waits until cycle 0 is about 195 units from its spawn point. Half of one frame's travel
        // is subtracted so the turn is queued before the mark is passed: at velocity 60 and
        // deltaTime 0.02 the threshold is 194.4.
        while (!hasCheated && Vector3.Distance(position[0], cycles[0].transform.position) <= 195F - cycles[0].MoveCycleDigitally.CurrentVelocity * Time.deltaTime / 2)
        {
            yield return new WaitForEndOfFrame();
        }
        if (!hasCheated)
        {
            cycles[0].MoveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
            cycles[2].MoveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
            cycles[1].MoveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
            cycles[3].MoveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
        }
        // Cycle 0's position at this moment is the fixed reference. Polling every 0.1 s stops once
        // the player's distance to that point no longer shrinks, which means the player has passed
        // its closest point.
        Vector3 comparePosition = cycles[0].transform.position;
        // Starting at 1000 lets the first comparison pass whenever the player is nearer than 1000
        // units.
        float lastCycleDistance = 1000;
        float cycleDistance = Vector3.Distance(comparePosition, player.transform.position);
        while (lastCycleDistance > cycleDistance && !hasCheated && !crashRegistered)
        {
            lastCycleDistance = cycleDistance;
            yield return new WaitForSeconds(0.1F);
            cycleDistance = Vector3.Distance(comparePosition, player.transform.position);
        }
        if (!hasCheated && !crashRegistered)
        {
            SpawnBackWall(player);
        }

        // waitForAction is set to true here, and the second loop then blocks until
        // StopWaitingForAction clears it or the scene is aborted.
        waitForAction = true;
        while (!waitForAction && !hasCheated && !crashRegistered)
        {
            yield return new WaitForEndOfFrame();
        }
        while (waitForAction && !hasCheated && !crashRegistered)
        {
            yield return new WaitForEndOfFrame();
        }
        
        // indizes[i] is how far cycle i has got through its own distances/directions pair. The
        // four arrays line up by index with the cycles: LeftA, RightA, LeftB, RightB.
        int[] indizes = new int[4];
        float[][] distances = new float[][] { distancesLeftA, distancesRightA, distancesLeftB, distancesRightB };
        MoveCycleDigitally.Direction[][] directions = new MoveCycleDigitally.Direction[][] { directionsLeftA, directionsRightA, directionsLeftB, directionsRightB };

        for (int i = 0; i < cycles.Length && !hasCheated && !crashRegistered; i++)
        {
            // Unity objects that have been destroyed compare equal to null, so a cycle that
            // already crashed is skipped.
            if (cycles[i] != null)
            {
                position[i] = cycles[i].transform.position;
            }
        }
        bool keepLooping = true;
        while (keepLooping && !hasCheated && !crashRegistered)
        {
            try
            {
                for (int i = 0; i < indizes.Length; i++)
                {
                    if (cycles[i] != null && indizes[i] < distances[i].Length)
                    {
                        // A cycle turns when it has gone the next listed distance since its last
                        // turn, with the same half-frame compensation as above, or earlier if its
                        // AI reports a wall ahead.
                        if (Vector3.Distance(position[i], cycles[i].transform.position) >= distances[i][indizes[i]] - cycles[i].MoveCycleDigitally.CurrentVelocity * Time.deltaTime / 2 ||
                                cycles[i].MoveCycleDigitally.CycleAI.IsWallAhead)
                        {
                            cycles[i].MoveCycleDigitally.QueueTurn(directions[i][indizes[i]]);
                            position[i] = cycles[i].transform.position;
                            indizes[i]++;
                            // After cycle 1's second scripted turn it gets a speed-up power-up,
                            // which is also applied to its movement straight away.
                            if (i == 1 && indizes[i] == 2)
                            {
                                cycles[i].PlayerData.AddPowerUp(PowerUp.PowerUpType.SpeedUp);
                                cycles[i].MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SpeedUp);
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Exceptions are logged and the loop goes on, so one failing cycle does not end
                // the coroutine.
                log.Error("Caught Exception", e);
            }
            yield return new WaitForEndOfFrame();
            keepLooping = false;
            // The loop goes on while at least one cycle still exists and has turns left. It ends
            // once every cycle has finished its list or been destroyed.
            for (int i = 0; i < indizes.Length; i++)
            {
                keepLooping |= indizes[i] < distances[i].Length && cycles[i] != null;
            }
        }
        if (!hasCheated && !crashRegistered)
        {
            yield return new WaitForSeconds(5);
        }
        // This cleanup runs on every path, aborted or not: every surviving cycle is crashed, the
        // structure is marked to go down, and cyclesSpawned is cleared.
        for (int i = 0; i < cycles.Length; i++)
        {
            if (cycles[i] != null)
            {
                cycles[i].MoveCycleDigitally.CycleCollisions.CycleCrashed(cycles[i].collider, null);
            }
        }
        liftStructureDown = true;
        ResetCyclesSpawned();
    }

    public void SpawnBackWall(CycleParameters player)
    {
        // The forward offset is zero, so the wall is placed beside or above the player's current
        // position. It uses only crashWallDistance.x and .y, and is then turned 90° about Y
        // relative to the player's heading.
        Vector3 position = player.transform.position - player.transform.forward * 0 + player.transform.up * crashWallDistance.y + player.transform.right * crashWallDistance.x;

        // The wall is an existing scene object that gets moved; nothing is instantiated. If it is
        // missing, the method logs and returns without setting liftStructure.
        GameObject tutoStructure = GameObject.Find("Tutorial_CrashWall");
        if (tutoStructure == null)
        {
            log.Fatal("Cannot find Tutorial_CrashWall!!! - was it renamed? Should be in tutorial level!!!");
            return;
        }
        structure = tutoStructure.transform;
        structure.position = position;
        structure.rotation = player.transform.rotation;
        structure.Rotate(0, 90, 0);

        liftStructure = true;
    }

    public IEnumerator ExecuteStepsWithBranch(
        List<TutorialStep> steps,
        int currentSubStepOffset,
        TutorialStep.TutorialStepCheckContinue breakCheck,
        List<TutorialStep> stepsAfterBreak,
        bool syncTimeToMusic)
    {
        // The inner enumerator is stepped by hand so breakCheck can be tested after each yield. If
        // breakCheck turns false, the regular steps are dropped at that point.
        IEnumerator regularSteps = this.ExecuteSteps(
            steps,
            currentSubStepOffset,
            syncTimeToMusic);
        while (regularSteps.MoveNext() && breakCheck())
        {
            yield return regularSteps.Current;
        }

        // If the regular steps end while breakCheck still holds, the after-break steps never run.
        if (breakCheck() == false)
        {
            // With this offset the after-break steps get sub-step numbers that end at
            // CurrentSubStepCount - 1, because ExecuteSteps sets currentSubStep to i plus the
            // offset.
            IEnumerator afterBreak = this.ExecuteSteps(
                stepsAfterBreak,
                this.CurrentSubStepCount - stepsAfterBreak.Count,
                syncTimeToMusic);
            while (afterBreak.MoveNext())
            {
                yield return afterBreak.Current;
            }
        }
    }


    public IEnumerator ExecuteSteps(List<TutorialStep> steps, int currentSubStepOffset, bool syncTimeToMusic)
    {
        // Clearing either continueStep or doContinue stops the run at the next step boundary.
        // CheckContinue also tests both flags, so the current step's repeat loop stops as well.
        for (int i = 0; i < steps.Count && continueStep && doContinue; i++)
        {
            currentSubStep = i + currentSubStepOffset;

            if (steps[i].InitMethod != null && continueStep && doContinue)
            {
                steps[i].InitMethod();
            }

            int counter = 0;
            // lastKeyCode is cleared at the start of each step, so a key pressed for the previous
            // step cannot complete this one.
            lastKeyCode = null;

            // The voice clip plays once per step, before the repeat loop, and only if the step
            // would actually run.
            if (CheckContinue(steps[i], counter) && steps[i].AudioSource != null)
            {
                SoundManager.Instance.PlayVoice(steps[i].AudioSource);
            }

            // Each pass shows the message again and waits. counter lets CheckContinue tell the
            // first pass from later ones.
            while (CheckContinue(steps[i], counter))
            {
                if (steps[i].Message != null && continueStep && doContinue)
                {
                    ShowMessage(steps[i].Message);

                    if (GameManager.Instance.PlayerSelfData.UniqueID >= 0)
                    {
                        if (steps[i].Message.Equals(SECRET_0_CAM))
                        {
                            WebAccess.Instance.RegisterPlaySessionStatus(10, LevelTime);
                        }
                        else if (steps[i].Message.Equals(SECRET_2_MAP))
                        {
                            WebAccess.Instance.RegisterPlaySessionStatus(TutorialStateManager.FinishedProTutorial, LevelTime);
                        }
                    }
                }
                float time = GetWaitTime(steps[i], syncTimeToMusic);
                IEnumerator wait = TimeManager.WaitForSecondsRealtime(time);
                // The wait ends early on Return or Backspace, or as soon as the step is satisfied
                // or aborted.
                while (wait.MoveNext() &&
                    lastKeyCode != KeyCode.Return &&
                    lastKeyCode != KeyCode.Backspace &&
                    CheckContinue(steps[i], counter))
                {
                    yield return wait.Current;
                }

                if (allowSkipping && lastKeyCode != null)
                {
                    // Skipping ahead: if the key just pressed belongs to step i+1 or i+2, i jumps
                    // there. That step's key then already matches, so CheckContinue ends it at
                    // once and it counts as completed. This can happen only once, because
                    // allowSkipping is cleared.
                    if (steps.Count > i + 1 && lastKeyCode == steps[i + 1].KeyCode ||
                        steps.Count > i + 2 && lastKeyCode == steps[i + 2].KeyCode)
                    {
                        if (lastKeyCode == steps[i + 1].KeyCode)
                        {
                            i++;
                        }
                        else if (steps.Count > i + 2 && lastKeyCode == steps[i + 2].KeyCode)
                        {
                            i += 2;
                        }
                        allowSkipping = false;
                    }
                }

                // Return always cuts the wait short. Unless this step accepts Return, the value is
                // cleared so it does not cut short every later wait of this step.
                if (steps[i].KeyCode != KeyCode.Return && steps[i].AlternativeKeyCode != KeyCode.Return)
                {
                    if (lastKeyCode == KeyCode.Return)
                    {
                        lastKeyCode = null;
                    }
                }
                if (lastKeyCode == KeyCode.Backspace)
                {
                    // Subtracting 2 here and then letting the for loop add 1 gives a net move of
                    // one step back. From step 0, i becomes -2 and is clamped to -1, so step 0
                    // replays.
                    i -= 2;
                    if (i < -1)
                    {
                        i = -1;
                    }
                    break;
                }

                // The counter is raised only after a full pass, so a step that has neither a key
                // nor DoRepeat runs exactly once.
                counter++;
            }
        }
    }

    private float GetWaitTime(TutorialStep step, bool syncTimeToMusic)
    {
        float time = step.WaitTime;

        // A WaitTime of -1 means wait until just before the next music cycle. If less than 1.5 s
        // is left, one more cycle is added: with 1.2 s to the next cycle the wait is 0.7 plus
        // DurationCycle.
        if (step.WaitTime == -1)
        {
            log.DebugFormat("Waiting {0} for music!", MusicManager.Instance.TimeToNextLoopStart - 0.5F);
            time = MusicManager.Instance.TimeToNextCycle - 0.5F;
            if (time < 1.5F)
            {
                time += MusicManager.Instance.DurationCycle;
            }
        }
        else if (syncTimeToMusic)
        {
            // The three preset wait lengths are replaced by music-aligned values. The long one is
            // raised in steps of two bars until it is at least 6 s, the usual one is moved by
            // whole bars into 3–6 s, and the quick one is moved by two-beat steps into 0.75–3 s.
            // Other values pass through unchanged.
            if (time == this.waitTimeLong)
            {
                time = MusicManager.Instance.TimeToNextCycle - 0.5F;
                while (time < 6)
                {
                    time += 2 * MusicManager.Instance.DurationBar;
                }
            }
            else if (time == this.waitTimeUsual)
            {
                time = MusicManager.Instance.TimeToNextCycle - 0.5F;
                // Example: with 10.5 s to the next cycle and 2 s bars, 10 becomes 8 and then 6,
                // and stops there because 6 is not above 6.
                while (time > 6)
                {
                    time -= MusicManager.Instance.DurationBar;
                }
                while (time < 3)
                {
                    time += MusicManager.Instance.DurationBar;
                }
            }
            else if (time == this.waitTimeQuick)
            {
                time = MusicManager.Instance.TimeToNextCycle - 0.5F;
                while (time > 3)
                {
                    time -= 2 * MusicManager.Instance.DurationBeat;
                }
                while (time < 0.75)
                {
                    time += 2 * MusicManager.Instance.DurationBeat;
                }
            }
        }
        return time;
    }

    private bool CheckContinue(TutorialStep step, int counter)
    {
        // A step ends as soon as the last key matches its key or its alternative. A null key on
        // the step never matches here.
        if ((step.KeyCode != null && lastKeyCode == step.KeyCode) ||
            (step.AlternativeKeyCode != null && lastKeyCode == step.AlternativeKeyCode))
        {
            return false;
        }
        // Otherwise the step continues while it repeats, waits for a key, or is on its first pass,
        // and while its check routine (if any) returns true and both continue flags are set.
        return (
            ((step.DoRepeat || step.KeyCode != null || counter == 0) &&
            (step.CheckRoutine == null || step.CheckRoutine())) &&
            (continueStep && doContinue));
    }

    private void ShowMessage(string format, params object[] args)
    {
        if (!string.IsNullOrEmpty(format))
        {
            GUISystemMessages.Instance.ShowGameMessage(string.Format(format, args));
        }
    }

    private void ResetCyclesSpawned()
    {
        cyclesSpawned = false;
    }

    private void InitCrashRegistered()
    {
        crashRegistered = false;
    }

    private bool HasNotCrashedYet()
    {
        return !crashRegistered;
    }

    private void StartWaitingForAction()
    {
        waitForAction = true;
    }

    private void StopWaitingForAction()
    {
        waitForAction = false;
    }

    void InitLiftStructureDown()
    {
        liftStructureDown = true;
    }

    void SpawnCrashWall()
    {
        CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;
        // Unlike the back wall, this wall is placed ahead of the player using all three
        // crashWallDistance components.
        Vector3 position = player.transform.position + player.transform.forward * crashWallDistance.z + player.transform.up * crashWallDistance.y + player.transform.right * crashWallDistance.x;
        // X and Y are snapped to multiples of 10 and Z is left as is. For example 37 becomes 40.
        // Because RoundToInt rounds halves to even, 45 becomes 40.
        position.x = Mathf.RoundToInt(position.x / 10) * 10;
        position.y = Mathf.RoundToInt(position.y / 10) * 10;

        GameObject tutoStructure = GameObject.Find("Tutorial_CrashWall");
        if (tutoStructure == null)
        {
            log.Fatal("Cannot find Tutorial_CrashWall!!! - was it renamed? Should be in tutorial level!!!");
            return;
        }
        structure = tutoStructure.transform;
        structure.position = position;
        structure.rotation = player.transform.rotation;

        liftStructure = true;
    }

    IEnumerator SpawnPowerUps()
    {
        yield return new WaitForSeconds(0.1F);
        CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;
        // Entry i of powerUpPositions gets power-up type i, so the array order follows the enum
        // order. There is a 0.5 s pause between spawns.
        for (int i = 0; i < this.powerUpPositions.Length; i++)
        {
            Vector3 position = player.transform.position + player.transform.forward * this.powerUpPositions[i].z + player.transform.up * this.powerUpPositions[i].y + player.transform.right * this.powerUpPositions[i].x;
            this.SpawnPowerUp((PowerUp.PowerUpType)i, position, this.fallingPowerups);
            yield return new WaitForSeconds(0.5F);
        }
    }

    private CycleParameters SpawnCycle(string name, Color color, Vector3 position, Quaternion rotation)
    {
        return SpawnCycle(name, color, position, rotation, false);
    }

    public static CycleParameters SpawnCycle(string name, Color color, Vector3 position, Quaternion rotation, bool useAI)
    {
        // Every cycle uses the same vehicle prefab and gets the next value of cycleID, which
        // counts downward, so each spawned cycle has a new ID.
        Transform cycle = (Transform)Instantiate(PlayerData.GetPrefabFromVehicleType(PlayerData.VehicleType.TRaceONCycleV10), position, rotation);

        CycleParameters cycleParams = cycle.GetComponent<CycleParameters>();

        GameGroupData gameGroup = GameManager.Instance.CurrentGameGroup;
        PlayerData playerData = new PlayerData(cycleID--, name, color);
        playerData.CycleParameters = cycleParams;
        cycleParams.PlayerData = playerData;
        cycleParams.PlayerData.ProactiveLevel = 0;
        cycleParams.PlayerData.DifficultyLevel = 2;
        cycleParams.PlayerData.GameGroup = gameGroup;
        cycleParams.PlayerData.IsUserControlled = false;
        // The private overload passes false, so tutorial cycles are marked as network-controlled
        // and are driven only by the turns queued above.
        cycleParams.PlayerData.IsNetworkControlled = !useAI;
        cycleParams.PullColorFromPlayer();

        cycleParams.name = string.Format("Cycle: {0}", playerData.PlayerName);
        cycleParams.rigidbody.WakeUp();
        cycleParams.moveCycleDigitally.cycleCollisions.SetReady();
        cycleParams.MoveCycleDigitally.PowerUpHandler.isSaviorMode = false;
        cycleParams.StartEngine();
        return cycleParams;
    }

    /// <summary>
    /// Eases the time scale down to BulletTimeScale over 0.2 real seconds, holds it for 13 real
    /// seconds, and then eases back to 1 over 2 s. Real time is used because scaled time is what is
    /// being slowed.
    /// </summary>
    IEnumerator ProTestBulletTime()
    {
        TimeManager timeManager = GameManager.Instance.CurrentGameGroup.TimeManager;
        timeManager.IsBulletTime = true;
        float frac = 0;
        float startTime = Time.realtimeSinceStartup;
        if (!CameraManager.Instance.UseMobileCam)
        {
            CameraManager.Instance.CameraMainFollowSide.StartCrazyTutorialTurn();
        }
        while (Time.realtimeSinceStartup - startTime < 0.2F)
        {
            frac = (Time.realtimeSinceStartup - startTime) / 0.2F;
            timeManager.TimeScale = Mathfx.Hermite(1, timeManager.BulletTimeScale, frac);
            // The music pitch moves half as far as the time scale: a scale of 0.2 gives a pitch of
            // 0.6.
            MusicManager.Instance.CurrentTrackAudioSource.pitch = 1 - (1 - timeManager.TimeScale) / 2;
            yield return new WaitForEndOfFrame();
        }
        timeManager.TimeScale = timeManager.BulletTimeScale;
        MusicManager.Instance.CurrentTrackAudioSource.pitch = 1 - (1 - timeManager.TimeScale) / 2;
        IEnumerator wait = TimeManager.WaitForSecondsRealtime(13);
        while (wait.MoveNext())
        {
            yield return wait.Current;
        }

        startTime = Time.realtimeSinceStartup;
        if (!CameraManager.Instance.UseMobileCam)
        {
            CameraManager.Instance.CameraMainFollowSide.EndCrazyTutorialTurn();
        }
        while (Time.realtimeSinceStartup - startTime < 2)
        {
            frac = (Time.realtimeSinceStartup - startTime) / 2;
            timeManager.TimeScale = Mathfx.Hermite(timeManager.BulletTimeScale, 1, frac);
            MusicManager.Instance.CurrentTrackAudioSource.pitch = 1 - (1 - timeManager.TimeScale) / 2;
            yield return new WaitForEndOfFrame();
        }
        // Ends at exactly 1, because the ease loop stops at a fraction just below 1.
        MusicManager.Instance.CurrentTrackAudioSource.pitch = 1;
        timeManager.TimeScale = 1;
        timeManager.IsBulletTime = false;
    }

    private void SpawnPowerUp(PowerUp.PowerUpType type, Vector3 position, List<Transform> listToAddTo)
    {
        // The new power-up is added to the given list, and its falling sound plays with a random
        // pitch between 0.93 and 1.08 so repeated drops sound different.
        Transform powerupObj = (Transform)Instantiate(this.powerUpPrefab);
        powerupObj.position = position;
        PowerUp powerUp = powerupObj.GetComponent<PowerUp>();
        powerUp.powerUpType = type;
        powerUp.Activate();
        listToAddTo.Add(powerupObj);

        powerUp.powerUpFalling.pitch = UnityEngine.Random.Range(0.93F, 1.08F);
        SoundManager.Instance.PlayEffect(powerUp.powerUpFalling);
    }

    void SpawnJumpPlatform01()
    {
        SpawnJumpPlatform(1);
    }

    void SpawnJumpPlatform02()
    {
        SpawnJumpPlatform(2);
    }

    void SpawnJumpPlatform(int number)
    {
        CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;
        Vector3 position = player.transform.position + player.transform.forward * jumpPlatformDistance.z + player.transform.up * jumpPlatformDistance.y + player.transform.right * jumpPlatformDistance.x;

        // The number is written after a fixed 0, so 1 gives "Tutorial_JumpFloor_01" and 2 gives
        // "Tutorial_JumpFloor_02".
        string name = string.Format("Tutorial_JumpFloor_0{0}", number);
        GameObject tutoStructure = GameObject.Find(name);
        if (tutoStructure == null)
        {
            log.FatalFormat("Cannot find {0}!!! - was it renamed? Should be in tutorial level!!!", name);
            return;
        }
        structure = tutoStructure.transform;
        structure.position = position;
        structure.rotation = player.transform.rotation;

        liftStructure = true;
    }

    private enum SpecialOperation
    {
        NoOp = 0,

        AlmostFailed = 1,
        DoesntKnowCockpitView = 2,
        DoesntKnowOverview = 3,
        DoesntKnowCloseCameraDistance = 4,
        DoesntKnowLockingBehind = 5,
        TurnsLeftToCrashAIs = 6
    }

    public void IncreaseAllowedLevel()
    {
        // Only ever raises MaxAllowedProStep, to the step after the current one. It never lowers
        // it.
        if (MaxAllowedProStep < currentStep + 1)
        {
            MaxAllowedProStep = currentStep + 1;
        }
    }

    void SpawnCameraAutomationStructure()
    {
        CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;
        Vector3 position = player.transform.position + player.transform.forward * structureDistance.z + player.transform.up * structureDistance.y + player.transform.right * structureDistance.x;

        GameObject cameraDemonstrator = GameObject.Find("Tutorial_CameraDemo");
        if (cameraDemonstrator == null)
        {
            log.Fatal("Cannot find Tutorial_CameraDemo!!! - was it renamed? Should be in tutorial level!!!");
            return;
        }

        // The demo's audio plays when it appears and again when DestroyCameraAutomationStructure
        // sends it down.
        SoundManager.Instance.PlayEffect(cameraDemonstrator.audio);
        
        structure = cameraDemonstrator.transform;
        structure.position = position;
        structure.rotation = player.transform.rotation;

        liftStructure = true;
    }

    void DestroyCameraAutomationStructure()
    {
        GameObject cameraDemonstrator = GameObject.Find("Tutorial_CameraDemo");
        // Nothing is destroyed here: liftStructureDown is set and the held structure is sent down.
        if (structure != null)
        {
            SoundManager.Instance.PlayEffect(cameraDemonstrator.audio);
            liftStructureDown = true;
        }
    }

    public enum TutorialLevel
    {
        Newbie,
        Amateur,
        Pro
    }

    void InitHighLightTutorialNavigation()
    {
        StartCoroutine(HighLightTutorialNavigation());
    }

    IEnumerator HighLightTutorialNavigation()
    {
        // Fades the navigation box out and in after 3.3 s, then bumps it three times 0.25 s apart,
        // so the sequence lasts 5.3 s.
        yield return new WaitForSeconds(3.3F);
        AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.FadeOutIn);
        yield return new WaitForSeconds(1.5F);
        AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.Bump);
        yield return new WaitForSeconds(0.25F);
        AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.Bump);
        yield return new WaitForSeconds(0.25F);
        AnimEffectBox.AEBInstance.StartAnimation(AnimEffectBox.AnimType.Bump);
    }

    public void InstantKarma()
    {
        // {0} is filled with the player's name.
        ShowMessage("I TOLD YOU NOT TO DO THAT! ;-) ... well, even if they are only AIs, " +
            "you shouldn't try shooting them, {0} ... sorry about that, but you'll have to start over, I call this 'instant karma'! ;-)", this.PlayerName);
    }
}
