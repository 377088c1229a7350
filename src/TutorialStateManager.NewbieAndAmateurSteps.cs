/*
 * Scripts the newbie and amateur tutorials as coroutines built from timed messages, expected keys
 * and callbacks. Each Execute…Steps method fills a list of TutorialStep entries and sets
 * currentSubStepCount to its length. It then steps ExecuteSteps by hand, re-yielding every value,
 * so the whole run stays inside the caller's coroutine. ExecuteAmateurSteps picks one amateur part
 * from currentStep. The fourth amateur part also starts LeftRightCycles, and the two coordinate
 * only through the shared waitForAction and cyclesSpawned flags. Finishing the third newbie part
 * reports the session to WebAccess.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class TutorialStateManager : AnimEffectBox {
	
	/// <summary>
	/// Five plain timed greetings; no key or callback gates any entry in this part.
	/// </summary>
	public System.Collections.IEnumerator ExecuteNewbieSteps1() {
		List<TutorialStep> steps = new List<TutorialStep>();
		steps.Add (new TutorialStep(waitTimeUsual, "Hello {0}! Welcome to Traces of Illumination (TOI, pronounce like toy) ...", PlayerName));
		steps.Add (new TutorialStep(waitTimeUsual, "... and thank you for doing the tutorial!"));
		steps.Add (new TutorialStep(waitTimeUsual, "This tutorial is designed to get you up and running from noob to pro in a very short time."));
		steps.Add (new TutorialStep(waitTimeQuick, "Take a deep breath and get ready – we'll be starting ..."));
		steps.Add (new TutorialStep(0, "... now!"));
		// Set before ExecuteSteps starts, so anything reading the sub-step count sees this part's
		// total, here 5.
		currentSubStepCount = steps.Count;
		
		// Moving the inner enumerator by hand and yielding each Current passes every wait up
		// unchanged, and any code after the loop runs only once the last step has finished.
		System.Collections.IEnumerator doSteps = ExecuteSteps(steps, 0, true);
		while(doSteps.MoveNext()) {
			yield return doSteps.Current;
		}
	}
	
	public System.Collections.IEnumerator ExecuteNewbieSteps2() {
		List<TutorialStep> steps = new List<TutorialStep>();
		steps.Add (new TutorialStep(waitTimeUsual, "{0}, put your right hand on the arrow key block.", PlayerName));
		// Entries that carry a KeyCode pair the message with the arrow key the player is told to
		// press. The two left-arrow entries come first, then the two right-arrow ones, so each
		// praise text answers the key asked for in the entry before it.
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "Now, to make a left turn: Use your index finger to hit the left arrow key ..."));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "Well done!!! Try it again!"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.RightArrow, "Great! Now try making a right turn. Use your ring finger!"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.RightArrow, "Perfect! ... and ... make another right turn!"));
		steps.Add (new TutorialStep(-1, "Yeah! Now you know how to control your cycle. That was easy, wasn't it?"));
		steps.Add (new TutorialStep(waitTimeUsual, "And keep in mind: Index finger on left arrow."));
		steps.Add (new TutorialStep(waitTimeUsual, "Ring finger on right arrow."));
		steps.Add (new TutorialStep(waitTimeQuick, "And the middle finger rests gently on the up arrow!"));
		// 9 entries.
		currentSubStepCount = steps.Count;
		
		System.Collections.IEnumerator doSteps = ExecuteSteps(steps, 0, true);
		while(doSteps.MoveNext()) {
			yield return doSteps.Current;
		}
	}
	
	public System.Collections.IEnumerator ExecuteNewbieSteps3() {
		List<TutorialStep> steps = new List<TutorialStep>();
		// Walks the player first into their own trace-wall and then into a level wall. The two
		// crashes are built the same way below.
		steps.Add (new TutorialStep(-1, "Alright, {0} - now it's time to learn about the trace-walls and walls...", PlayerName));
		steps.Add (new TutorialStep(waitTimeUsual, "Your vehicles leaves behind traces in the form of walls."));
		steps.Add (new TutorialStep(waitTimeUsual, "In the actual game, these trace-walls should always be avoided."));
		steps.Add (new TutorialStep(waitTimeUsual, "This is the tutorial, so it's not the actual game."));
		steps.Add (new TutorialStep(waitTimeUsual, "So... let's see what happens ..."));
		steps.Add (new TutorialStep(waitTimeUsual, "... You need to trust me, {0}. You're safe!", PlayerName));
		steps.Add (new TutorialStep(waitTimeUsual, "... simply do what I tell you ..."));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "Do a first left turn!"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "And a second one - I guess you already know what's next..."));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "Take a deep breath - do a third left-turn - and ... just watch it happen ..."));
		// Each crash check is a pair sharing HasNotCrashedYet. The first entry also has the
		// InitCrashRegistered action and flag false. The second has no action and flag true, and
		// its text scolds a player who has still not crashed.
		steps.Add (new TutorialStep(waitTimeLong, InitCrashRegistered, HasNotCrashedYet, false, "Good!"));
		steps.Add (new TutorialStep(-1, null, HasNotCrashedYet, true, "Um ... my friend - you are supposed to run into your own trace-wall. Make three turns to see what happens!"));
		steps.Add (new TutorialStep(waitTimeUsual, "Very well done, {0}!", PlayerName));
		steps.Add (new TutorialStep(waitTimeUsual, "If this was an actual game - you'd be out of it. But in the tutorial, you only lose your trace-wall!"));
		steps.Add (new TutorialStep(waitTimeUsual, "Like vehicle's trace-walls, the levels also have walls - these are also to be avoided!"));
		// SpawnCrashWall is attached to this message, which comes before the entry asking for the
		// right turn, so the wall is set up before the player is told to turn into it.
		steps.Add (new TutorialStep(waitTimeUsual, SpawnCrashWall, null, false, "Look to your right!!!"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.RightArrow, "Now let's try out this final thing while we're safe: make a right turn!"));
		steps.Add (new TutorialStep(waitTimeLong, InitCrashRegistered, HasNotCrashedYet, false, "Thank you for trusting me!"));
		steps.Add (new TutorialStep(-1, null, HasNotCrashedYet, true, "Oh my friend - you are supposed to run into the level wall. Make a right turn to see what happens!"));
		// InitLiftStructureDown is attached to the praise that follows the level-wall check, not
		// to the check itself.
		steps.Add (new TutorialStep(waitTimeUsual, InitLiftStructureDown, null, false, "Again: Very well done, {0}!", PlayerName));
		steps.Add (new TutorialStep(-1)); // manual timing for player to explode and fly around a bit
		steps.Add (new TutorialStep(waitTimeUsual, "Remember: In the actual game, the game is over when that happens - so be careful!"));
		steps.Add (new TutorialStep(waitTimeUsual, "Thank you - this is all you absolutely need to know for now, so ..."));
		steps.Add (new TutorialStep(waitTimeUsual, "... congratulations! You've just completed the first part of this tutorial!"));
		steps.Add (new TutorialStep(waitTimeUsual, "Feel free to play the game now."));
		steps.Add (new TutorialStep(waitTimeUsual, "Or continue - to learn about the camera in Tutorial 2 for Amateurs!"));
		steps.Add (new TutorialStep(waitTimeQuick, "And hey: Gratz! You're not a newbie anymore, {0}!", PlayerName));
		// 27 entries, including both entries of each crash pair.
		currentSubStepCount = steps.Count;
		
		System.Collections.IEnumerator doSteps = ExecuteSteps(steps, 0, true);
		while(doSteps.MoveNext()) {
			yield return doSteps.Current;
		}
		
		// Reached only after all 27 entries have been yielded through. Completion is marked and
		// the session status is sent with LevelTime only when doExit is false and doContinue is
		// true; otherwise the part ends without reporting.
		if(!doExit && doContinue) {
			finishedLastStep = true;
			WebAccess.Instance.RegisterPlaySessionStatus(1, LevelTime);
		}
	}
	
	/// <summary>
	/// Not an iterator itself, so currentStep is read at call time and the chosen part's enumerator
	/// is returned unstarted. Values 0 to 5 map to parts 1 to 6; for example, currentStep 3 returns
	/// ExecuteAmateurSteps4. Any other value, negatives included, falls back to Wait().
	/// </summary>
	public System.Collections.IEnumerator ExecuteAmateurSteps() {
		switch(currentStep) {
		case 0: return ExecuteAmateurSteps1();
		case 1: return ExecuteAmateurSteps2();
		case 2: return ExecuteAmateurSteps3();
		case 3: return ExecuteAmateurSteps4();
		case 4: return ExecuteAmateurSteps5();
		case 5: return ExecuteAmateurSteps6();
		default: return Wait();
		}
	}
	
	/// <summary>
	/// Rechecks turning with one right and one left turn, each gated only by the usual wait, before
	/// the camera lessons begin.
	/// </summary>
	public System.Collections.IEnumerator ExecuteAmateurSteps1() {
		List<TutorialStep> steps = new List<TutorialStep>();
		steps.Add (new TutorialStep(-1, "Welcome back, {0}! Now you’ll learn how to control the camera.", PlayerName));
		steps.Add (new TutorialStep(waitTimeUsual, "But first, let me see if you're not a newbie anymore!"));
		steps.Add (new TutorialStep(waitTimeUsual, KeyCode.RightArrow, "Make a right turn!"));
		steps.Add (new TutorialStep(waitTimeUsual, KeyCode.LeftArrow, "And a left turn!"));
		steps.Add (new TutorialStep(waitTimeUsual, "I bow before you, {0}. You're ready to continue!", PlayerName));
		currentSubStepCount = steps.Count;
		
		System.Collections.IEnumerator doSteps = ExecuteSteps(steps, 0, true);
		while(doSteps.MoveNext()) {
			yield return doSteps.Current;
		}
	}
	
	public System.Collections.IEnumerator ExecuteAmateurSteps2() {
		List<TutorialStep> steps = new List<TutorialStep>();
		// Walks the camera distances from 5 down to 1 and ends back on 3, with turn prompts in the
		// overview to show how slowly the far camera follows.
		steps.Add (new TutorialStep(-1, "There's five different camera distances available in Traces of Illumination."));
		steps.Add (new TutorialStep(waitTimeUsual, "Put your left hand on the keyboard..."));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.Alpha5, "Let's start with the overview: Press 5."));
		steps.Add (new TutorialStep(-1, "Ok, this gives you an overview."));
		steps.Add (new TutorialStep(waitTimeUsual, "But: It's quite far, so be careful when using this ..."));
		steps.Add (new TutorialStep(waitTimeUsual, "... Objects may be closer than they appear to be ;-) "));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "When you do turns, the camera takes a long time to turn with you ... make a left turn ..."));
		steps.Add (new TutorialStep(waitTimeUsual, "... wait and see ..."));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "Again (turn left) ... you see what I mean?"));
		steps.Add (new TutorialStep(waitTimeUsual, "... veeerrryy sloohohow ..."));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.Alpha4, "The far distance is on 4 – give it a try. Press 4!"));
		steps.Add (new TutorialStep(waitTimeUsual, "This still lets you see a lot, but is a bit closer. Try turns – the camera now reacts a bit faster."));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.Alpha3, "You already know 3 – let's return to this, which is the default."));
		steps.Add (new TutorialStep(waitTimeUsual, "Good!"));
		steps.Add (new TutorialStep(waitTimeUsual, "It's a good compromise between seeing a large area and the camera reacting quickly."));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.Alpha2, "For a more action oriented view, try 2, which is the close distance!"));
		steps.Add (new TutorialStep(waitTimeUsual, "See how quickly the camera reacts now when you do turns?"));
		steps.Add (new TutorialStep(waitTimeUsual, "Finally - this one's for really cool people:"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.Alpha1, "Cockpit view! Press 1!"));
		steps.Add (new TutorialStep(waitTimeUsual, "YEAH!!!"));
		steps.Add (new TutorialStep(waitTimeLong, "Play with this for a moment - and remember: You're safe in the tutorial!"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.Alpha3, "Finally, let's return to the default view: Press 3!"));
		
		// The extra entries apply only when MaxAllowedProStep equals FinishedProTutorial. They are
		// appended after the final return to view 3, so the base lesson plays the same either way.
		if(MaxAllowedProStep == FinishedProTutorial) {
			steps.Add (new TutorialStep(waitTimeUsual, "Oh ... wait a minute ..."));
			steps.Add (new TutorialStep(waitTimeUsual, "You're repeating this!"));
			steps.Add (new TutorialStep(waitTimeUsual, "You have already finished the Pro-Tutorial and are beyond labels!"));
			steps.Add (new TutorialStep(waitTimeUsual, "Thank you for checking in the Amateur-Tutorial again ..."));
			steps.Add (new TutorialStep(waitTimeUsual, "So, let me give you some secret ;-)"));
			steps.Add (new TutorialStep(waitTimeUsual, "Remember that cool scene when you turn left in the beginning of the Pro-Tutorial?"));
			steps.Add (new TutorialStep(waitTimeUsual, "That's also available to you now!"));
			// The message text comes from the SECRET_0_CAM constant rather than a literal.
			steps.Add (new TutorialStep(waitTimeUsual, SECRET_0_CAM));
			steps.Add (new TutorialStep(waitTimeUsual, "And this works both on the alphanumeric keyboard (as the others) ..."));
			steps.Add (new TutorialStep(waitTimeUsual, "... as well as on the numeric keypad (if you have one)!"));
			steps.Add (new TutorialStep(waitTimeUsual, "The numeric keypad is cool because that way you can activate this with your right little finger ;-)"));
			steps.Add (new TutorialStep(waitTimeUsual, "So now you can easily check if there's anybody following you."));
			steps.Add (new TutorialStep(waitTimeUsual, "You switch this on and off by pressing the key."));
			steps.Add (new TutorialStep(waitTimeUsual, "Just like when you're locking you're camera behind your tracer ..."));
		}
				
		// Counted after the optional block so the total includes it: 22 base entries, or 36 when
		// the 14 extra ones are added.
		currentSubStepCount = steps.Count;
		System.Collections.IEnumerator doSteps = ExecuteSteps(steps, 0, true);
		while(doSteps.MoveNext()) {
			yield return doSteps.Current;
		}
	}
	
	public System.Collections.IEnumerator ExecuteAmateurSteps3() {
		List<TutorialStep> steps = new List<TutorialStep>();

		// Shows which side the camera sits on after right and left turns, then switches sides with
		// A and D and repeats the pattern the other way round.
		steps.Add (new TutorialStep(waitTimeUsual, "Ok, {0}, now to give you some more control...", PlayerName));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.RightArrow, "First, make a right turn."));
		steps.Add (new TutorialStep(waitTimeUsual, "You see, the camera is looking at you from the right side..."));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "Now make a left turn!"));
		steps.Add (new TutorialStep(waitTimeUsual, "The camera is now left of your vehicle."));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.A, "You can change that: Press A!"));
		steps.Add (new TutorialStep(waitTimeUsual, "You see how it switched?"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.D, "Want to go back? Press D!"));
		steps.Add (new TutorialStep(waitTimeUsual, "Back you are, just like after the left turn."));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.RightArrow, "Now make a right turn"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.D, "And press D"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.A, "And A to get back!"));
		steps.Add (new TutorialStep(waitTimeUsual, "Very nice!"));
		steps.Add (new TutorialStep(waitTimeQuick, "So you see, {0}: You have a lot of control!", PlayerName));
		// 14 entries.
		currentSubStepCount = steps.Count;
		
		System.Collections.IEnumerator doSteps = ExecuteSteps(steps, 0, true);
		while(doSteps.MoveNext()) {
			yield return doSteps.Current;
		}
	}
	
	public System.Collections.IEnumerator ExecuteAmateurSteps4() {
		List<TutorialStep> steps = new List<TutorialStep>();
		
		// Teaches looking sideways with Q and E, in cockpit, close and overview distances.
		steps.Add (new TutorialStep(waitTimeUsual, "What about looking left or right?"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.Alpha1, "Ok, go to cockpit view (Press 1)!"));
		// An entry with only a wait, giving a pause after the switch to cockpit view.
		steps.Add (new TutorialStep(waitTimeUsual));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.Q, "Now, to look to your left side, press and hold Q!"));
		// InitLeftRightCycles is attached right after the hold-Q prompt. The entries from here
		// down to the second StopWaitingForAction entry are timed against that coroutine.
		steps.Add (new TutorialStep(waitTimeUsual, InitLeftRightCycles, null, false, "Well done, right on!!!"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.E, "To look to you right side, press and hold E!"));
		steps.Add (new TutorialStep(waitTimeQuick, "Perfect!"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.Alpha2, "This also works in the close view: Press 2"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.E, "Now look right (E)!"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.Q, "And left (Q)!"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.E, "And right!"));
		// A zero-wait, empty-text entry used only for its StopWaitingForAction callback. It
		// releases the first wait in LeftRightCycles, so the right-hand cycle crashes half a
		// second later, just after the player was told to look right.
		steps.Add (new TutorialStep(0, StopWaitingForAction, null, false, string.Empty));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.Q, "And left! Let's dance!!!"));
		// Second release: the left-hand cycle crashes after the look-left prompt. It only takes
		// effect once LeftRightCycles has re-armed with StartWaitingForAction; the Q entry in
		// between gives it time to do so.
		steps.Add (new TutorialStep(0, StopWaitingForAction, null, false, string.Empty));
		steps.Add (new TutorialStep(waitTimeUsual, "Yeah! Electric Explosions! Sounds and looks cool and no one gets hurt!"));
		steps.Add (new TutorialStep(waitTimeUsual, "Be aware, however, that the more distance the camera has ..."));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.Alpha5, "... try it in the overview for an extreme example ... (Press 5!)"));
		steps.Add (new TutorialStep(waitTimeUsual, "... the slower you look ..."));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.E, "Try looking right again (E)"));
		steps.Add (new TutorialStep(waitTimeUsual, "... you'll have to be patient ..."));
		steps.Add (new TutorialStep(waitTimeQuick, "But ..."));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.Alpha2, "Go to the close view: 2"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.E, "Now look right (E)"));
		// Pressing 5 while still holding E shows the side view carrying over into the overview
		// distance.
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.Alpha5, "Now go to the overview, pressing 5 while you still hold E!"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.D, "And keep left-side view with D!"));
		steps.Add (new TutorialStep(waitTimeQuick, "So you see, {0}: Camera control is an Art!", PlayerName));
		// 26 entries, the two callback-only ones included.
		currentSubStepCount = steps.Count;
		
		System.Collections.IEnumerator doSteps = ExecuteSteps(steps, 0, true);
		while(doSteps.MoveNext()) {
			yield return doSteps.Current;
		}
	}
	
	/// <summary>
	/// Guarded by cyclesSpawned, which LeftRightCycles sets on its first line, so a repeated call
	/// while the cycles are out does not start a second pair.
	/// </summary>
	void InitLeftRightCycles() {
		if(!cyclesSpawned) {
			StartCoroutine(LeftRightCycles());
		}
	}
	
	/// <summary>
	/// Spawns a red cycle on the player's left and a green one on the right, then crashes the right
	/// one and later the left one, each after a StopWaitingForAction step clears waitForAction.
	/// </summary>
	System.Collections.IEnumerator LeftRightCycles() {
		cyclesSpawned = true;
		
		// Armed before the first yield, so the first polling loop below waits for the first
		// StopWaitingForAction entry.
		StartWaitingForAction();
				
		yield return new WaitForSeconds(0.5f);
		
		CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;
		// The player's right vector gives the side offset. For example, with the player at the
		// origin facing +z, right is (1,0,0), and a leftRightDistance of 5 puts this point at
		// (-5,0,0).
		Vector3 posLeft = player.transform.position - player.transform.right * leftRightDistance;
		
		// Spawned with the player's rotation, so it faces the same way the player does at that
		// moment.
		CycleParameters leftie = SpawnCycle("Leftie", new Color(1f, 0f, 0f, 1f), posLeft, player.transform.rotation);
		
		yield return new WaitForSeconds(0.5f);
		
		// Read again after the half-second delay, so the right-hand cycle is placed relative to
		// where the player is now. The player may have moved since the left one spawned.
		Vector3 posRight = player.transform.position + player.transform.right * leftRightDistance;
		
		CycleParameters rightie = SpawnCycle("Rightie", new Color(0f, 1f, 0f, 1f), posRight, player.transform.rotation);
		
		// Polls once per frame until a StopWaitingForAction step clears waitForAction.
		while(waitForAction) {
			yield return new WaitForEndOfFrame();
		}
		
		// Re-armed for the second release; the left-hand cycle stays intact until then.
		StartWaitingForAction();
		
		yield return new WaitForSeconds(0.5f);
		// The right-hand cycle crashes first, matching the look-right prompt just before the first
		// release.
		rightie.moveCycleDigitally.CycleCollisions.CycleCrashed(rightie.collider, null);

		while(waitForAction) {
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForSeconds(0.5f);
		// The left-hand cycle crashes half a second after the second release, matching the
		// look-left prompt.
		leftie.moveCycleDigitally.CycleCollisions.CycleCrashed(leftie.collider, null);
		
		// Runs only after both crashes, so cyclesSpawned stays set for the whole sequence.
		ResetCyclesSpawned();
	}
	
	public System.Collections.IEnumerator ExecuteAmateurSteps5() {
		List<TutorialStep> steps = new List<TutorialStep>();
		
		// Teaches locking the camera behind the cycle, and shows that the farther distances still
		// slow its reaction.
		steps.Add (new TutorialStep(waitTimeUsual, "If you prefer the camera locked behind ..."));
		steps.Add (new TutorialStep(waitTimeUsual, "... as my brother does ..."));
		steps.Add (new TutorialStep(waitTimeUsual, "... this is also possible ..."));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.Alpha3, "Make sure you are in the default distance: Press 3!"));
		// Two keys are given, and the text accepts either Y or Z. This covers keyboard layouts
		// that swap these two keys.
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.Y, KeyCode.Z, "Now, to lock the camera, press Z or Y!"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "Make a left turn"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "And another one"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.RightArrow, "And turn right..."));
		steps.Add (new TutorialStep(waitTimeUsual, "Very good!"));
		steps.Add (new TutorialStep(waitTimeUsual, "In some levels, this will help you a lot!"));
		steps.Add (new TutorialStep(waitTimeUsual, "But be aware ..."));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.Alpha5, "... as usual, the farther your camera is (Press 5 for overview)"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.LeftArrow, "Turn left!"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.Alpha3, "The slower it reacts (Press 3)"));
		steps.Add (new TutorialStep(waitTimeQuick, "And ..."));
		steps.Add (new TutorialStep(waitTimeUsual, "... to switch this wonderful feature off ..."));
		// The same key pair toggles the lock off again.
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.Y, KeyCode.Z, "... you probably guessed it: Just press Y (or Z) again!"));
		// A message-free pause before the closing line.
		steps.Add (new TutorialStep(waitTimeQuick));
		steps.Add (new TutorialStep(waitTimeQuick, "So you see, {0}: This game is *so* coooool!", PlayerName));
		// 19 entries.
		currentSubStepCount = steps.Count;
		
		System.Collections.IEnumerator doSteps = ExecuteSteps(steps, 0, true);
		while(doSteps.MoveNext()) {
			yield return doSteps.Current;
		}
	}
}
