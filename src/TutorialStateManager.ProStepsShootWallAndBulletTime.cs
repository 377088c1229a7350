/*
 * Runs the tutorial's final pro step and two spawn sequences as Unity coroutines timed to the
 * music's beats, bars and cycles from MusicManager. ExecuteProSteps9 builds two lists of
 * TutorialStep entries and runs the first with a cheat check. It then raises bullet time to 30
 * seconds, runs the second list with a crash check and records completion, and finally sets bullet
 * time back to 20. Steps pass the spawn methods here as actions and the bool methods as
 * conditions. keepSpawning, cyclesSpawned, checkForCheats and hasCheated are shared class fields:
 * spawn loops stop when keepSpawning goes false, and the cheat flags are reset at the start of
 * each ExecuteProSteps9 run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class TutorialStateManager : AnimEffectBox
{
    // totally different situtation!    
    // we have the class set up and then spawn the cycles and knit
    // - additionally has to be done the BTSpeedUps    
    private IEnumerator SpawnPowerUpsShootWall()
    {
        // Spawning starts on the next beat, and every later spawn waits for the beat after it, so
        // each power-up appears on the music's pulse.
        yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBeat);

        // always stay at the same position!
        CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;

        // This is set before both loops, so code that clears keepSpawning during a beat wait ends
        // whichever loop is running at its next check.
        keepSpawning = true;

        // powerUpInitVelocityShootWall is read with the same index, so it must hold at least as
        // many entries as powerUpPositionsShootWall.
        for (int i = 0; i < powerUpPositionsShootWall.Length && keepSpawning; i++)
        {
            // Offsets are in the player's local frame (x along right, y along up, z along forward)
            // and use the transform at the moment of each spawn; for example (2, 0, 30) puts the
            // power-up 30 units ahead of and 2 to the right of wherever the cycle is now.
            Vector3 position = player.transform.position +
                powerUpPositionsShootWall[i].z * player.transform.forward +
                powerUpPositionsShootWall[i].y * player.transform.up +
                powerUpPositionsShootWall[i].x * player.transform.right;

            // The launch velocity uses the same local axes, so its direction turns with the
            // player's heading.
            Vector3 direction = player.transform.forward * powerUpInitVelocityShootWall[i].z +
                powerUpInitVelocityShootWall[i].y * player.transform.up +
                powerUpInitVelocityShootWall[i].x * player.transform.right;

            SpawnPowerUp(PowerUp.PowerUpType.ShootWall, position, jumpingPowerups);
            // The velocity is appended right after its spawn, so the entries follow the same order
            // as the spawns made in this loop.
            jumpingPowerupsVelocities.Add(direction);

            yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBeat);
        }

        // The second pass reuses the same x and z offsets but puts the power-ups 100 units above
        // the player in fallingPowerups, and records no velocity.
        for (int i = 0; i < powerUpPositionsShootWall.Length && keepSpawning; i++)
        {
            Vector3 position = player.transform.position +
                powerUpPositionsShootWall[i].z * player.transform.forward +
                100 * player.transform.up +
                powerUpPositionsShootWall[i].x * player.transform.right;

            SpawnPowerUp(PowerUp.PowerUpType.ShootWall, position, fallingPowerups);

            yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBeat);
        }

    }

    /// <summary>
    /// The guard stops a second call from starting another sequence while cyclesSpawned is still
    /// set.
    /// </summary>
    public void InitSpawnCyclesForShootWall()
    {
        if (!cyclesSpawned)
        {
            StartCoroutine(SpawnCyclesForShootWall());
        }
    }

    // gave trace-walls
    private IEnumerator SpawnCyclesForShootWall()
    {
        // This is set before the first yield, so a call to InitSpawnCyclesForShootWall later in
        // the same frame already sees it.
        cyclesSpawned = true;

        // always stay at the same position!
        CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;

        // There are five cycles per side. A slot keeps its place after its cycle crashes, so every
        // later use checks the slot for null first.
        CycleParameters[] lefties = new CycleParameters[5];
        CycleParameters[] righties = new CycleParameters[5];

        yield return new WaitForSeconds(MusicManager.Instance.TimeToNextCycle);

        player.MoveCycleDigitally.RemoveWalls(false, true, false);

        for (int i = 0; i < lefties.Length; i++)
        {
            // Each lefty is offset sideways by powerUpSpeedUpCycle[0].x times (i + 1). With an x
            // of -10, the five would sit 10, 20, 30, 40 and 50 units to one side, all at the same
            // height and distance ahead.
            Vector3 position = player.transform.position
                + player.transform.right * powerUpSpeedUpCycle[0].x * (i + 1)
                + player.transform.up * powerUpSpeedUpCycle[0].y
                + player.transform.forward * powerUpSpeedUpCycle[0].z;

            // The colour shifts by 0.2 per index: i = 0 gives cyan (0, 1, 1) and i = 4 gives (0.8,
            // 0.2, 1).
            lefties[i] = SpawnCycle(string.Empty, new Color(0.2f * i, 1f - 0.2f * i, 1f, 1f), position,
                player.transform.rotation);

            // A righty spawns half a beat after its lefty, then 1.5 beats pass before the next
            // pair, so each pair takes two beats and all ten cycles take ten beats.
            yield return new WaitForSeconds(MusicManager.Instance.DurationBeat * 0.5f);

            position = player.transform.position
                + player.transform.right * powerUpSpeedUpCycle[1].x * (i + 1)
                + player.transform.up * powerUpSpeedUpCycle[1].y
                + player.transform.forward * powerUpSpeedUpCycle[1].z;

            // Righties use the second offset entry and run from yellow (1, 1, 0) at i = 0 to (1,
            // 0.2, 0.8) at i = 4.
            righties[i] = SpawnCycle(string.Empty, new Color(1, 1 - 0.2f * i, 0.2f * i, 1f), position,
                player.transform.rotation);

            yield return new WaitForSeconds(MusicManager.Instance.DurationBeat * 1.5f);
        }

        yield return new WaitForSeconds(MusicManager.Instance.TimeToNextCycle);

        // In the first speed-up round, each pair gets two SpeedUps half a beat apart, pair 0
        // first, so the round takes five beats. Each SpeedUp is added to the cycle's power-ups and
        // also applied through its PowerUpHandler.
        for (int i = 0; i < lefties.Length; i++)
        {
            for (int sp = 0; sp < 2; sp++)
            {
                if (lefties[i] != null)
                {
                    lefties[i].PlayerData.AddPowerUp(PowerUp.PowerUpType.SpeedUp);
                    lefties[i].MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SpeedUp);
                }
                if (righties[i] != null)
                {
                    righties[i].PlayerData.AddPowerUp(PowerUp.PowerUpType.SpeedUp);
                    righties[i].MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SpeedUp);
                }

                yield return new WaitForSeconds(MusicManager.Instance.DurationBeat * 0.5f);
            }
        }

        // first fast turns left
        for (int i = lefties.Length - 1; i >= 0; i--)
        {
            if (lefties[i] != null)
            {
                lefties[i].MoveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
            }

            // Turns are queued from index 4 down to 0, an eighth of a beat apart, so the outermost
            // cycle turns first and all five are queued within five eighths of a beat.
            yield return new WaitForSeconds(MusicManager.Instance.DurationBeat * 0.125f);
        }

        // fast right turns
        for (int i = righties.Length - 1; i >= 0; i--)
        {
            if (righties[i] != null)
            {
                righties[i].MoveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
            }

            yield return new WaitForSeconds(MusicManager.Instance.DurationBeat * 0.125f);
        }

        // The bar wait separates turning away from turning back. Lefties now turn right and
        // righties turn left, this time from index 0 outward.
        yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBar);

        // then turn right for all 
        for (int i = 0; i < lefties.Length; i++)
        {
            if (lefties[i] != null)
            {
                lefties[i].MoveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
            }

            yield return new WaitForSeconds(MusicManager.Instance.DurationBeat * 0.125f);
        }

        yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBar);

        // then turn left for all 
        for (int i = 0; i < righties.Length; i++)
        {
            if (righties[i] != null)
            {
                righties[i].MoveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
            }

            yield return new WaitForSeconds(MusicManager.Instance.DurationBeat * 0.125f);
        }

        // same as before
        for (int i = 0; i < lefties.Length; i++)
        {
            // The second speed-up round gives three SpeedUps per cycle, 1.5 beats per pair and 7.5
            // beats in all.
            for (int sp = 0; sp < 3; sp++)
            {
                if (lefties[i] != null)
                {
                    lefties[i].PlayerData.AddPowerUp(PowerUp.PowerUpType.SpeedUp);
                    lefties[i].MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SpeedUp);
                }
                if (righties[i] != null)
                {
                    righties[i].PlayerData.AddPowerUp(PowerUp.PowerUpType.SpeedUp);
                    righties[i].MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SpeedUp);
                }

                yield return new WaitForSeconds(MusicManager.Instance.DurationBeat * 0.5f);
            }
        }

        // These two fixed seconds do not scale with tempo; the wait for the next cycle that
        // follows does.
        yield return new WaitForSeconds(2);
        yield return new WaitForSeconds(MusicManager.Instance.TimeToNextCycle);

        // left grid does the right turns
        for (int i = 0; i < lefties.Length; i++)
        {
            if (lefties[i] != null)
            {
                lefties[i].MoveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
            }

            // Each lefty turns right at once and again after DoRightTurn's delay. DoRightTurn is
            // started even for an empty slot because it checks for null itself after waiting.
            StartCoroutine(DoRightTurn(lefties[i], i));

            // Two bars pass between lefties, so the five take ten bars.
            yield return new WaitForSeconds(MusicManager.Instance.DurationBar * 2f);
        }

        for (int i = 0; i < righties.Length; i++)
        {
            if (righties[i] != null)
            {
                // Each surviving righty gets three SpeedUps a quarter beat apart, with the wait
                // coming before each one, and then turns left. The bar wait below runs even for an
                // empty slot.
                for (int sp = 0; sp < 3; sp++)
                {
                    yield return new WaitForSeconds(MusicManager.Instance.DurationBeat * 0.25f);
                    if (righties[i] != null)
                    {
                        righties[i].PlayerData.AddPowerUp(PowerUp.PowerUpType.SpeedUp);
                        righties[i].MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SpeedUp);
                    }
                }

                // Checked once more, as the cycle may have crashed during the last wait.
                if (righties[i] != null)
                {
                    righties[i].MoveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);
                }
            }

            yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBar);
        }

        yield return new WaitForSeconds(MusicManager.Instance.TimeToNextCycle);

        // cyclesSpawned is cleared before the remaining cycles crash, so AreCyclesStillSpawned
        // already returns false while the loop below is still running.
        ResetCyclesSpawned();

        for (int i = 0; i < lefties.Length; i++)
        {
            // Each pair gets two passes half a beat apart, one beat per pair, and a slot that is
            // null by then is skipped. CycleCrashed is given the cycle's own collider and a null
            // second argument.
            for (int sp = 0; sp < 2; sp++)
            {
                if (lefties[i] != null)
                {
                    lefties[i].MoveCycleDigitally.CycleCollisions.CycleCrashed(lefties[i].collider, null);
                }
                if (righties[i] != null)
                {
                    righties[i].MoveCycleDigitally.CycleCollisions.CycleCrashed(righties[i].collider, null);
                }

                yield return new WaitForSeconds(MusicManager.Instance.DurationBeat * 0.5f);
            }
        }

    }

    /// <summary>
    /// Reports cyclesSpawned, which SpawnCyclesForShootWall sets when it starts and clears through
    /// ResetCyclesSpawned just before its crash loop.
    /// </summary>
    public bool AreCyclesStillSpawned()
    {
        return cyclesSpawned;
    }

    private IEnumerator DoRightTurn(CycleParameters cycle, int number)
    {
        // The delay grows by a quarter second per index: cycle 0 waits 4 seconds and cycle 4 waits
        // 5 seconds.
        yield return new WaitForSeconds(4f + number * 0.25f);

        // This check runs after the wait, so a cycle that crashed in the meantime, or an empty
        // slot, gets no turn.
        if (cycle != null)
        {
            cycle.MoveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);

        }

    }

    #region pro9

    /// <summary>
    /// Builds stepsA (intro, power-up collection, AI arrival) and stepsB (the guided run and the
    /// ending), plus a failure list for each, then runs the lists in order through
    /// ExecuteStepsWithBranch.
    /// </summary>
    public IEnumerator ExecuteProSteps9()
    {
        // The ending's voice clips come from this set and are fetched by index further down.
        AudioFileManager afm = AudioFileManager.GetInstanceByName(
        "VoiceFiles_09");

        List<TutorialStep> stepsA = new List<TutorialStep>();

        // The long intro appears only on a first visit while MaxAllowedProStep is still below
        // CurrentStep + 1. FirstTime is cleared at once, so a retry gets the short notice instead.
        if (FirstTime && MaxAllowedProStep < CurrentStep + 1)
        {
            FirstTime = false;

            stepsA.Add(new TutorialStep(waitTimeUsual, "{0}, I wasn't expecting this to happen in the tutorial - but ...", this.PlayerName));
            stepsA.Add(new TutorialStep(waitTimeUsual, "... it seems as if your first 'cycle' is coming to completion."));

            stepsA.Add(new TutorialStep(waitTimeUsual, "You might think I'm a little crazy when you read this ..."));
            stepsA.Add(new TutorialStep(waitTimeUsual, "... but I got sincere tears of joy in my eyes while I write this!"));
            stepsA.Add(new TutorialStep(waitTimeUsual, "So I can only hope that when you're seeing this any time ..."));
            stepsA.Add(new TutorialStep(waitTimeUsual, "... it fills your heart with as much joy as mine"));
            stepsA.Add(new TutorialStep(waitTimeUsual, "(and I know this doesn't rhyme ;-) )"));
            stepsA.Add(new TutorialStep(waitTimeUsual, "But now, it just did."));

            stepsA.Add(new TutorialStep(waitTimeUsual, "This last power-up I want to introduce you to is also about making things work that one wouldn't expect to work."));
            stepsA.Add(new TutorialStep(waitTimeUsual, "This power-up simply is my personal favorite!"));
            stepsA.Add(new TutorialStep(waitTimeUsual, "So, {0}! Get ready for Dream-Time!!!", this.PlayerName));

            stepsA.Add(new TutorialStep(waitTimeQuick, "Instructions (this is for TOI-Pros - take your time to practice):"));
        }
        else if (MaxAllowedProStep < CurrentStep + 1)
        {
            stepsA.Add(new TutorialStep(waitTimeUsual, "You've been here before, so you just get the instructions."));
            stepsA.Add(new TutorialStep(waitTimeUsual, "You can skip any line by hitting the enter key."));
        }

        // Full instructions are shown whenever MaxAllowedProStep < CurrentStep + 1; once it has
        // reached that value, only the three reminder lines in the else branch are shown.
        if (MaxAllowedProStep < CurrentStep + 1)
        {
            stepsA.Add(new TutorialStep(waitTimeQuick, "Pick up all the power-ups (they're on their way):"));
            stepsA.Add(new TutorialStep(waitTimeUsual, "- You'll get 30 seconds Dream-Time, twice (and you'll need that - use T to start it, usually, it's only 20 seconds!!)"));
            stepsA.Add(new TutorialStep(waitTimeQuick, "- 5 speed-up power-ups."));
            stepsA.Add(new TutorialStep(waitTimeQuick, "- Two shoot-trace-wall power-ups."));

            stepsA.Add(new TutorialStep(waitTimeUsual, "Wait for the four AI cycles, enter the corridor they create."));
            stepsA.Add(new TutorialStep(waitTimeUsual, "Don't make a turn until you're in between their trace-walls!"));
            stepsA.Add(new TutorialStep(waitTimeUsual, "These AIs are here to help you learn how to use the dream-time power-up."));
            stepsA.Add(new TutorialStep(waitTimeUsual, "Be prepared - they will challenge you!"));
            stepsA.Add(new TutorialStep(waitTimeUsual, "In the beginning, this will be much like when you learned to use Slow Down ..."));

            stepsA.Add(new TutorialStep(waitTimeUsual, "... only that now, instead of slowing down yourself, you slow down time!"));
            stepsA.Add(new TutorialStep(waitTimeUsual, "That way, it should be easy to follow the corridor into the larger space."));
            stepsA.Add(new TutorialStep(waitTimeUsual, "And there, you'll need to shoot two trace-walls - which requires excellent timing!"));

            stepsA.Add(new TutorialStep(waitTimeUsual, "Finally, {0}, you can use your speed power-ups to escape.", this.PlayerName));
            stepsA.Add(new TutorialStep(waitTimeUsual, "As you have slowed down time, speeding up won't make things too hard!"));
            stepsA.Add(new TutorialStep(waitTimeUsual, "Keep in mind that you'll have dream time twice!"));

            stepsA.Add(new TutorialStep(waitTimeLong, "This is your final test, so when you crash, you have to repeat!"));
        }
        else
        {
            stepsA.Add(new TutorialStep(waitTimeLong, "Remember that you'll only see the end of this step when you don't crash your cycle!"));
            stepsA.Add(new TutorialStep(waitTimeLong, "... but, a little hint: This is activated *after* you've collected your power-ups!"));
            stepsA.Add(new TutorialStep(waitTimeLong, "So while you still collect power-ups, you can crash as much as you like ;-)"));
        }

        // for this you must be in a position and know to look down a little from time to time!
        TutorialStep step = new TutorialStep(waitTimeLong, InitSpawnPowerUpsBulletTime, null, false, "Ok, {0} - here's the power-ups, get an overview, you might have to backtrack a little!", this.PlayerName);
        stepsA.Add(step);

        // CheckAllBulletTimePowerUpsNotCollected is this step's condition. It stays true until the
        // player holds 2 Dream-Time, 5 speed-up and 2 shoot-wall power-ups, the counts the
        // previous step's spawn action provides.
        step = new TutorialStep(waitTimeLong, null, CheckAllBulletTimePowerUpsNotCollected, true, "Collect them all! Use Drop Wall is you need to ...");
        stepsA.Add(step);

        step = new TutorialStep(waitTimeUsual, "Good!");
        stepsA.Add(step);

        // InitSpawnCyclesForBulletTime also arms the cheat check, so from this step on
        // HasNotCheated can fail stepsA.
        step = new TutorialStep(waitTimeQuick, InitSpawnCyclesForBulletTime, null, false, "Now your trainer-AIs are coming - trust them, they have no emotions! ;-)");
        stepsA.Add(step);

        step = new TutorialStep(waitTimeLong, null, CheckWaitingForAction, true, string.Empty);
        stepsA.Add(step);

        step = new TutorialStep(waitTimeUsual, KeyCode.Space, "Press Space to continue ;-)");
        stepsA.Add(step);

        List<TutorialStep> stepsB = new List<TutorialStep>();

        // stepsB already exists here, but this step goes into stepsA, making StopWaitingForAction
        // the last step of the first list.
        step = new TutorialStep(0.001f, StopWaitingForAction, null, false, string.Empty);
        stepsA.Add(step);

        if (MaxAllowedProStep < CurrentStep + 1)
        {
            // Each guided step names the key it expects; the three speed-up steps accept either
            // the up arrow or W.
            step = new TutorialStep(waitTimeLong, KeyCode.T, "Press T!!!");
            stepsB.Add(step);

            step = new TutorialStep(waitTimeLong, KeyCode.RightArrow, "May the force be with you... First, turn right!");
            stepsB.Add(step);

            step = new TutorialStep(waitTimeLong, KeyCode.RightArrow, "Follow the white rabbit, ehm, blue cycle ;-) - right again ...");
            stepsB.Add(step);

            step = new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "Next turn is a left");
            stepsB.Add(step);

            step = new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "And another left turn");

            stepsB.Add(step);

            step = new TutorialStep(waitTimeLong, KeyCode.X, "Now shoot that trace-wall ahead of you with X!");
            stepsB.Add(step);

            step = new TutorialStep(waitTimeLong, KeyCode.X, "You need to 'wait' long enough before shooting the second wall (do random turns)!");
            stepsB.Add(step);

            step = new TutorialStep(waitTimeLong, "Now make sure to get in the right position, close to the left cycle");
            stepsB.Add(step);

            step = new TutorialStep(waitTimeLong, KeyCode.UpArrow, KeyCode.W, "Triple speed UP!");
            stepsB.Add(step);

            step = new TutorialStep(waitTimeLong, KeyCode.UpArrow, KeyCode.W, "2");
            stepsB.Add(step);

            step = new TutorialStep(waitTimeLong, KeyCode.UpArrow, KeyCode.W, "3");
            stepsB.Add(step);

            step = new TutorialStep(waitTimeLong, "Now concentrate, you're almost done!");
            stepsB.Add(step);
        }
        else
        {
            step = new TutorialStep(waitTimeLong, "I know you know how to do this - good luck!");
            stepsB.Add(step);
        }

        // Both branches end with these two conditions, AreCyclesStillSpawned and
        // IsBulletTimeActive, before the closing lines.
        step = new TutorialStep(waitTimeLong, null, AreCyclesStillSpawned, true, string.Empty);
        stepsB.Add(step);

        step = new TutorialStep(waitTimeLong, null, IsBulletTimeActive, true, string.Empty);
        stepsB.Add(step);

        // what we want the user to see as the final preparation for AI baby sitting
        if (MaxAllowedProStep < FinishedProTutorial)
        {
            // The long ending is chosen only while MaxAllowedProStep is below FinishedProTutorial
            // when the list is built. Music and effects are lowered first, and InitEndSequence
            // raises the effects again.
            step = new TutorialStep(0.01f, FadeMusicToLow, null, false, string.Empty);
            stepsB.Add(step);

            // Each duration matches the length of its voice clip, and the files are played in
            // index order. Index 10 is never used.
            step = new TutorialStep(7.5f, afm.GetFile(0), "YEAH! You did it!!! Congratulations!");
            stepsB.Add(step);

            step = new TutorialStep(6.5f, afm.GetFile(1), "Well, {0} - thus ends our first encounter.", this.PlayerName);
            stepsB.Add(step);

            step = new TutorialStep(8f, afm.GetFile(2), "You are no longer a TOI-Pro!");
            stepsB.Add(step);

            step = new TutorialStep(waitTimeLong, afm.GetFile(3), "So what are you then?");
            stepsB.Add(step);

            step = new TutorialStep(5.5f, afm.GetFile(4), "Well - no more labels to identify with!");
            stepsB.Add(step);

            step = new TutorialStep(5.1f, afm.GetFile(5), "A game cannot tell you who you are.");
            stepsB.Add(step);

            step = new TutorialStep(2.5f, afm.GetFile(6), "But ...");
            stepsB.Add(step);

            step = new TutorialStep(3.9f, afm.GetFile(7), "... I know that if we meet again ...");
            stepsB.Add(step);

            step = new TutorialStep(2.5f, afm.GetFile(8), "... you will have ...");
            stepsB.Add(step);

            step = new TutorialStep(10f, afm.GetFile(9), "... Experienced (a little) of the Unexpected!");
            stepsB.Add(step);

            step = new TutorialStep(4.9f, afm.GetFile(11), "So now I'll finish this ...");
            stepsB.Add(step);

            step = new TutorialStep(5.9f, afm.GetFile(12), "... and when you read these lines and hear those words ...");
            stepsB.Add(step);

            step = new TutorialStep(6.5f, afm.GetFile(13), "... the decision is all yours.");
            stepsB.Add(step);

            step = new TutorialStep(5.5f, afm.GetFile(14), "Only you can answer that question:");
            stepsB.Add(step);

            step = new TutorialStep(9.5f, afm.GetFile(15), "How far do you wish to go down the rabbit hole?");
            stepsB.Add(step);

            step = new TutorialStep(3.5f, afm.GetFile(16), "All I could do was open this door ...");
            stepsB.Add(step);

            // real pro is here ...
            step = new TutorialStep(waitTimeUsual, InitEndSequence, null, false, string.Empty);
            // InitEndSequence starts ZippFadeOut as a separate coroutine.
            stepsB.Add(step);
        }
        else
        {
            step = new TutorialStep(waitTimeUsual, "You did it again!!! Congratulations!");
            stepsB.Add(step);

            step = new TutorialStep(waitTimeUsual, "And by the way: If you want to reset the tutorial ...");
            stepsB.Add(step);

            step = new TutorialStep(waitTimeUsual, "... you can do that ...");
            stepsB.Add(step);

            step = new TutorialStep(waitTimeUsual, "... but it means you may have to finish each Pro tutorial section again!");
            stepsB.Add(step);

            step = new TutorialStep(waitTimeUsual, "If you *really* want that (to see all the original messages again):");
            stepsB.Add(step);

            step = new TutorialStep(waitTimeUsual, "In the first tutorial, press ctrl+R (for restart) ...");

            stepsB.Add(step);

            step = new TutorialStep(waitTimeUsual, "... might be useful to discover a few things you hadn't seen before.");
            stepsB.Add(step);
        }

        // Only stepsA and stepsB are counted here; the failure lists are not.
        currentSubStepCount = stepsA.Count + stepsB.Count;

        // sequences in case of failure 		     
        List<TutorialStep> stepsAfterFailureA = new List<TutorialStep>();

        step = new TutorialStep(waitTimeUsual, "{0}! You can't make right or left turns until you're in the corridor!", this.PlayerName);
        stepsAfterFailureA.Add(step);

        step = new TutorialStep(waitTimeUsual, "Just relax, go straight, and wait for further instructions ;-)");
        stepsAfterFailureA.Add(step);

        // Both failure lists end with RepeatCurrentStep as their action.
        step = new TutorialStep(waitTimeQuick, RepeatCurrentStep, null, false, "Here's your next chance, {0} ;-)", this.PlayerName);
        stepsAfterFailureA.Add(step);

        // sequences in case of failure 		     
        List<TutorialStep> stepsAfterFailureB = new List<TutorialStep>();

        step = new TutorialStep(waitTimeUsual, "Well, {0}, this really isn't easy!", this.PlayerName);
        stepsAfterFailureB.Add(step);

        step = new TutorialStep(waitTimeQuick, RepeatCurrentStep, null, false, "Good luck for next time!");
        stepsAfterFailureB.Add(step);

        // The cheat flags are reset for each run. checkForCheats stays false until the AI cycles
        // spawn, so turns made while collecting power-ups never count.
        checkForCheats = false;
        hasCheated = false;

        // The nested enumerator is stepped by hand and each value it produces is yielded on, so
        // this coroutine waits inside it and goes on only once it is exhausted.
        IEnumerator doSteps = ExecuteStepsWithBranch(stepsA, 0, HasNotCheated, stepsAfterFailureA, true);

        while (doSteps.MoveNext())
        {
            yield return doSteps.Current;
        }

        // Dream-Time is raised to 30 seconds only after stepsA ends, matching the instruction
        // text; both branches below end at the line that sets it back to 20.
        GameManager.Instance.CurrentGameGroup.TimeManager.bulletTimeDurationSeconds = 30;

        if (!hasCheated)
        {
            // The second run gets stepsA.Count as its start index, where the first got 0, and
            // branches to stepsAfterFailureB when HasNotCrashedYet fails.
            doSteps = ExecuteStepsWithBranch(stepsB, stepsA.Count, HasNotCrashedYet, stepsAfterFailureB, true);

            while (doSteps.MoveNext())
            {
                yield return doSteps.Current;
            }

            // Completion is recorded only if the player has not crashed, has not cheated, has not
            // exited or left the section, and may continue.
            if (HasNotCrashedYet() && !hasCheated && !doExit && doContinue && continueStep)
            {
                // Raising MaxAllowedProStep to FinishedProTutorial makes later runs pick the short
                // instructions and the short ending. The session status is then sent through
                // WebAccess with LevelTime.
                MaxAllowedProStep = FinishedProTutorial;

                finishedLastStep = true;

                WebAccess.Instance.RegisterPlaySessionStatus(1, LevelTime);
            }
        }
        else
        {
            // After a cheat, stepsB is skipped entirely.
            log.Warn("Stopping due to cheat!");
        }

        // for reset after failure
        GameManager.Instance.CurrentGameGroup.TimeManager.bulletTimeDurationSeconds = 20;
    }

    private bool IsBulletTimeActive()
    {
        // Polled as a step condition; it returns the current bullet-time state of the active game
        // group's TimeManager.
        return GameManager.Instance.CurrentGameGroup.TimeManager.IsBulletTime;
    }

    private void FadeMusicToLow()
    {
        // Music and sound effects are faded separately; InitEndSequence raises only the effects
        // again.
        MusicManager.Instance.FadeLow();
        SoundManager.Instance.FadeEffectsToLow();
    }

    public void InitEndSequence()
    {
        // The effects lowered by FadeMusicToLow are raised before the fade-out coroutine starts.
        SoundManager.Instance.FadeEffectsBackUp();

        StartCoroutine(ZippFadeOut());
    }

    /// <summary>
    /// Returns false only when checkForCheats is on and lastKeyCode is the left or right arrow. For
    /// example, after the cycles spawn, a last key of RightArrow sets hasCheated and returns false,
    /// while UpArrow returns true. hasCheated stays set until the next run resets it, which is how
    /// ExecuteProSteps9 skips stepsB.
    /// </summary>
    private bool HasNotCheated()
    {
        if (checkForCheats)
        {
            if (lastKeyCode == KeyCode.LeftArrow || lastKeyCode == KeyCode.RightArrow)
            {
                log.Warn("Found a cheat!!!");
                hasCheated = true;
            }
        }

        return !checkForCheats || (lastKeyCode != KeyCode.LeftArrow && lastKeyCode != KeyCode.RightArrow);
    }

    private void InitSpawnPowerUpsBulletTime()
    {
        StartCoroutine(SpawnPowerUpsBulletTime());
    }

    // Totally different situation!
    // We have the class set up and then spawn the cycles and knit
    // - additionally has to be done the BTSpeedUps
    private IEnumerator SpawnPowerUpsBulletTime()
    {
        // keepSpawning is raised so each check below passes unless it is cleared elsewhere during
        // one of the waits.
        keepSpawning = true;

        CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;

        if (keepSpawning)
        {
            // This overload runs as its own coroutine and gets a fixed vector, not one computed
            // from the player's transform.
            StartCoroutine(SpawnPowerUp(PowerUp.PowerUpType.DropWall, new Vector3(0, 100, 150)));
        }

        yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBar);

        if (keepSpawning)
        {
            StartCoroutine(SpawnPowerUp(PowerUp.PowerUpType.ShootWall, powerUpPositionMap));
        }

        // The fixed half second passes before TimeToNextBar is read, so the bar wait is measured
        // from that later moment.
        yield return new WaitForSeconds(.5f);

        yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBar);

        if (keepSpawning)
        {
            StartCoroutine(SpawnPowerUp(PowerUp.PowerUpType.ShootWall, powerUpPositionMap));
        }

        yield return new WaitForSeconds(.1f);

        yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBeat);

        // Unlike the shoot-wall loop, this one does not yield, so all speed-ups appear in the same
        // frame. powerUpInitVelocityBTSpeedUps is indexed alongside and must be at least as long.
        for (int i = 0; i < powerUpPositionsBTSpeedUps.Length && keepSpawning; i++)
        {
            Vector3 position = player.transform.position +
                powerUpPositionsBTSpeedUps[i].z * player.transform.forward +
                powerUpPositionsBTSpeedUps[i].y * player.transform.up +
                powerUpPositionsBTSpeedUps[i].x * player.transform.right;

            Vector3 direction = player.transform.forward * powerUpInitVelocityBTSpeedUps[i].z +
                powerUpInitVelocityBTSpeedUps[i].y * player.transform.up +
                powerUpInitVelocityBTSpeedUps[i].x * player.transform.right;

            SpawnPowerUp(PowerUp.PowerUpType.SpeedUp, position, jumpingPowerups);
            jumpingPowerupsVelocities.Add(direction);
        }

        yield return new WaitForSeconds(.1f);

        yield return new WaitForSeconds(MusicManager.Instance.TimeToNextBeat);

        if (keepSpawning)
        {
            // Two Dream-Time power-ups are spawned, matching the two that the collection check
            // asks for.
            StartCoroutine(SpawnPowerUp(PowerUp.PowerUpType.DreamTime, powerUpPositionSlowDown[0]));
            StartCoroutine(SpawnPowerUp(PowerUp.PowerUpType.DreamTime, powerUpPositionSlowDown[1]));

        }
    }

    private bool CheckAllBulletTimePowerUpsNotCollected()
    {
        PlayerData pd = GameManager.Instance.PlayerSelfData;
        // This is true while any count is short. For example, 2 Dream-Time, 5 SpeedUp and 1
        // ShootWall still returns true; it turns false only once the counts reach 2, 5 and 2.
        return pd.PowerUpCount(PowerUp.PowerUpType.DreamTime) < 2 ||
               pd.PowerUpCount(PowerUp.PowerUpType.SpeedUp) < 5 ||
               pd.PowerUpCount(PowerUp.PowerUpType.ShootWall) < 2;
    }

    // gave trace-walls
    private void InitSpawnCyclesForBulletTime()
    {
        // The check is armed before the cycles start, so any left or right arrow pressed from here
        // on fails the first list.
        checkForCheats = true;
        StartCoroutine(SpawnCyclesForBulletTime());
    }

    private bool CheckWaitingForAction()
    {
        // This becomes true once waitForAction is false; the step that runs StopWaitingForAction
        // comes after the Space step in stepsA.
        return !waitForAction;
    }
    #endregion
}
