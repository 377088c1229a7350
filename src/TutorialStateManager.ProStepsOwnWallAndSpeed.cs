/*
 * Scripts three advanced tutorial lessons: removing the player's own trace-wall with a Drop Wall
 * power-up, slowing down through a small maze, and speeding up away from two escorting cycles,
 * plus the opening of the wall-shooting lesson. Each ExecuteProSteps method builds a list of
 * TutorialStep entries and pumps an inner step executor, so the lesson ends only when its last
 * step has run. Step callbacks start coroutines that place power-ups, move scene structures in
 * front of the player and spawn scripted cycles that turn on timers. Those coroutines share
 * cyclesSpawned, which blocks a second spawn until ResetCyclesSpawned runs, and the structure,
 * liftStructure and liftStructureDown fields, which hand over the object being raised or lowered.
 * Most scripted actions are gated on HasNotCrashedYet or on currentStep, so a player crash or a
 * step change halts them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class TutorialStateManager : AnimEffectBox {

    /// <summary>
    /// Initialization is for powerup dropwall.
    /// </summary>
    public void InitSpawnPowerUpRemoveOwnWall() {
        // SpawnPowerUp is an iterator, so its body runs only when started as a coroutine; calling
        // it directly would spawn nothing.
        StartCoroutine(this.SpawnPowerUp(PowerUp.PowerUpType.DropWall, this.powerUpPositionDropWall));
    }

    /// <summary>
    /// Spawns cycles for dropwall.
    /// </summary>
    public void InitSpawnCyclesRemoveOwnWall() {
        // SpawnCrashWallLeft sets cyclesSpawned before its first yield, and StartCoroutine runs a
        // coroutine up to its first yield at once, so a repeated call blocks right away until
        // ResetCyclesSpawned.
        if(!this.cyclesSpawned) {
            // The three coroutines run in parallel: the crash wall appears after a short step
            // delay, and both cycles wait for the next music cycle before acting.
            StartCoroutine(SpawnCrashWallLeft());
            StartCoroutine(SpawnCyclesRemoveOwnWallLeft());
            StartCoroutine(SpawnCyclesRemoveOwnWallRight());
        }
    }

    /// <summary>
    /// Places the scene object named Tutorial_CrashWall relative to the player and flags it for
    /// lifting. If the object is missing it only logs, and structure keeps its old value.
    /// </summary>
    private IEnumerator SpawnCrashWallLeft() {
        this.cyclesSpawned = true;
        yield return new WaitForSeconds(this.GetWaitTime(new TutorialStep(this.waitTimeQuick), true));
        CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;
        // The offset is applied along the player's own axes, x to the right, y up and z forward,
        // so the wall lands relative to the player's heading. For example, (0, 0, 40) puts it 40
        // units straight ahead whichever way the player faces.
        Vector3 position = player.transform.position + (player.transform.forward * this.crashWallDropWallDistance.z) + (player.transform.up * this.crashWallDropWallDistance.y) + (player.transform.right * this.crashWallDropWallDistance.x);
        GameObject crashWall = GameObject.Find("Tutorial_CrashWall");
        if(crashWall == null) {
            log.Fatal("Cannot find Tutorial_CrashWall!!! - was it renamed? Should be in tutorial level!!!");
        }
        else {
            this.structure = crashWall.transform;
            this.structure.position = position;
            this.structure.rotation = player.transform.rotation;
            this.liftStructure = true;
        }
    }

    /// <summary>
    /// Drives the cyan left cycle. powerUpDrowWallTurnTimesLeft is read as follows: all entries but
    /// the last two come before right turns, the second-to-last comes before a left turn, and the
    /// last is the wait before the cycle is crashed. With five entries, indices 0 to 2 give three
    /// right turns, 3 a left turn and 4 the final wait. The array needs at least two entries.
    /// </summary>
    private IEnumerator SpawnCyclesRemoveOwnWallLeft() {
        CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;
        yield return new WaitForSeconds(MusicManager.Instance.TimeToNextCycle);
        // The player's walls are removed before the cycle spawns next to the player.
        player.MoveCycleDigitally.RemoveWalls(false, true, false);
        Vector3 posLeft = player.transform.position + (player.transform.right * this.powerUpDropWallCycle[0].x) + (player.transform.up * this.powerUpDropWallCycle[0].y) + (player.transform.forward * this.powerUpDropWallCycle[0].z);
        CycleParameters leftie = this.SpawnCycle(string.Empty, new Color(0F, 1F, 1F, 1F), posLeft, player.transform.rotation);
        // The loop condition also checks for a crash, so a player crash ends the turn sequence
        // early and the code skips to the final left turn and crash.
        for(int i = 0; i < this.powerUpDrowWallTurnTimesLeft.Length - 2 && this.HasNotCrashedYet(); i++) {
            if(this.HasNotCrashedYet() && leftie != null) {
                yield return new WaitForSeconds(this.powerUpDrowWallTurnTimesLeft[i]);
            }
            if(this.HasNotCrashedYet() && leftie != null) {
                leftie.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
            }
        }
        yield return new WaitForSeconds(this.powerUpDrowWallTurnTimesLeft[this.powerUpDrowWallTurnTimesLeft.Length - 2]);
        if(leftie != null && this.HasNotCrashedYet()) {
            leftie.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
        }
        if(leftie != null && this.HasNotCrashedYet()) {
            yield return new WaitForSeconds(this.powerUpDrowWallTurnTimesLeft[this.powerUpDrowWallTurnTimesLeft.Length - 1]);
        }
        // The spawned cycle is ended through its collision handler whether or not the player
        // crashed.
        if(leftie != null) {
            leftie.moveCycleDigitally.CycleCollisions.CycleCrashed(leftie.collider, null);
        }
        // The flag is cleared here even if the right cycle is still running; whichever cycle
        // coroutine finishes first clears it.
        this.ResetCyclesSpawned();            
        if(this.HasNotCrashedYet()) {
            yield return new WaitForSeconds(4F);
        }
        // This is set whether or not the player crashed, so the crash wall is lowered in both
        // cases.
        this.liftStructureDown = true;
        if(this.HasNotCrashedYet()) {
            this.InitSpawnPowerUpRemoveOwnWall();
            this.ShowMessage("Here comes the remedy!");
            // The inner wait enumerator is pumped by hand rather than yielded whole, so a player
            // crash can cut the three-second wait short.
            IEnumerator waitDropWall = GameManager.Instance.CurrentGameGroup.TimeManager.WaitForSecondsRealtime(3F);
            while(waitDropWall.MoveNext() && this.HasNotCrashedYet()) {
                yield return waitDropWall.Current;
            }
            // The hint depends on whether the map camera's GameObject is active.
            if(CameraManager.Instance.CameraMap.gameObject.active) {
                this.ShowMessage("As you have a Map, you can see");
            }
            else {
                this.ShowMessage("If you had a Map, you could immediately see");
            }
        }
        // Polls every 0.1 seconds until the player holds at least one Drop Wall power-up or
        // crashes. If neither happens, this coroutine keeps waiting.
        while(GameManager.Instance.PlayerSelfData.PowerUpCount(PowerUp.PowerUpType.DropWall) < 1 && this.HasNotCrashedYet()) {
            yield return new WaitForSeconds(0.1F);
        }
        if(this.HasNotCrashedYet()) {
            this.ShowMessage("And when you feel really desperate: Press R to remove your own trace-wall (Trace OFF)...");
        }
    }

    /// <summary>
    /// Drives the yellow right cycle. Entry 0 of powerUpDrowWallTurnTimesRight is a spawn delay,
    /// not a turn. Entries 1 up to Length-3 each come before a right turn, Length-2 comes before a
    /// jump, and Length-1 is the wait before the crash. With six entries: 0 delays the spawn, 1 to
    /// 3 give right turns, 4 comes before the jump and 5 before the crash.
    /// </summary>
    private IEnumerator SpawnCyclesRemoveOwnWallRight() {
        yield return new WaitForSeconds(MusicManager.Instance.TimeToNextCycle);
        // The player is read after the first wait, so the spawn offset is measured from where the
        // player is at that moment.
        CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;
        yield return new WaitForSeconds(this.powerUpDrowWallTurnTimesRight[0]);
        Vector3 posRight = player.transform.position + (player.transform.right * this.powerUpDropWallCycle[1].x) + (player.transform.up * this.powerUpDropWallCycle[1].y) + (player.transform.forward * this.powerUpDropWallCycle[1].z);
        CycleParameters rightie = this.SpawnCycle(string.Empty, new Color(1F, 1F, 0F, 1F), posRight, player.transform.rotation);
        for(int i = 1; i < this.powerUpDrowWallTurnTimesRight.Length - 2 && this.HasNotCrashedYet(); i++) {
            if(rightie != null && this.HasNotCrashedYet()) {
                yield return new WaitForSeconds(this.powerUpDrowWallTurnTimesRight[i]);
            }
            if(rightie != null && this.HasNotCrashedYet()) {
                rightie.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
            }
        }
        if(rightie != null && this.HasNotCrashedYet()) {
            yield return new WaitForSeconds(this.powerUpDrowWallTurnTimesRight[this.powerUpDrowWallTurnTimesRight.Length - 2]);
        }
        if(rightie != null && this.HasNotCrashedYet()) {
            // The cycle is given a Jump power-up just before its handler's Jump is called.
            rightie.PlayerData.AddPowerUp(PowerUp.PowerUpType.Jump);
            rightie.MoveCycleDigitally.PowerUpHandler.Jump();
        }
        if(rightie != null && this.HasNotCrashedYet()) {
            yield return new WaitForSeconds(this.powerUpDrowWallTurnTimesRight[this.powerUpDrowWallTurnTimesRight.Length - 1]);
        }
        // The cycle is ended even if the player crashed, and the flag is then cleared so the step
        // can spawn again.
        if(rightie != null) {
            rightie.moveCycleDigitally.CycleCollisions.CycleCrashed(rightie.collider, null);
        }
        this.ResetCyclesSpawned();
    }

    /// <summary>
    /// Slow-down lesson. It runs its steps through the branching executor and uses HasNotCrashedYet
    /// as the condition; on a crash it switches to stepsAfterFailure, which ends in
    /// RepeatCurrentStep.
    /// </summary>
    public IEnumerator ExecuteProSteps6() {
        List<TutorialStep> steps = new List<TutorialStep>();
        // The first step's callback places the two SlowDown power-ups, and a later step's callback
        // places the maze.
        steps.Add(new TutorialStep(this.waitTimeLong, InitSpawnPowerUpsSlowDown, null, false, "Why would anyone want to slow down in this game?"));
        steps.Add(new TutorialStep(this.waitTimeUsual, "Let me give you an advice, {0} - use the camera wisely for this!", this.PlayerName));
        steps.Add(new TutorialStep(this.waitTimeUsual, SpawnSlowDownMaze, null, false, "Because now I will show you! ;-)"));
        // Key steps accept either key, so S and the down arrow work the same.
        steps.Add(new TutorialStep(this.waitTimeLong, KeyCode.S, KeyCode.DownArrow, "Slow down is activated by cursor DOWN or S - do this twice a little before that little maze!"));
        steps.Add(new TutorialStep(this.waitTimeLong, KeyCode.S, KeyCode.DownArrow, "And again!"));
        steps.Add(new TutorialStep(this.waitTimeLong, "Good! Now concentrate!"));
        steps.Add(new TutorialStep(this.waitTimeUsual));
        steps.Add(new TutorialStep(this.waitTimeUsual, "Very well done, {0}!", this.PlayerName));
        // This branch is taken while the next step is not yet unlocked. For example, with
        // CurrentStep 5 and MaxAllowedProStep 5, 5 < 6 holds and the three extra lines appear.
        // With MaxAllowedProStep 6, a single empty step is added instead.
        if(this.MaxAllowedProStep < (this.CurrentStep + 1)) {
            steps.Add(new TutorialStep(this.waitTimeUsual, "Sometimes, being slow is the best thing you could do ..."));
            steps.Add(new TutorialStep(this.waitTimeUsual, "There was a time when you could even go backwards with this ..."));
            steps.Add(new TutorialStep(-1F, "... but that bug has been fixed :-)"));
        }
        else {
            steps.Add(new TutorialStep(-1F, string.Empty));
        }
        steps.Add(new TutorialStep(this.waitTimeUsual, InitTransitionSound, null, false, "So, {0} - now you might want to try rushing things!", this.PlayerName));
        // Set after the conditional steps are added, so it matches the real count: 12 on the first
        // run and 10 on a replay.
        this.currentSubStepCount = steps.Count;
        List<TutorialStep> stepsAfterFailure = new List<TutorialStep>();
        stepsAfterFailure.Add(new TutorialStep(this.waitTimeUsual, InitLiftStructureDown, null, false, "Sorry - you should repeat this ..."));
        stepsAfterFailure.Add(new TutorialStep(this.waitTimeQuick, RepeatCurrentStep, null, false, "Practice using the SlowDown-power-up to make it!"));
        // Called before the executor starts, because HasNotCrashedYet is the branch condition for
        // every step.
        this.InitCrashRegistered();
        IEnumerator doSteps = ExecuteStepsWithBranch(steps, 0, HasNotCrashedYet, stepsAfterFailure, true);
        // Each value from the inner executor is yielded in turn, so this iterator runs it inside
        // the caller's coroutine and finishes only when it does.
        while(doSteps.MoveNext()) {
            yield return doSteps.Current;
        }
    }

    /// <summary>
    /// Callback for the last slow-down step: it lowers the maze and plays the transition effect.
    /// </summary>
    private void InitTransitionSound() {
        this.liftStructureDown = true;
        MusicManager.Instance.PlayTransition(MusicManager.TransitionsEffects.AnyKeyCloseToFinish);
    }

    /// <summary>
    /// Initialization for spawning powerup at slow down part.
    /// </summary>
    public void InitSpawnPowerUpsSlowDown() {
        // Needs at least two entries in powerUpPositionSlowDown; each entry gets its own SlowDown
        // power-up.
        StartCoroutine(this.SpawnPowerUp(PowerUp.PowerUpType.SlowDown, this.powerUpPositionSlowDown[0]));
        StartCoroutine(this.SpawnPowerUp(PowerUp.PowerUpType.SlowDown, this.powerUpPositionSlowDown[1]));
    }

    /// <summary>
    /// Places Tutorial_SlowDownMaze ahead of the player along the player's axes, plays the maze's
    /// own audio and flags it for lifting.
    /// </summary>
    private void SpawnSlowDownMaze() {
        CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;
        Vector3 position = player.transform.position + (player.transform.forward * this.slowDownMazeDistance.z) + (player.transform.up * this.slowDownMazeDistance.y) + (player.transform.right * this.slowDownMazeDistance.x);
        // x and y are snapped to the nearest multiple of 10, and z is left as is. For example,
        // 123.4 becomes 12.34, rounds to 12 and gives 120, while 127 gives 130. Mathf.RoundToInt
        // rounds a .5 to the even neighbour, so 125 gives 120.
        position.x = Mathf.RoundToInt(position.x * 0.1F) * 10F;
        position.y = Mathf.RoundToInt(position.y * 0.1F) * 10F;
        GameObject slowDownMaze = GameObject.Find("Tutorial_SlowDownMaze");
        if(slowDownMaze == null) {
            log.Fatal("Cannot find Tutorial_SlowDownMaze!!! - was it renamed? Should be in tutorial level!!!");
        }
        else {
            SoundManager.Instance.PlayEffect(slowDownMaze.audio);
            this.structure = slowDownMaze.transform;
            this.structure.position = position;
            this.structure.rotation = player.transform.rotation;
            this.liftStructure = true;
        }
    }
    
    /// <summary>
    /// Speed-up lesson, built the same way as the slow-down one. The first step spawns the
    /// escorting cycles, and the power-up step passes CheckPowerUpSpeedUpNotCollected as its second
    /// delegate.
    /// </summary>
    public IEnumerator ExecuteProSteps7() {
        List<TutorialStep> steps = new List<TutorialStep>();
        // The -1 wait matches other steps in these lists that use -1 in the same position.
        steps.Add(new TutorialStep(-1F, InitSpawnCyclesSpeedUp, null, false, "{0}! This looks like trouble ...", PlayerName));
        steps.Add(new TutorialStep(this.waitTimeLong, InitSpawnPowerUpSpeedUp, CheckPowerUpSpeedUpNotCollected, false, "But here comes the solution!"));
        steps.Add(new TutorialStep(this.waitTimeLong, KeyCode.UpArrow, KeyCode.W, "As you may have suspected: Use the UP arrow key, or W, to speed up!"));
        steps.Add(new TutorialStep(this.waitTimeUsual, "Good - this just probably saved you!"));
        steps.Add(new TutorialStep(this.waitTimeUsual, "You can stack speed-ups and use a couple of them at the same time."));
        steps.Add(new TutorialStep(-1F, "But there's a maximum speed cap."));
        steps.Add(new TutorialStep(this.waitTimeUsual, InitHarshFadeOut, null, false, "So, {0} - we're ready to move on!", this.PlayerName));
        // This lesson always has seven steps.
        this.currentSubStepCount = steps.Count;
        List<TutorialStep> stepsAfterFailure = new List<TutorialStep>();
        stepsAfterFailure.Add(new TutorialStep(this.waitTimeUsual, "Hm ... is using speed ups so hard?"));
        stepsAfterFailure.Add(new TutorialStep(this.waitTimeQuick, RepeatCurrentStep, null, false, "Let's repeat this ..."));
        this.InitCrashRegistered();
        IEnumerator doSteps = ExecuteStepsWithBranch(steps, 0, HasNotCrashedYet, stepsAfterFailure, true);
        while(doSteps.MoveNext()) {
            yield return doSteps.Current;
        }
    }

    /// <summary>
    /// These wrappers take no arguments so they can be passed as step callbacks.
    /// </summary>
    private void InitHarshFadeOut() {
        StartCoroutine(this.HarshFadeOutStart(false));
    }

    private void InitHarshFadeOutWithFadeToWhite() {
        StartCoroutine(this.HarshFadeOutStart(true));
    }

    /// <summary>
    /// Starts a four-second music fade two seconds after the call. Fading to white is requested
    /// only when asked for and when the mobile camera is not in use.
    /// </summary>
    public IEnumerator HarshFadeOutStart(bool withFadeToWhite) {
        yield return new WaitForSeconds(2F);
        MusicManager.Instance.HarshFadeOut(4F);
        if(withFadeToWhite && !CameraManager.Instance.UseMobileCam) {
            ExplosionCamera exploCam = CameraManager.Instance.CameraMainFollowSide.GetComponent<ExplosionCamera>();
            exploCam.FadeToWhite();
        }
    }

    /// <summary>
    /// After three seconds this switches off the map camera and the HUD, fades the music over one
    /// second and runs the fade-to-white and Zipp camera effects unless the mobile camera is in
    /// use. It then makes the player cycle inactive, plays the drum ending and stops the power-up
    /// area's sound.
    /// </summary>
    public IEnumerator ZippFadeOut() {
        yield return new WaitForSeconds(3F);
        CameraManager.Instance.CameraMap.enabled = false;
        GUIMainConfig.Instance.DisableHUD = true;
        MusicManager.Instance.HarshFadeOut(1F);
        if(!CameraManager.Instance.UseMobileCam) {
            ExplosionCamera exploCam = CameraManager.Instance.CameraMainFollowSide.GetComponent<ExplosionCamera>();
            exploCam.FadeToWhite();
            exploCam.Zipp();
        }
        CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;
        player.MoveCycleDigitally.MakeInactive();
        // The enum value is cast to an index, so the DrumsEnding position must exist in
        // soundTrackTransitions.
        SoundManager.Instance.PlayEffect(MusicManager.Instance.soundTrackTransitions[(int)MusicManager.TransitionsEffects.DrumsEnding]);
        GameObject powerUpArea = GameObject.Find("PowerUpAreaParticles");
        SoundManager.Instance.Stop(powerUpArea.audio);
    }

    /// <summary>
    /// Spawns the speed up powerup.
    /// </summary>
    public void InitSpawnPowerUpSpeedUp() {
        // The power-up appears at powerUpPositionMap.
        StartCoroutine(this.SpawnPowerUp(PowerUp.PowerUpType.SpeedUp, this.powerUpPositionMap));
    }

    /// <summary>
    /// Returns true while the player holds no SpeedUp power-up.
    /// </summary>
    private bool CheckPowerUpSpeedUpNotCollected() {
        PlayerData self = GameManager.Instance.PlayerSelfData;
        return self.PowerUpCount(PowerUp.PowerUpType.SpeedUp) < 1;
    }

    public void InitSpawnCyclesSpeedUp() {
        // SpawnCyclesSpeedUp sets cyclesSpawned before its first yield, so the guard applies
        // straight away.
        if(!this.cyclesSpawned) {
            StartCoroutine(this.SpawnCyclesSpeedUp());
        }
    }

    /// <summary>
    /// Spawns two cycles on either side of the player, one dark grey and one dark blue, and scripts
    /// them until currentStep differs from myStep. Every turn and wait checks that value, so moving
    /// to another step stops the script at the next check.
    /// </summary>
    private IEnumerator SpawnCyclesSpeedUp() {
        int myStep = 6;
        this.cyclesSpawned = true;
        CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;
        // The player's walls are removed before the two cycles spawn beside the player.
        player.MoveCycleDigitally.RemoveWalls(false, true, false);
        Vector3 posLeft = player.transform.position + (player.transform.right * this.powerUpSpeedUpCycle[0].x) + (player.transform.up * this.powerUpSpeedUpCycle[0].y) + (player.transform.forward * this.powerUpSpeedUpCycle[0].z);
        CycleParameters leftie = this.SpawnCycle("Mr. Mean", new Color(0.2F, 0.2F, 0.2F, 1F), posLeft, player.transform.rotation);
        Vector3 posRight = player.transform.position + (player.transform.right * this.powerUpSpeedUpCycle[1].x) + (player.transform.up * this.powerUpSpeedUpCycle[1].y) + (player.transform.forward * this.powerUpSpeedUpCycle[1].z);
        CycleParameters rightie = this.SpawnCycle("Dr. Evil", new Color(0.1F, 0.1F, 0.4F, 1F), posRight, player.transform.rotation);
        // Gives each cycle two SpeedUp power-ups, a quarter second apart, and applies each one at
        // once through ChangeSpeed.
        for(int i = 0; i < 2 && this.currentStep == myStep; i++) {
            yield return new WaitForSeconds(0.25F);
            leftie.PlayerData.AddPowerUp(PowerUp.PowerUpType.SpeedUp);
            leftie.MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SpeedUp);
            rightie.PlayerData.AddPowerUp(PowerUp.PowerUpType.SpeedUp);
            rightie.MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SpeedUp);
        }
        if(this.currentStep == myStep) {
            yield return new WaitForSeconds(3F);
        }
        // Each cycle turns outward and then, 0.65 and 0.7 seconds later, turns back the other way,
        // which shifts both cycles sideways onto parallel lanes.
        if(leftie != null && this.currentStep == myStep) {
            leftie.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
        }
        if(rightie != null && this.currentStep == myStep) {
            rightie.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
        }
        yield return new WaitForSeconds(0.65F);
        if(leftie != null && this.currentStep == myStep) {
            leftie.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
        }
        yield return new WaitForSeconds(0.05F);
        if(rightie != null && this.currentStep == myStep) {
            rightie.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
        }
        if(this.currentStep == myStep) {
            yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBar);
        }
        // Once per music bar, each cycle zigzags with two opposite turns 0.1 seconds apart, the
        // two cycles mirroring each other. The loop ends when either cycle becomes null, which
        // Unity's == operator also reports for destroyed objects, or when the step changes.
        while(leftie != null && rightie != null && this.currentStep == myStep) {
            if(leftie != null && this.currentStep == myStep) {
                leftie.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
            }
            if(rightie != null && this.currentStep == myStep) {
                rightie.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
            }
            yield return new WaitForSeconds(0.1F);
            if(leftie != null && this.currentStep == myStep) {
                leftie.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
            }
            if(rightie != null && this.currentStep == myStep) {
                rightie.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
            }
            if(this.currentStep == myStep) {
                yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBar);
            }
        }
        // If only one cycle is left, it keeps turning: the left one turns right twice, a bar
        // apart, then again; the right one turns left three times, a beat apart.
        if(leftie != null && this.currentStep == myStep) {
            leftie.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
        }
        if(leftie != null && this.currentStep == myStep) {
            yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBar);
        }
        if(leftie != null && this.currentStep == myStep) {
            leftie.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
        }
        if(leftie != null && this.currentStep == myStep) {
            yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBar);
        }
        if(leftie != null && this.currentStep == myStep) {
            leftie.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
        }
        if(rightie != null && this.currentStep == myStep) {
            rightie.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
        }
        if(rightie != null && this.currentStep == myStep) {
            yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBeat);
        }
        if(rightie != null && this.currentStep == myStep) {
            rightie.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
        }
        if(rightie != null && this.currentStep == myStep) {
            yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBeat);
        }
        if(rightie != null && this.currentStep == myStep) {
            rightie.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
        }
        // Cycles are crashed here only if the tutorial has moved to another step. If the step is
        // unchanged, they are left running.
        if(rightie != null && this.currentStep != myStep) {
            rightie.MoveCycleDigitally.CycleCollisions.CycleCrashed(rightie.collider, null);
        }
        if(leftie != null && this.currentStep != myStep) {
            leftie.MoveCycleDigitally.CycleCollisions.CycleCrashed(leftie.collider, null);
        }
        this.ResetCyclesSpawned();
    }

    /// <summary>
    /// Wall-shooting lesson. It uses the plain ExecuteSteps executor, so it has no failure branch
    /// and no crash reset. First runs get a longer text with two voice clips from the VoiceFiles_08
    /// manager, and replays get shorter text.
    /// </summary>
    public IEnumerator ExecuteProSteps8() {
        AudioFileManager afm = AudioFileManager.GetInstanceByName("VoiceFiles_08");
        List<TutorialStep> steps = new List<TutorialStep>();
        if(this.MaxAllowedProStep < (this.CurrentStep + 1)) {
            steps.Add(new TutorialStep(this.waitTimeLong, "Relax, and take a deep breath, {0}!", this.PlayerName));
            steps.Add(new TutorialStep(this.waitTimeLong, "Experience the unexpected, right?"));
            steps.Add(new TutorialStep(this.waitTimeUsual, "Right! That's what this game really is about!"));
            // Indices 0 and 1 of the voice file manager go with these two lines; this step has a
            // fixed wait of 8.1 seconds instead of one of the shared wait times.
            steps.Add(new TutorialStep(8.1F, afm.GetFile(0), "A true master expects nothing, but is prepared for everything ..."));
            steps.Add(new TutorialStep(this.waitTimeUsual, afm.GetFile(1), "... which is one of the keys to seeing what's going on below the surface!"));
            steps.Add(new TutorialStep(this.waitTimeUsual, "I just had to get that straight before giving you shooting powers ;-)"));
            steps.Add(new TutorialStep(this.waitTimeUsual, "So, it's time to learn about shooting trace-walls, {0}", this.PlayerName));
            steps.Add(new TutorialStep(this.waitTimeQuick, InitSpawnPowerUpsShootWall, null, false, "So let me give you something to play with ..."));
        }
        else {
            steps.Add(new TutorialStep(this.waitTimeUsual, "Ah - you like to repeat shooting trace-walls, {0} - good idea!", this.PlayerName));
            steps.Add(new TutorialStep(this.waitTimeUsual, "Remember: You only shoot trace-walls, and *not* other players!"));
            steps.Add(new TutorialStep(this.waitTimeQuick, InitSpawnPowerUpsShootWall, null, false, "And don't forget: Generosity rules!"));
        }
        steps.Add(new TutorialStep(this.waitTimeUsual, ";-)"));
        steps.Add(new TutorialStep(this.waitTimeLong, "Collect as many as you wish, {0}, these come for free, no strings attached ...", this.PlayerName));
        steps.Add(new TutorialStep(this.waitTimeLong, "And get ready for some shooting fun ..."));
        steps.Add(new TutorialStep(this.waitTimeLong, "And notice, that the counter has a limit at 9 - but you can still collect and use more than that!"));
        steps.Add(new TutorialStep(this.waitTimeLong, ":-)"));
        steps.Add(new TutorialStep(this.waitTimeLong, ";-)"));
        // This step waits for X, the shoot key.
        steps.Add(new TutorialStep(this.waitTimeLong, KeyCode.X, "Have you already collected all of them? Shoot your own trace-wall, when you have - use X to shoot!"));
        steps.Add(new TutorialStep(this.waitTimeUsual, "Good - that's one thing you could do if you don't have a Drop Wall power-up"));
        steps.Add(new TutorialStep(this.waitTimeUsual, "Be very careful: It takes a moment before the trace-wall disappears after you shot it."));        
        steps.Add(new TutorialStep(this.waitTimeUsual, "Did you notice that when you shot your own trace-wall? But don't worry: Tutorial-Safe-Mode activated ;-)"));
        steps.Add(new TutorialStep(this.waitTimeUsual, "So now let me give you a little challenge to practice this ..."));
        // The step's callback spawns the cycles the player must deal with by shooting walls.
        steps.Add(new TutorialStep(this.waitTimeLong, InitSpawnCyclesForShootWall, null, false, "Relax, take a deep breath - and just watch this (remember to use full camera control!)"));
        if(this.MaxAllowedProStep < (this.CurrentStep + 1)) {
            steps.Add(new TutorialStep(this.waitTimeUsual, "It took me weeks to program this, it was SO difficult!"));
            steps.Add(new TutorialStep(this.waitTimeUsual, "Just kidding ;-) with all the groundwork done, this was just another sunny Sunday noon."));
            steps.Add(new TutorialStep(this.waitTimeUsual, "Keep in mind: This is almost the last step in the tutorials"));
            steps.Add(new TutorialStep(this.waitTimeUsual, "So when I got here - just like you, {0} - I had all the hard work already done ;-)", this.PlayerName));
            steps.Add(new TutorialStep(this.waitTimeUsual, "IMPORTANT: If you feel you're getting too close to shoot - just do a left/left/right/right or right/right/left/left combination"));
            steps.Add(new TutorialStep(this.waitTimeUsual, "That'll give you some extra time ..."));
            steps.Add(new TutorialStep(this.waitTimeLong, ":-)"));
        }
        else {
            steps.Add(new TutorialStep(this.waitTimeUsual, "Let me tell you a story:"));
            steps.Add(new TutorialStep(this.waitTimeUsual, "There was once a boy who dreamt of creating computers games"));
            steps.Add(new TutorialStep(this.waitTimeUsual, "This boy later cultivated a habit of typing a lot"));
            steps.Add(new TutorialStep(this.waitTimeUsual, "Some people don't like to read all that"));
            steps.Add(new TutorialStep(this.waitTimeUsual, "But for those who don't like to read a lot, but still like to play the tutorials this guy creates, you know, since he's a really nice guy, he added a nice feature to skip stuff:"));
            steps.Add(new TutorialStep(this.waitTimeUsual, "You can skip this stuff by pressing ENTER aka the RETURN key"));
        }
        // Unlike other steps, this one passes AreCyclesStillSpawned as its second delegate with
        // the flag set to true, and no callback.
        steps.Add(new TutorialStep(this.waitTimeLong, null, AreCyclesStillSpawned, true, ";-)"));
        steps.Add(new TutorialStep(this.waitTimeUsual, "Whatever you did, {0} - well done ;-)", this.PlayerName));
        steps.Add(new TutorialStep(this.waitTimeUsual, "Remember that you can easily repeat this by using the tutorial navigation, and:"));
        steps.Add(new TutorialStep(this.waitTimeUsual, "You can really try many different ways of handling the other cycles in this section - be creative!"));
        steps.Add(new TutorialStep(this.waitTimeUsual, InitHarshFadeOutWithFadeToWhite, null, false, "So, {0} - now comes the final power-up: Dream-Time!", this.PlayerName));
        // 32 steps on the first run and 26 on a replay.
        this.currentSubStepCount = steps.Count;
        IEnumerator doSteps = ExecuteSteps(steps, 0, true);
        while(doSteps.MoveNext()) {
            yield return doSteps.Current;
        }
    }

    /// <summary>
    /// Initializing powerups for shootwall.
    /// </summary>
    private void InitSpawnPowerUpsShootWall() {
        // Starts SpawnPowerUpsShootWall as a coroutine so that its waits can run.
        StartCoroutine(SpawnPowerUpsShootWall());
    }
}
