/*
 * Runs the last amateur tutorial section and the first pro tutorial section as coroutines that
 * build lists of TutorialStep messages and then step through them one after another. The amateur
 * test hands its steps, a crash check and a failure branch to ExecuteStepsWithBranch, while a side
 * coroutine changes the music track at loop boundaries for as long as no crash is registered.
 * ExecuteProSteps1 runs its own step loop instead, which handles Return and Backspace navigation,
 * key-based skipping, a jump when cycles are spawned, and SpecialOperation checks that can give
 * hints or exit the tutorial. Step init methods set shared fields (nextSpecialOperation,
 * allowSkipping, cyclesSpawned, waitForAction) that the loop then reads for the current step. A
 * computer-code texture is animated by ComputerCodeCoRoutine and drawn by DrawCodeTexture from the
 * fields that coroutine updates.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public partial class TutorialStateManager : AnimEffectBox {

    /// <summary>
    /// Builds the no-crash test and a four-step failure branch, then forwards every value the
    /// branch runner yields. Completion is recorded only when, after the run, there is still no
    /// crash, no exit was requested and doContinue holds.
    /// </summary>
    public IEnumerator ExecuteAmateurSteps6() {
        List<TutorialStep> steps = new List<TutorialStep>();
        steps.Add(new TutorialStep(waitTimeLong, KeyCode.A, "Alright - now for some funky stuff - make sure the cam is to your right (press A)!"));
        steps.Add(new TutorialStep(waitTimeUsual, "You should know:"));
        steps.Add(new TutorialStep(waitTimeUsual, "The camera does its best to keep you in sight ..."));
        steps.Add(new TutorialStep(waitTimeUsual, "... especially when you're having a rough ride!"));
        steps.Add(new TutorialStep(waitTimeUsual, "So, {0} - get ready for some severe action!", PlayerName));
        steps.Add(new TutorialStep(waitTimeUsual, "Rules are changing: This is a test. Now do *not* crash!"));
        steps.Add(new TutorialStep(waitTimeUsual, "You'll only be a pro when you pass this without crashing!"));
        // Spawns the camera automation structure when this step starts, so the steps after it can
        // talk about the maze it contains.
        steps.Add(new TutorialStep(-1, SpawnCameraAutomationStructure, null, false, "Look at that!!!"));
        // Starts the music coroutine as this step begins, so the track changes are timed from here
        // and not from the start of the section.
        steps.Add(new TutorialStep(waitTimeUsual, InitAmateurSoundTrackChanges, null, false, "Take a deep breath!"));
        steps.Add(new TutorialStep(waitTimeUsual, KeyCode.Alpha5, "Press 5 for overview ... and look at what the camera does ..."));
        steps.Add(new TutorialStep(waitTimeUsual, "AND: Make your way through that maze!"));
        steps.Add(new TutorialStep(waitTimeQuick, "May the force be with you, {0}!", PlayerName));
        steps.Add(new TutorialStep(waitTimeQuick, "Don't be scared!"));
        steps.Add(new TutorialStep(waitTimeUsual, "... and remember: It's just a game!"));
        // The countdown gives "3" and "2" the long wait and "1" the usual one, so the three
        // numbers do not last the same time.
        steps.Add(new TutorialStep(waitTimeLong, "3"));
        steps.Add(new TutorialStep(waitTimeLong, "2"));
        steps.Add(new TutorialStep(waitTimeUsual, "1"));
        steps.Add(new TutorialStep(waitTimeUsual, "Yeah! You made it, {0}!!!", PlayerName));
        steps.Add(new TutorialStep(waitTimeUsual, "You're no longer an Amateur!"));
        steps.Add(new TutorialStep(waitTimeUsual, "Congratulations to being a TOI-Pro!!!"));
        steps.Add(new TutorialStep(waitTimeUsual, "Now you should really play!"));
        steps.Add(new TutorialStep(waitTimeUsual, "And later, maybe check out more about power-ups ..."));
        steps.Add(new TutorialStep(waitTimeUsual, "... in Tutorial 03 - for TOI-Pros like you!"));
        // Only the main list is counted; the failure steps are not part of currentSubStepCount.
        currentSubStepCount = steps.Count;
        List<TutorialStep> stepsAfterFailure = new List<TutorialStep>();
        stepsAfterFailure.Add(new TutorialStep(waitTimeQuick, DestroyCameraAutomationStructure, null, false, "Sorry - you didn't make it!"));
        stepsAfterFailure.Add(new TutorialStep(waitTimeUsual, "But you can try again..."));
        stepsAfterFailure.Add(new TutorialStep(waitTimeUsual, InitHighLightTutorialNavigation, null, false, "And: You can use the forward button in the tutorial navigation ..."));
        stepsAfterFailure.Add(new TutorialStep(waitTimeQuick, "... so you don't need to do it all again!"));
        // Called just before the branch starts; HasNotCrashedYet is then the branch condition, is
        // checked again after the loop, and is also polled by the music coroutine.
        InitCrashRegistered();
        IEnumerator doSteps = ExecuteStepsWithBranch(steps, 0, HasNotCrashedYet, stepsAfterFailure, true);
        // Driving the inner enumerator by hand passes every yielded wait through to Unity, so the
        // two act as one coroutine.
        while (doSteps.MoveNext()) {
            yield return doSteps.Current;
        }
        if (HasNotCrashedYet() && !doExit && doContinue) {
            finishedLastStep = true;
            WebAccess.Instance.RegisterPlaySessionStatus(1, LevelTime);
        }
    }

    private void InitAmateurSoundTrackChanges() {
        StartCoroutine(AmateurSoundTrackChanges());
    }

    /// <summary>
    /// Each wait of TimeToNextLoopStart minus 0.5 wakes half a second before the reported loop
    /// start, and the extra 1 s wait carries past that boundary before the time is read again.
    /// Example with an 8 s loop: wake at 7.5 s, then at 8.5 s the next read gives 7.5, minus 0.5 is
    /// 7, so it wakes at 15.5 s, again 0.5 s before a boundary.
    /// </summary>
    private IEnumerator AmateurSoundTrackChanges() {
        yield return new WaitForSeconds(MusicManager.Instance.TimeToNextLoopStart - 0.5f);
        yield return new WaitForSeconds(1);
        yield return new WaitForSeconds(MusicManager.Instance.TimeToNextLoopStart - 0.5f);
        // Each change (+1, +2, +3, then +1 again) happens only while no crash is registered. After
        // a crash every later block is skipped along with its waits, so the reset below follows at
        // once.
        if (HasNotCrashedYet()) {
            // Offsets are relative to this section's own track, not to whatever is playing then.
            MusicManager.Instance.NextTrack = GetCurrentSoundTrackID() + 1;
            yield return new WaitForSeconds(1);
            yield return new WaitForSeconds(MusicManager.Instance.TimeToNextLoopStart - 0.5f);
        }
        if (HasNotCrashedYet()) {
            MusicManager.Instance.NextTrack = GetCurrentSoundTrackID() + 2;
            yield return new WaitForSeconds(1);
            yield return new WaitForSeconds(MusicManager.Instance.TimeToNextLoopStart - 0.5f);
        }
        if (HasNotCrashedYet()) {
            MusicManager.Instance.NextTrack = GetCurrentSoundTrackID() + 3;
            yield return new WaitForSeconds(1);
            yield return new WaitForSeconds(MusicManager.Instance.TimeToNextLoopStart - 0.5f);
        }
        if (HasNotCrashedYet()) {
            MusicManager.Instance.NextTrack = GetCurrentSoundTrackID() + 1;
            yield return new WaitForSeconds(1);
            yield return new WaitForSeconds(MusicManager.Instance.TimeToNextLoopStart - 0.5f);
        }
        // Runs on every path, crash or not, and sets NextTrack back to this section's own track.
        MusicManager.Instance.NextTrack = GetCurrentSoundTrackID();
    }

    /// <summary>
    /// Picks the coroutine for currentStep; any value outside 0 to 8 falls to Wait().
    /// </summary>
    public IEnumerator ExecuteProSteps() {
        switch (currentStep) {
            default: return Wait();
            case 0: return ExecuteProSteps1();
            case 1: return ExecuteProSteps2();
            case 2: return ExecuteProSteps3();
            case 3: return ExecuteProSteps4();
            case 4: return ExecuteProSteps5();
            case 5: return ExecuteProSteps6();
            case 6: return ExecuteProSteps7();
            case 7: return ExecuteProSteps8();
            case 8: return ExecuteProSteps9();
        }
    }

    /// <summary>
    /// Builds the message list from MaxAllowedProStep and countAttempts, then runs its own step
    /// loop instead of ExecuteStepsWithBranch, because this section needs the navigation keys and
    /// the special-operation checks.
    /// </summary>
    public IEnumerator ExecuteProSteps1() {
        List<TutorialStep> steps = new List<TutorialStep>();
        // Introduction and welcome
        if (MaxAllowedProStep == 0) {
            // Screens wider than 1024 px get the longer banner; the narrow one keeps the same
            // centre text.
            if (Screen.width > 1024) {
                steps.Add(new TutorialStep(waitTimeUsual, "~[|\\___/^()~~~|=======|--[__~~^~    Welcome back!    ~^~~__]--|=======|~~~()^\\___/|]~"));
            } else {
                steps.Add(new TutorialStep(waitTimeUsual, "~[)~~~|=======|--[__~~^~    Welcome back!    ~^~~__]--|=======|~~~(]~"));
            }
            // The second attempt (countAttempts 1) gets the longest encouragement; attempt counts
            // 2 and up get a shorter line, with "GOOD LUCK" in capitals from 3 on.
            if (countAttempts > 0) {
                if (countAttempts == 1) {
                    steps.Add(new TutorialStep(waitTimeUsual, "I'm glad I didn't scare you, {0}!", PlayerName));
                    steps.Add(new TutorialStep(waitTimeUsual, "As this is a Pro Tutorial, it's not meant to be easy"));
                    steps.Add(new TutorialStep(waitTimeUsual, "But trust me: It'll be worth going through this!"));
                } else {
                    steps.Add(new TutorialStep(waitTimeUsual, "Just stay with it, {0} - you'll eventually make it!!!", PlayerName));
                    if (countAttempts < 3) {
                        steps.Add(new TutorialStep(waitTimeUsual, "Good luck!!!"));
                    } else {
                        steps.Add(new TutorialStep(waitTimeUsual, "GOOD LUCK!!!"));
                    }
                }
            }
        } else {
            steps.Add(new TutorialStep(waitTimeUsual, "Hey {0}, I really like that you repeat this!!!", PlayerName));
            // Above 8 the SECRET_1_VET message is added; the loop compares each shown message
            // against it to send status 11.
            if (MaxAllowedProStep > 8) {
                steps.Add(new TutorialStep(waitTimeUsual, "If we were still playing the label game, I'd call you a ..."));
                steps.Add(new TutorialStep(waitTimeUsual, SECRET_1_VET));
                steps.Add(new TutorialStep(waitTimeQuick, "But as it is, I just want to thank you for playing!!!"));
                steps.Add(new TutorialStep(waitTimeUsual, "//~~~~~[_____]~~~~~^^___/^\\___^^~~~~~[_____]~~~~~\\"));
            } else if (MaxAllowedProStep > 5) {
                steps.Add(new TutorialStep(waitTimeUsual, "Honestly: The more you practice, the more fun you'll have!!!"));
            }
        }
        // The full introduction appears only on a first attempt while MaxAllowedProStep is below
        // 2; every retry gets the single "again" line.
        if (countAttempts == 0) {
            if (MaxAllowedProStep < 2) {
                steps.Add(new TutorialStep(waitTimeUsual, "The Pro-Tutorial is a little bit different ..."));
                steps.Add(new TutorialStep(waitTimeUsual, "It's kind of like in multiplayer:"));
                steps.Add(new TutorialStep(waitTimeUsual, "Each 'level' in this tutorial is only accessible when you've finished the previous level."));
                steps.Add(new TutorialStep(waitTimeUsual, "But once you have finished a level, you can choose freely which level you want to play!"));
                steps.Add(new TutorialStep(waitTimeUsual, "So the further you advance, the more power of choice you get ..."));
                steps.Add(new TutorialStep(waitTimeLong, "... but just as in physical life: You have to show you're ready first ;-)"));
                steps.Add(new TutorialStep(waitTimeUsual, "So, {0} - are you really already a TOI-Pro?", PlayerName));
                steps.Add(new TutorialStep(waitTimeUsual, "Let's find out! Get ready for some action!"));
            } else {
                steps.Add(new TutorialStep(waitTimeUsual, "I know you're not an amateur, so let's jump right into the action!"));
            }
        } else {
            steps.Add(new TutorialStep(waitTimeUsual, "So - again! Concentrate ... and let's PLAY!"));
        }
        // The step that sets DoesntKnowCockpitView is the anchor for the LeftArrow jump: the loop
        // records its runtime index, because the number of intro messages in front of it varies.
        steps.Add(new TutorialStep(waitTimeLong, KeyCode.Alpha1, SetSpecialOperationDoesntKnowCockpitView, "Go to cockpit view ..."));
        steps.Add(new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "Turn left ..."));
        steps.Add(new TutorialStep(waitTimeLong, KeyCode.RightArrow, "Turn right ..."));
        steps.Add(new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "Make another left turn ..."));
        steps.Add(new TutorialStep(waitTimeLong, KeyCode.Q, "Now look left!"));
        // Attaches StartAllLeftCycles to the "look right" step, and from then on cyclesSpawned
        // turns on the LeftArrow jump in the loop.
        steps.Add(new TutorialStep(waitTimeLong, KeyCode.E, StartAllLeftCycles, "Look right!"));
        steps.Add(new TutorialStep(waitTimeQuick, StartAllLeftCyclesSecond, null, false, "Huh???"));
        steps.Add(new TutorialStep(waitTimeLong, KeyCode.Alpha3, "Switch back to the default camera distance!"));
        // This empty-message step only turns on skipping: if the key pressed now matches the next
        // step's key (A), the loop advances past that step.
        steps.Add(new TutorialStep(waitTimeQuick, AllowSkippingNext, null, false, string.Empty));
        steps.Add(new TutorialStep(waitTimeLong, KeyCode.A, "Now make the camera follow you on the right side. Do you see this?"));
        // Wait-only step with no message and no key.
        steps.Add(new TutorialStep(waitTimeQuick));
        steps.Add(new TutorialStep(waitTimeLong, KeyCode.Alpha5, SetSpecialOperationDoesntKnowOverview, "Interesting ... get an overview of what's going on here!"));
        // Half-second step that releases waitForAction if the cycles were spawned.
        steps.Add(new TutorialStep(0.5f, StartAllLeftCyclesThreeAndFour, null, false, string.Empty));
        steps.Add(new TutorialStep(waitTimeLong, AllowSkippingNext, null, false, "Whoa - look at THAT! I think this is an invitation ..."));
        // Counting from the cockpit-view step, this is offset 14, the index the LeftArrow jump
        // sets. Its own KeyCode is also LeftArrow, so the jump lands on a step whose key has just
        // been pressed.
        steps.Add(new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "These are just AIs, so ... no one will really get hurt when you turn left now!"));
        steps.Add(new TutorialStep(waitTimeLong, ResetCyclesSpawned, null, false, "BAM!!!"));
        steps.Add(new TutorialStep(waitTimeUsual, "You know those were not sentient beings, don't you?"));
        steps.Add(new TutorialStep(waitTimeUsual, "In this game, you never harm anything that's alive!"));
        steps.Add(new TutorialStep(waitTimeLong, ShowComputerCode, null, false, "All you just did was giving purpose to *this* computer code..."));
        steps.Add(new TutorialStep(waitTimeLong, KeyCode.Alpha2, SetSpecialOperationDoesntKnowCloseCameraDistance, "So {0}, one more challenge: Look close! Do you remember how?", PlayerName));
        // Either Y or Z completes this step; InitMethod is set afterwards because this constructor
        // form takes no method.
        TutorialStep lockingBehindStep = new TutorialStep(waitTimeLong, KeyCode.Y, KeyCode.Z, "Now lock the camera behind your cycle - you might use this a lot during the Pro tutorial!");
        lockingBehindStep.InitMethod = SetSpecialOperationDoesntKnowLockingBehind;
        steps.Add(lockingBehindStep);
        steps.Add(new TutorialStep(waitTimeLong, KeyCode.Alpha3, "And back to the default camera distance!"));
        // For a first pro run, SetSpecialOperationAlmostFailed both raises the allowed level and
        // decides whether the congratulation or the "do Tutorial 2" message is shown.
        if (MaxAllowedProStep < 2) {
            steps.Add(new TutorialStep(waitTimeUsual, SetSpecialOperationAlmostFailed, null, false, "YEAH! I'm really talking to a TOI-Pro here!"));
            steps.Add(new TutorialStep(waitTimeUsual, InitHighLightTutorialNavigation, null, false, "I know you know you can now skip this with the tutorial navigation!"));
            steps.Add(new TutorialStep(waitTimeUsual, "Soon, you'll be able to jump to any power-up tutorial at will!"));
            steps.Add(new TutorialStep(waitTimeUsual, "Here's two little secret keys you probably did not know before:"));
            steps.Add(new TutorialStep(waitTimeUsual, "The 'Return' (or 'Enter')-key moves to the next step in one section"));
            steps.Add(new TutorialStep(waitTimeUsual, "And backspace immediately jumps to the previous step"));
            steps.Add(new TutorialStep(waitTimeUsual, "You can try this right now, by hitting backspace, and then return :-)"));
            steps.Add(new TutorialStep(waitTimeUsual, "And you can even step through the different sections with TAB (next section) and SHIFT TAB (previous section) - but don't do this now ;-)"));
            steps.Add(new TutorialStep(waitTimeLong, "So, anyways, thank you for going through this little action-fun-test for true TOI-Pros!"));
            steps.Add(new TutorialStep(waitTimeLong, "I know this was difficult - and I appreciate your not giving up on it!"));
            steps.Add(new TutorialStep(waitTimeUsual, "So now, {0}, as I know I'm talking to a Pro - let's learn about power-ups!", PlayerName));
            steps.Add(new TutorialStep(waitTimeUsual, "Power-ups do just what their name says: They power you up!"));
            steps.Add(new TutorialStep(waitTimeUsual, "They give you powers!"));
            steps.Add(new TutorialStep(waitTimeUsual, "Use those powers wisely and you'll have a *lot* of fun in this game!"));
            steps.Add(new TutorialStep(waitTimeQuick, "But now: Up to the power-ups!"));
        } else {
            steps.Add(new TutorialStep(waitTimeUsual, InitHighLightTutorialNavigation, null, false, "Well done, {0} - let me repeat the tutorial navigation:", PlayerName));
            steps.Add(new TutorialStep(waitTimeQuick, "Step back and forth in tutorial sections:"));
            steps.Add(new TutorialStep(waitTimeUsual, "Return (next step), Backspace (previous step)"));
            steps.Add(new TutorialStep(waitTimeLong, "Navigate tutorial sections: TAB (next section), SHIFT TAB (previous section)"));
            steps.Add(new TutorialStep(waitTimeQuick, "So let's move right on!"));
        }

        currentSubStepCount = steps.Count;
        // Cleared here so that StartAllLeftCycles spawns again on a rerun of this section.
        cyclesSpawned = false;
        // Shared by all steps of the section, so a mistake at one check turns the first miss at a
        // later check into the harsher case.
        int countMistakes = 0;
        int indexOfCockpitView = 0;
        // Every loop level also stops as soon as continueStep or doContinue turns false.
        for (int i = 0; i < steps.Count && (continueStep && doContinue); i++) {
            currentSubStep = i;
            // The init method runs each time the step is entered, so stepping back with Backspace
            // runs it again.
            if (steps[i].InitMethod != null && continueStep && doContinue) {
                steps[i].InitMethod();
            }
            if (nextSpecialOperation == SpecialOperation.DoesntKnowCockpitView) {
                indexOfCockpitView = i;
            }
            // Counts the rounds of the inner loop for this step; CheckContinue receives it.
            int counter = 0;
            // Cleared so that a key pressed during an earlier step cannot complete this one.
            lastKeyCode = null;
            while (CheckContinue(steps[i], counter)) {
                if (steps[i].Message != null && continueStep && doContinue) {
                    // With AlmostFailed set and at least one earlier mistake, the congratulation
                    // is replaced. Clearing the operation makes the substitute appear once and
                    // keeps it out of the mistake check below.
                    if (nextSpecialOperation == SpecialOperation.AlmostFailed && countMistakes > 0) {
                        ShowMessage("Hm... I'll let you continue, but maybe you should do Tutorial 2 (again) and come back after that ;-)");
                        nextSpecialOperation = SpecialOperation.NoOp;
                    } else {
                        ShowMessage(steps[i].Message);
                        if (steps[i].Message.Equals(SECRET_1_VET)) {
                            WebAccess.Instance.RegisterPlaySessionStatus(11, LevelTime);
                        }
                    }
                }
                // The wait stops early on Return or Backspace, or once CheckContinue turns false,
                // for example when the step's key is pressed.
                float time = GetWaitTime(steps[i], true);
                IEnumerator wait = TimeManager.WaitForSecondsRealtime(time);
                while (wait.MoveNext() &&
                    (lastKeyCode != KeyCode.Return && lastKeyCode != KeyCode.Backspace) && CheckContinue(steps[i], counter)) {
                    yield return wait.Current;
                }
                // Return is used up here, so it only shortens the wait and has no later effect.
                if (lastKeyCode == KeyCode.Return) {
                    lastKeyCode = null;
                }
                if (lastKeyCode == KeyCode.Backspace) {
                    // Backspace steps back one: i - 2 plus the loop's i++ lands on the previous
                    // step. At i = 0 this gives -2, clamped to -1, so step 0 repeats.
                    i = i - 2;
                    if (i < -1) {
                        i = -1;
                    }
                    // Leaves the step's inner loop; the for loop's i++ then applies the adjusted
                    // index.
                    break;
                }
                // Skipping compares the key with the following step's KeyCode and moves the index
                // onto that step, so the for loop's i++ goes past it.
                if (allowSkipping && lastKeyCode == steps[i + 1].KeyCode) {
                    i++;
                    allowSkipping = false;
                }
                // Once the cycles exist, LeftArrow at any later step releases waitForAction, sets
                // isGoingLeft and moves the index to the "turn left now" step, cockpit index plus
                // 14.
                if (cyclesSpawned) {
                    if (lastKeyCode == KeyCode.LeftArrow) {
                        waitForAction = false;
                        isGoingLeft = true;
                        i = indexOfCockpitView + 14;
                    }
                }
                // A miss means a special operation is active and the last key matches neither the
                // step's key nor its alternative key; a null key never passes the alternative
                // test.
                if (nextSpecialOperation != SpecialOperation.NoOp && lastKeyCode != steps[i].KeyCode && (lastKeyCode == null || lastKeyCode != steps[i].AlternativeKeyCode)) {
                    if (continueStep && doContinue) {
                        // The cockpit view check exits on the first miss. Overview and
                        // close-distance give a hint while countMistakes is 0 and exit after that,
                        // and locking-behind never exits but gives a harsher hint. Example: one
                        // miss at the overview makes the first close-distance miss exit at once.
                        if (nextSpecialOperation == SpecialOperation.DoesntKnowCockpitView) {
                            ShowMessage("If you were a TOI-Pro, you would know how to activate cockpit view! Please do Tutorial 2 for Amateurs first and then come back!");
                            countAttempts++;
                            failedTutorial = true;
                            ExitTutorial();
                        } else if (nextSpecialOperation == SpecialOperation.DoesntKnowOverview) {
                            if (countMistakes == 0) {
                                ShowMessage("The overview was on 5, so press 5 and concentrate!");
                            } else {
                                ShowMessage("Hello? Are you still there??? Sorry, but to keep you from harm, I'll have to ask you to do tutorial 2 before trying this again!");
                                countAttempts++;
                                failedTutorial = true;
                                ExitTutorial();
                            }
                        } else if (nextSpecialOperation == SpecialOperation.DoesntKnowCloseCameraDistance) {
                            if (countMistakes == 0) {
                                ShowMessage("Close camera distance was on 2");
                            } else {
                                ShowMessage("You can learn about camera control in Tutorial 2, my Amateur-friend!");
                                countAttempts++;
                                failedTutorial = true;
                                ExitTutorial();
                            }
                        } else if (nextSpecialOperation == SpecialOperation.DoesntKnowLockingBehind) {
                            if (countMistakes == 0) {
                                ShowMessage("You can lock the camera both with Y and Z");
                            } else {
                                ShowMessage("Use Y or Z to lock the camera - and consider repeating Tutorial 2, my friend!");
                            }
                        }
                    }
                    // The hint stays up for the usual wait on a first mistake and for the long
                    // wait afterwards, and the wait can end early through CheckContinue.
                    wait = TimeManager.WaitForSecondsRealtime(countMistakes == 0 ? waitTimeUsual : waitTimeLong);
                    while (wait.MoveNext() && CheckContinue(steps[i], counter)) {
                        yield return wait.Current;
                    }
                    // If the right key has still not come after the hint, the index moves back by
                    // two, the same offset the Backspace handling uses.
                    if (lastKeyCode != steps[i].KeyCode && lastKeyCode != steps[i].AlternativeKeyCode) {
                        i = i - 2;
                    }
                    countMistakes++;
                }
                counter++;
            }
            // Both flags are reset when a step ends, so skipping and special operations only last
            // for the step whose init method set them.
            allowSkipping = false;
            nextSpecialOperation = SpecialOperation.NoOp;
        }
    }

    private void SetSpecialOperationDoesntKnowCockpitView() {
        nextSpecialOperation = SpecialOperation.DoesntKnowCockpitView;
    }

    private void SetSpecialOperationDoesntKnowOverview() {
        nextSpecialOperation = SpecialOperation.DoesntKnowOverview;
    }

    private void SetSpecialOperationDoesntKnowCloseCameraDistance() {
        nextSpecialOperation = SpecialOperation.DoesntKnowCloseCameraDistance;
    }

    private void SetSpecialOperationDoesntKnowLockingBehind() {
        nextSpecialOperation = SpecialOperation.DoesntKnowLockingBehind;
    }

    /// <summary>
    /// Raises the allowed level as soon as this step is entered, whether or not mistakes were made.
    /// </summary>
    private void SetSpecialOperationAlmostFailed() {
        nextSpecialOperation = SpecialOperation.AlmostFailed;
        IncreaseAllowedLevel();
    }

    private void AllowSkippingNext() {
        allowSkipping = true;
    }

    /// <summary>
    /// The cyclesSpawned guard keeps the spawn coroutine from starting twice when the step is
    /// entered again. waitForAction is set to true before the spawn, and the two later helpers
    /// clear it.
    /// </summary>
    private void StartAllLeftCycles() {
        if (!cyclesSpawned) {
            waitForAction = true;
            StartCoroutine(SpawnCyclesForLeftTurnDisaster());
            cyclesSpawned = true;
        }
    }

    /// <summary>
    /// Turns on skipping for the next step and sets checkBulletTime; waitForAction is cleared only
    /// if the cycles were actually spawned.
    /// </summary>
    private void StartAllLeftCyclesSecond() {
        AllowSkippingNext();
        if (cyclesSpawned) {
            waitForAction = false;
        }
        checkBulletTime = true;
    }

    private void StartAllLeftCyclesThreeAndFour() {
        if (cyclesSpawned) {
            waitForAction = false;
        }
    }

    private void ShowComputerCode() {
        StartCoroutine(ComputerCodeCoRoutine());
    }

    /// <summary>
    /// After a 1 s delay it resets the motion state, fades in and waits for the animations, then
    /// moves, rotates and stretches the texture for 10 s of real time before hiding it.
    /// </summary>
    private IEnumerator ComputerCodeCoRoutine() {
        yield return new WaitForSeconds(1f);

        codeOpacity = 1f;
        codePos = new Vector2(Screen.width * 0.1f, 150);
        codeVelocity = Vector2.zero;
        codeStretch = new Vector2(1f, 1f);
        codeStretchVelocity = Vector2.zero;
        codeRotation = 0;
        codeRotationVelocity = 0;
        StartAnimation(AnimType.FadeIn);
        showCodeTexture = true;
        while (!AllAnimationsDone) {
            yield return new WaitForEndOfFrame();
        }
        // The length is measured in real time, but the motion uses Time.deltaTime, so the time
        // scale changes how far the texture moves and not how long it is shown.
        float startTime = Time.realtimeSinceStartup;
        while ((Time.realtimeSinceStartup - startTime) < 10f) {
            // Velocities are updated before positions, so each frame already moves with the new
            // velocity.
            codeVelocity += codeAcceleration * Time.deltaTime;
            codeRotationVelocity += codeRotationAcceleration * Time.deltaTime;
            codePos += codeVelocity * Time.deltaTime;
            codeRotation += codeRotationVelocity * Time.deltaTime;
            codeStretchVelocity += codeStretchAcceleration * Time.deltaTime;
            codeStretch += codeStretchVelocity * Time.deltaTime;
            if ((Time.realtimeSinceStartup - startTime) > 7f) {
                // The fade starts at 7 s and takes 2.5 s: at 8.25 s the argument is (8.25 - 7) *
                // 0.4 = 0.5, the midpoint of the Hermite curve from 1 to 0, and from 9.5 s on it
                // is clamped to 0.
                codeOpacity = Mathfx.Hermite(1, 0, Mathf.Clamp((Time.realtimeSinceStartup - startTime - 7f) * 0.4f, 0, 1));
            }
            yield return new WaitForEndOfFrame();
        }
        showCodeTexture = false;
    }


    /// <summary>
    /// Draws the texture at codePos with the alpha from codeOpacity. Scale and rotation around the
    /// screen centre are only applied once all animations are done, so during the fade-in the
    /// texture is drawn unscaled.
    /// </summary>
    private void DrawCodeTexture() {
        Rect codeRect = new Rect(codePos.x, codePos.y, codeTexture.width, codeTexture.height);
        Vector2 pivotPoint = new Vector2((Screen.width * 0.5f), (Screen.height * 0.5f));
        GUI.color = new Color(1, 1, 1, codeOpacity);
        if (AnimateBoxEffects(new Rect(0, 0, Screen.width, Screen.height))) {
            if (AllAnimationsDone) {
                GUIUtility.ScaleAroundPivot(codeStretch, pivotPoint);
                GUIUtility.RotateAroundPivot(codeRotation, pivotPoint);
            }
            GUI.Label(codeRect, codeTexture);
        }
        // Resets the tint so that GUI drawn after this is not faded along with the code texture.
        GUI.color = Color.white;
    }
}
