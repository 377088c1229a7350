/*
 * Drives the scripted power-up part of the pro tutorial: the Map, Jump, Smoke and Drop Wall
 * lessons, plus the computer-driven cycles that test the player. Each public ExecuteProStepsN
 * coroutine builds a list of TutorialStep entries, stores its length in currentSubStepCount and
 * forwards every yield of ExecuteSteps or ExecuteStepsWithBranch to its own caller. Steps call
 * back into this class through init methods, which start spawn coroutines, and through check
 * methods, which read the player's power-up counts. The shared cyclesSpawned flag keeps a spawn
 * coroutine from starting twice. The waitForAction and isGoingLeft flags let these coroutines hold
 * until the step flow or the player clears or sets them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class TutorialStateManager : AnimEffectBox {

	#region User Methods

	#region Step 5: Look Left and Right

	/// <summary>
	/// Spawns up to four cycles behind and to the left of the player, one at a time, and stops
	/// adding more once isGoingLeft turns true. Whatever was spawned is then slowed down and, five
	/// seconds later, crashed. The cyclesSpawned guard makes a second start return at once, and
	/// this coroutine never sets the flag back to false.
	/// </summary>
	private IEnumerator SpawnCyclesForLeftTurnDisaster() {
		if (cyclesSpawned) {
			yield break;
		}
		
		// Cleared here so that only a left turn made after this point stops the spawning.
		isGoingLeft = false;
		cyclesSpawned = true;

		yield return new WaitForSeconds(0.5f);

		CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;
		// The player's walls are cleared before the spawned cycles appear.
		player.MoveCycleDigitally.RemoveWalls(false, true, false);
		
		// Each reference stays null if its spawn is skipped, which is why every later use is
		// null-checked.
		CycleParameters badboy = null;
		CycleParameters badgirl = null;
		CycleParameters aiG = null;
		CycleParameters darkThing = null;

		// Offsets are in the player's frame and scale with leftRightDistance: with a distance of
		// 10, this cycle starts 7 units to the left and 23 units behind. The later ones go further
		// out, up to 35 left and 55 behind.
		Vector3 position = player.transform.position - player.transform.right * leftRightDistance * 0.7f - player.transform.forward * leftRightDistance * 2.3f;
		badboy = SpawnCycle (string.Empty,
		                           new Color (0f, 0f, 1f, 1f),
		                           position,
		                           player.transform.rotation);

		// Holds until either waitForAction is cleared or the player has gone left. Only the second
		// of these skips the remaining spawns.
		while (waitForAction && !isGoingLeft) {
			yield return new WaitForEndOfFrame();
		}

		if (!isGoingLeft) {
			// Set again so that the next wait loop has something to wait for. Otherwise the
			// cleared flag from the previous round would let it pass at once.
			waitForAction = true;

			yield return new WaitForSeconds(0.4f);
			
			position = player.transform.position - player.transform.right * leftRightDistance * 1.4f - player.transform.forward * leftRightDistance * 2.7f;
			badgirl = SpawnCycle (string.Empty,
			                            new Color (1f, 0.6f, 1f, 1f),
			                            position,
			                            player.transform.rotation);
			
			while (waitForAction && !isGoingLeft) {
				yield return new WaitForEndOfFrame();
			}
		}

		// The third and fourth cycles form one wave: the fourth follows 0.25 s after the third,
		// with no wait for the player in between.
		if (!isGoingLeft) {
			waitForAction = true;
			
			yield return new WaitForSeconds(0.75f);
			
			position = player.transform.position - player.transform.right * leftRightDistance * 2.8f - player.transform.forward * leftRightDistance * 5f;
			aiG = SpawnCycle ("AI-G*",
			                         new Color (1f, 1f, 0f, 1f),
			                         position,
			                         player.transform.rotation);
		}

		if (!isGoingLeft) {		
			yield return new WaitForSeconds(0.25f);
			
			position = player.transform.position - player.transform.right * leftRightDistance * 3.5f - player.transform.forward * leftRightDistance * 5.5f;
			darkThing = SpawnCycle ("Dark AI",
			                               new Color (0f, 0f, 0f, 1f),
			                               position,
			                               player.transform.rotation);
			
			// Set after the fourth spawn, so the single wait below covers both the third and the
			// fourth cycle.
			waitForAction = true;
			while (waitForAction && !isGoingLeft) {
				yield return new WaitForEndOfFrame();
			}
		}

		// Every cycle that was actually spawned gets a SlowDown power-up added to its data and
		// passed to its handler's ChangeSpeed, using the same two calls each time.
		if (badboy != null) {
			badboy.PlayerData.AddPowerUp(PowerUp.PowerUpType.SlowDown);
			badboy.MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SlowDown);
		}
		if (badgirl != null) {
			badgirl.PlayerData.AddPowerUp(PowerUp.PowerUpType.SlowDown);
			badgirl.MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SlowDown);
		}
		if (aiG != null) {
			aiG.PlayerData.AddPowerUp(PowerUp.PowerUpType.SlowDown);
			aiG.MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SlowDown);
		}
		if (darkThing != null) {
			darkThing.PlayerData.AddPowerUp(PowerUp.PowerUpType.SlowDown);
			darkThing.MoveCycleDigitally.PowerUpHandler.ChangeSpeed(PowerUp.PowerUpType.SlowDown);
		}

		// Reset so the flag does not carry the left turn that ended this sequence into later
		// checks.
		isGoingLeft = false;

		yield return new WaitForSeconds(5f);
		
		// Each cycle's crash handling runs with its own collider and a null second argument.
		if (badboy != null) {
			badboy.MoveCycleDigitally.CycleCollisions.CycleCrashed(badboy.collider, null);
		}
		if (badgirl != null) {
			badgirl.MoveCycleDigitally.CycleCollisions.CycleCrashed(badgirl.collider, null);
		}
		if (aiG != null) {
			aiG.MoveCycleDigitally.CycleCollisions.CycleCrashed(aiG.collider, null);
		}
		if (darkThing != null) {
			darkThing.MoveCycleDigitally.CycleCollisions.CycleCrashed(darkThing.collider, null);
		}
	}
	#endregion

	#region Step 6: Get The Map

	/// <summary>
	/// Builds the Map lesson. When MaxAllowedProStep &lt; CurrentStep + 1 the longer first-time
	/// wording is used, otherwise the shorter recap. For example, with CurrentStep 6, a
	/// MaxAllowedProStep of 6 gives 6 &lt; 7 and the long text, while 7 gives the recap.
	/// </summary>
	public IEnumerator ExecuteProSteps2() {
		List<TutorialStep> steps = new List<TutorialStep>();
		if (MaxAllowedProStep < CurrentStep + 1) {
			steps.Add (new TutorialStep( -1f, "Let's start with something very simple, but quite useful:"));
			// The Map power-up is spawned from this step's init method. Its own coroutine waits
			// 0.7 s first, so it appears shortly after the line is shown.
			steps.Add (new TutorialStep(waitTimeUsual, new TutorialStep.TutorialStepInitMethod(InitSpawnPowerUpMap), null, false, "The Map"));
		} else {
			steps.Add (new TutorialStep( -1f, new TutorialStep.TutorialStepInitMethod(InitSpawnPowerUpMap), null, false, "Let's repeat how the Map power-up works:"));
		}
		// Passes CheckPowerUpMapNotCollected as the check, which stays true until the player holds
		// at least one Map.
		steps.Add (new TutorialStep(waitTimeLong, null, CheckPowerUpMapNotCollected, true, "Drive right through the power-up to collect it!"));
		if (MaxAllowedProStep < CurrentStep + 1) {
			steps.Add (new TutorialStep(waitTimeUsual, "That was easy, wasn't it?"));
			steps.Add (new TutorialStep(waitTimeUsual, new TutorialStep.TutorialStepInitMethod(AllowSkippingNext), null, false, "Now, {0}, how do you activate this?", PlayerName));
			steps.Add (new TutorialStep(waitTimeUsual, new TutorialStep.TutorialStepInitMethod(AllowSkippingNext), null, false, "Look at the power-up icon ..."));
			steps.Add (new TutorialStep(waitTimeUsual, KeyCode.M, "Can you see the key M in there? That's how you do it - press M!"));
			steps.Add (new TutorialStep(waitTimeLong, "Very well done, now do a few turns and look at the map"));
		} else {
			steps.Add (new TutorialStep(waitTimeUsual, KeyCode.M, "Remember: Each power-up is activated by pushing the key in the power-up icon; M in this case, so push M!"));
		}
		steps.Add (new TutorialStep(waitTimeUsual, "The map is obviously most useful when you're in cockpit view or close view."));
		// The extra zoom-key steps are added only when MaxAllowedProStep exceeds 8, independent of
		// CurrentStep.
		if (MaxAllowedProStep > 8) {
			steps.Add (new TutorialStep(waitTimeUsual, "You just found an easter-egg ;-)"));
			steps.Add (new TutorialStep(waitTimeUsual, "An undocumented feature!"));
			steps.Add (new TutorialStep(waitTimeUsual, "Available only to those who play the Map tutorial after they have finished the Pro-Tutorial"));
			steps.Add (new TutorialStep(waitTimeUsual, "... and to those lucky ones who experiment with the keyboard while the Map is one ;-)"));
			steps.Add (new TutorialStep(waitTimeUsual, KeyCode.Alpha6, "Ok - try 6 and do turns ..."));
			steps.Add (new TutorialStep(waitTimeQuick));
			steps.Add (new TutorialStep(waitTimeUsual, "You can switch this on and off as often as you wish..."));
			steps.Add (new TutorialStep(waitTimeUsual, "And on 7, 8, 9 - the Map has a good time"));
			steps.Add (new TutorialStep(waitTimeUsual, "... and ine and ime still don't really rhyme ;-)"));
			steps.Add (new TutorialStep(waitTimeUsual, "Well 7 zooms a bit in, and 9 a bit out"));
			steps.Add (new TutorialStep(waitTimeUsual, "And 8 is the default"));
			steps.Add (new TutorialStep(waitTimeUsual, "7 should be very helpful for small resolutions"));
			steps.Add (new TutorialStep(waitTimeUsual, SECRET_2_MAP));
			steps.Add (new TutorialStep(waitTimeUsual, "Now, {0}, you know something, that only few people know", PlayerName));
			steps.Add (new TutorialStep(waitTimeUsual, "But you should know: This feature exists due to the lovely support ..."));
			steps.Add (new TutorialStep(waitTimeUsual, "... of the folks at the Unity forums: forum.unity3d.com ;-)"));
			steps.Add (new TutorialStep(waitTimeUsual, "Who were among the first to ever play Trace on Illumination"));
			steps.Add (new TutorialStep(waitTimeUsual, "And provided GRREEEEAT feedback!"));
		}
		steps.Add (new TutorialStep(waitTimeUsual, "You keep the map while you're playing in a level."));
		steps.Add (new TutorialStep(waitTimeUsual, "This whole Pro tutorial counts as one level."));
		steps.Add (new TutorialStep(waitTimeUsual, "You need a new map after you've left any level."));
		steps.Add (new TutorialStep(waitTimeUsual, "The power-up itself, however - like all power-ups ..."));
		steps.Add (new TutorialStep(waitTimeUsual, "... stays with you between levels."));
		if (MaxAllowedProStep < CurrentStep + 1) {
			steps.Add (new TutorialStep(waitTimeUsual, "Except for when I use my power to take all power-ups away from you ..."));
			steps.Add (new TutorialStep(waitTimeUsual, "... so you can't do unexpected things in my tutorial ;-)"));
			steps.Add (new TutorialStep(waitTimeUsual, "You also lose power-ups when you switch between different game modes (Tutorial, Single Player etc.)"));
			steps.Add (new TutorialStep(waitTimeUsual, "And if you play multiplayer (as you should): Also when you leave one and join another game group!"));
		} else {
			steps.Add (new TutorialStep(waitTimeUsual, "However, all power-ups are removed in the following situations:"));
			steps.Add (new TutorialStep(waitTimeUsual, "1. When changing between game modes (Tutorial, Single Player, Multiplayer etc.)"));
			steps.Add (new TutorialStep(waitTimeUsual, "2. In Multiplayer, when joining another game group than the one you had been playing with"));
			steps.Add (new TutorialStep(waitTimeUsual, "This is so that everyone starts equal when coming to a new game group..."));
			steps.Add (new TutorialStep(waitTimeUsual, "3. When Melnoza was too lazy to think about what could happen if a player entered a step in the tutorial, packed with power-ups"));
			steps.Add (new TutorialStep(waitTimeUsual, "... sometimes, I do avoid the unexpected ;-)"));
			steps.Add (new TutorialStep(waitTimeUsual, "This 3rd situation only applies to the tutorial you're currently playing, so don't worry ;-)"));
		}
		steps.Add (new TutorialStep(waitTimeUsual, "So use your map-power-ups carefully and only when the need arises (or you got plenty)!"));
		if (MaxAllowedProStep < CurrentStep + 1) {
			steps.Add (new TutorialStep(waitTimeUsual, "There's one advanced level where you're really lost without a map ;-)"));
		}

		// Counts every step added above, including the optional ones, so the value depends on
		// which branches were taken.
		currentSubStepCount = steps.Count;
		IEnumerator doSteps = ExecuteSteps(steps, 0, true);

		// Advancing the nested enumerator by hand and yielding its Current hands each of its yield
		// instructions to the coroutine that runs this one.
		while (doSteps.MoveNext()) {
			yield return doSteps.Current;
		}
	}
	
	/// <summary>
	/// Returns true while the local player's Map count is 0. Any Map already held counts, so a
	/// player who carries one in satisfies it at once.
	/// </summary>
	private bool CheckPowerUpMapNotCollected() {
		PlayerData player = GameManager.Instance.PlayerSelfData;
		return player.PowerUpCount(PowerUp.PowerUpType.Map) < 1;
	}

	private void InitSpawnPowerUpMap() {
		StartCoroutine(SpawnPowerUp(PowerUp.PowerUpType.Map, powerUpPositionMap));
	}

	/// <summary>
	/// Waits 0.7 s, then turns powerUpPosition, read as an offset along the player's right, up and
	/// forward axes, into a world position. An offset of (0, 0, 20) lands 20 units straight ahead.
	/// The player's transform is read after the delay, so the offset is measured from where the
	/// player is at that moment.
	/// </summary>
	private IEnumerator SpawnPowerUp(PowerUp.PowerUpType type, Vector3 powerUpPosition) {
		yield return new WaitForSeconds(0.7f);
		
		CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;
		Vector3 position = player.transform.position + player.transform.forward * powerUpPosition.z + player.transform.up * powerUpPosition.y + player.transform.right * powerUpPosition.x;
		SpawnPowerUp (type, position, fallingPowerups);
	}
	#endregion

	#region Step 7: Yiiihaaaa - Jump!
	/// <summary>
	/// Builds the Jump lesson: three Jump power-ups to collect, a jump over two cycles that drive
	/// across the player's path, then two jump platforms.
	/// </summary>
	public IEnumerator ExecuteProSteps3() {
		List<TutorialStep> steps = new List<TutorialStep>();
		
		steps.Add (new TutorialStep( -1f, "Do you like to fly?"));
		steps.Add (new TutorialStep(waitTimeUsual, "I certainly do!"));
		steps.Add (new TutorialStep(waitTimeUsual, "BMX-Freestyle, Snowboarding, Windsurfing ..."));
		steps.Add (new TutorialStep(waitTimeQuick, "... and now, there's Traces of Illumination - with the Jump-power-up!!!"));
		steps.Add (new TutorialStep(waitTimeUsual, ";-)"));
		steps.Add (new TutorialStep(waitTimeUsual, new TutorialStep.TutorialStepInitMethod(InitSpawnPowerUpsJump), null, false, "Look!"));
		// The check stays true until the player holds at least three Jump power-ups, matching the
		// three spawned when the all flag is true.
		steps.Add (new TutorialStep(waitTimeLong, null, CheckPowerUpsJumpNotCollected, true, "Collect all three, and watch the number on the power-up icon!"));
		steps.Add (new TutorialStep(waitTimeUsual, "Great - do you see that this counted up to three?"));		
		steps.Add (new TutorialStep(waitTimeUsual, "You can stack power-ups - which allows power-up farming between levels!!!"));
		steps.Add (new TutorialStep(0.5f, new TutorialStep.TutorialStepInitMethod(StartWaitingForAction), null, false, "Can you see how to jump?"));
		steps.Add (new TutorialStep(waitTimeUsual, new TutorialStep.TutorialStepInitMethod(AllowSkippingNext), null, false, string.Empty));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.Space, "Jump is activated by pushing the space bar on your keyboard. Now try it - once!"));
		steps.Add (new TutorialStep(0.6f));
		steps.Add (new TutorialStep(0.6f));
		// This step waits 7.5 s. SpawnCyclesForJumpTest places its cycles after 5.5 s, so they
		// appear before the step ends.
		steps.Add (new TutorialStep(7.5f, new TutorialStep.TutorialStepInitMethod(InitSpawnCyclesForJumpTest), null, false, "Cool - isn't it? But also useful ... let's see ..."));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.Space, "You'll just need to time your jump well, and it will be easy!"));
		steps.Add (new TutorialStep(waitTimeLong, new TutorialStep.TutorialStepInitMethod(StopWaitingForAction), null, false, "Very well done!"));
		steps.Add (new TutorialStep(waitTimeUsual, new TutorialStep.TutorialStepInitMethod(SpawnJumpPlatform01), null, false, "Well, {0}, jumping over trace-walls is not the only thing you can do ...", PlayerName));
		steps.Add (new TutorialStep(waitTimeLong, "You can jump on this platform, and then simply ride Over The Edge to get back down!"));
		steps.Add (new TutorialStep(waitTimeLong));
		steps.Add (new TutorialStep(waitTimeUsual, new TutorialStep.TutorialStepInitMethod(InitSpawnPowerUpJump), null, false, "Now I feel generous - you'll get another Jump-power-up! And I'll show you something!"));
		steps.Add (new TutorialStep(waitTimeUsual, new TutorialStep.TutorialStepInitMethod(SpawnJumpPlatform02), null, false, "To leave this one without crashing, you'll have to jump Over The Edge!"));
		steps.Add (new TutorialStep(waitTimeUsual, "And you can do that by using the Jump Area up there - something that you'll only see in multiplayer!"));
		steps.Add (new TutorialStep(waitTimeLong, "... and of course, in this tutorial ;-)"));
		steps.Add (new TutorialStep(waitTimeLong));
		steps.Add (new TutorialStep(waitTimeLong));
		steps.Add (new TutorialStep(waitTimeQuick, "Oh well, enough airtime for now..."));
		
		currentSubStepCount = steps.Count;
		// Cleared before the steps start so that InitSpawnCyclesForJumpTest is not blocked by a
		// value left over from an earlier step, such as the left-turn coroutine, which never
		// resets it.
		cyclesSpawned = false;
		IEnumerator doSteps = ExecuteSteps(steps, 0, true);
		
		while (doSteps.MoveNext()) {
			yield return doSteps.Current;
		}
	}
	
	/// <summary>
	/// Counts every Jump the player holds, including ones carried in, so fewer than three new
	/// pickups can satisfy it.
	/// </summary>
	private bool CheckPowerUpsJumpNotCollected() {
		PlayerData player = GameManager.Instance.PlayerSelfData;
		return player.PowerUpCount(PowerUp.PowerUpType.Jump) < 3;
	}

	/// <summary>
	/// Two entry points for the same coroutine: one spawns every configured Jump, the other spawns
	/// only the first. The step list in the Smoke lesson reuses the first one as well.
	/// </summary>
	private void InitSpawnPowerUpsJump() {
		StartCoroutine(SpawnPowerUpsJump (true));
	}
	private void InitSpawnPowerUpJump() {
		StartCoroutine(SpawnPowerUpsJump (false));
	}

	/// <summary>
	/// Spawns one Jump power-up per iteration, 0.5 s apart. When all is true there are
	/// powerUpPositionsJump.Length of them, otherwise only index 0. Both the position and the
	/// initial direction are taken as right/up/forward offsets from the player, and the transform
	/// is read again on each pass because the player keeps moving. powerUpInitVelocityJump needs at
	/// least as many entries as the positions used.
	/// </summary>
	private IEnumerator SpawnPowerUpsJump(bool all) {
		yield return new WaitForSeconds(0.1f);
		
		CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;
		for (int i = 0; i < (all ? powerUpPositionsJump.Length : 1) ; i++) {
			Vector3 position = player.transform.position + player.transform.forward * powerUpPositionsJump[i].z + player.transform.up * powerUpPositionsJump[i].y + player.transform.right * powerUpPositionsJump[i].x;
			Vector3 direction = player.transform.forward * powerUpInitVelocityJump[i].z + player.transform.up * powerUpInitVelocityJump[i].y + player.transform.right * powerUpInitVelocityJump[i].x;
			SpawnPowerUp (PowerUp.PowerUpType.Jump, position, jumpingPowerups);
			// Appended right after each spawn, so directions are added in the same order as the
			// power-ups.
			jumpingPowerupsVelocities.Add (direction);
			yield return new WaitForSeconds(0.5f);
		}
	}
	#endregion

	#region Step 8.5: We've Got Two In Us
	/// <summary>
	/// Does nothing if cyclesSpawned is already set. Otherwise it starts the two-cycle jump test.
	/// </summary>
	private void InitSpawnCyclesForJumpTest() {
		if (cyclesSpawned) {
			return;
		}
		StartCoroutine(SpawnCyclesForJumpTest());
	}
	
	/// <summary>
	/// Sets cyclesSpawned before its first wait, so any further init call during the 5.5 s delay
	/// returns early instead of starting a second pair.
	/// </summary>
	private IEnumerator SpawnCyclesForJumpTest() {
		cyclesSpawned = true;
		yield return new WaitForSeconds(5.5f);
		
		CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;
		player.MoveCycleDigitally.RemoveWalls(false, true, false);

		Vector3 posLeft = player.transform.position + player.transform.right * powerUpJumpCycles[0].x + player.transform.up * powerUpJumpCycles[0].y + player.transform.forward * powerUpJumpCycles[0].z;
		Vector3 posRight = player.transform.position + player.transform.right * powerUpJumpCycles[1].x + player.transform.up * powerUpJumpCycles[1].y + player.transform.forward * powerUpJumpCycles[1].z;
		// Both cycles start with the player's rotation, at offsets from powerUpJumpCycles index 0
		// and 1, and are spawned 0.1 s apart.
		CycleParameters leftie = SpawnCycle (string.Format("Jump over Me, {0}!", PlayerName), new Color (1f, 1f, 0f, 1f), posLeft, player.transform.rotation, true);
		yield return new WaitForSeconds(0.1f);
		CycleParameters rightie = SpawnCycle (string.Format("Jump over Me, too, {0}!", PlayerName), Color.magenta, posRight, player.transform.rotation, true);
		yield return new WaitForSeconds(2.5f);
		
		// After 2.5 s the cycle from index 0 turns right and the one from index 1 turns left,
		// which sends them across the player's path so there is something to jump over.
		leftie.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Right);
		rightie.moveCycleDigitally.QueueTurn(MoveCycleDigitally.Direction.Left);

		// Holds until waitForAction is cleared. The Jump step list sets it and clears it through
		// StartWaitingForAction and StopWaitingForAction around this test.
		while (waitForAction) {
			yield return new WaitForEndOfFrame();
		}
	
		// Four more seconds pass, then both cycles are crashed and the guard flag is released
		// through ResetCyclesSpawned so later spawns can run.
		yield return new WaitForSeconds(4f);
		if (leftie != null) {
			leftie.moveCycleDigitally.CycleCollisions.CycleCrashed(leftie.collider, null);
		}
		if (rightie != null) {
			rightie.moveCycleDigitally.CycleCollisions.CycleCrashed(rightie.collider, null);
		}
		ResetCyclesSpawned();
	}
	#endregion

	#region Step 9: Paint The Air

	/// <summary>
	/// Builds the Smoke lesson. As in the Map lesson, it uses long first-time wording when
	/// MaxAllowedProStep &lt; CurrentStep + 1 and short wording otherwise.
	/// </summary>
	public IEnumerator ExecuteProSteps4() {
		List<TutorialStep> steps = new List<TutorialStep>();
		
		if (MaxAllowedProStep < CurrentStep + 1) {
			steps.Add (new TutorialStep( -1f, "Do you smoke?"));
			steps.Add (new TutorialStep(waitTimeUsual, "I don't ..."));
			steps.Add (new TutorialStep(waitTimeUsual, "Smoke power-ups are good for two things:"));
			steps.Add (new TutorialStep(waitTimeUsual, "Looking cool and confusing other players."));
			steps.Add (new TutorialStep(waitTimeUsual, "It's the only power-up in this game that is designed to be disturbing for others."));
		} else {
			steps.Add (new TutorialStep( -1f, "The smoke power-up ;-)"));
			steps.Add (new TutorialStep(waitTimeLong, "... when non-smokers have fun with smoking cycles ;-)"));
		}
		steps.Add (new TutorialStep(waitTimeUsual, KeyCode.Alpha5, "Let's see this in action - go to the overview camera distance, Press 5!"));
		steps.Add (new TutorialStep(waitTimeUsual, new TutorialStep.TutorialStepInitMethod(InitSpawnCycleForSmoke), null, false, "Ok, you're getting company"));
		steps.Add (new TutorialStep(waitTimeUsual, "... company that creates smoking clouds ;-)"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.Alpha1, "But it's not that bad if you switch to cockpit view ;-) - Press 1"));
		steps.Add (new TutorialStep(waitTimeLong));
		steps.Add (new TutorialStep(waitTimeLong, new TutorialStep.TutorialStepInitMethod(InitSpawnPowerUpSmoke), null, false, "Switch back to whatever camera view you prefer!"));
		// Gives the player Jump power-ups again, all of them, so that jumping with smoke can be
		// tried in the following steps.
		steps.Add (new TutorialStep(waitTimeUsual, new TutorialStep.TutorialStepInitMethod(InitSpawnPowerUpsJump), null, false, "Ok, let's play looking cool - you see how to activate the smoke?"));
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.F, "This one's easy to remember: Smoke does FFFFFFF, so press F to activate this!"));
		steps.Add (new TutorialStep(waitTimeUsual, new TutorialStep.TutorialStepInitMethod(InitSpawnPowerUpSmoke), null, false, "By jumping with smoke, you can almost paint the air with this!"));
		steps.Add (new TutorialStep(waitTimeLong, "... without side effects!"));
		if (MaxAllowedProStep < CurrentStep + 1) {
			steps.Add (new TutorialStep(waitTimeUsual, "Btw, I invented those colored jump trails inspired by the jumping smoke ;-)"));
			steps.Add (new TutorialStep(waitTimeUsual, "... no - if you now think what I think you might think ..."));
			steps.Add (new TutorialStep(waitTimeUsual, "... that is not the case in this case (do I make sense?)"));
		}
		
		currentSubStepCount = steps.Count;
		IEnumerator doSteps = ExecuteSteps(steps, 0, true);
		
		while (doSteps.MoveNext()) {
			yield return doSteps.Current;
		}
	}
	
	/// <summary>
	/// Reuses the Map spawn offset, so the Smoke power-up appears at the same place relative to the
	/// player.
	/// </summary>
	private void InitSpawnPowerUpSmoke() {
		StartCoroutine(SpawnPowerUp (PowerUp.PowerUpType.Smoke, powerUpPositionMap));
	}

	/// <summary>
	/// Guarded by cyclesSpawned like the other cycle spawners, so repeated calls start at most one
	/// smoking cycle until the flag is reset.
	/// </summary>
	private void InitSpawnCycleForSmoke() {
		if (cyclesSpawned) {
			return;
		}
		StartCoroutine(SpawnCycleForSmoke());
	}
	
	/// <summary>
	/// Runs on a fixed timeline from its start: spawn at 3 s, smoke on at 6 s, turn right at 13 s,
	/// left at 13.5 s, left again at 17.5 s, crash and flag reset at 21.5 s.
	/// </summary>
	private IEnumerator SpawnCycleForSmoke() {
		cyclesSpawned = true;
		yield return new WaitForSeconds(3f);
		
		CycleParameters player = GameManager.Instance.PlayerSelfData.CycleParameters;
		// The player's walls are cleared before the smoking cycle is placed.
		player.MoveCycleDigitally.RemoveWalls(false, true, false);
		
		Vector3 posLeft = player.transform.position + player.transform.right * powerUpSmokeCycle.x + player.transform.up * powerUpSmokeCycle.y + player.transform.forward * powerUpSmokeCycle.z;
		CycleParameters bogey = SpawnCycle (string.Format("", PlayerName), new Color (1f, 1f, 0f, 1f), posLeft, player.transform.rotation, true);
		yield return new WaitForSeconds(3f);
		
		// The Smoke power-up is added to the cycle's data before StartSmoke is called on its
		// handler.
		bogey.PlayerData.AddPowerUp(PowerUp.PowerUpType.Smoke);
		bogey.MoveCycleDigitally.PowerUpHandler.StartSmoke();
		yield return new WaitForSeconds(7f);
		
		bogey.moveCycleDigitally.QueueTurn (MoveCycleDigitally.Direction.Right);
		yield return new WaitForSeconds (0.5f);
		bogey.moveCycleDigitally.QueueTurn (MoveCycleDigitally.Direction.Left);
		yield return new WaitForSeconds (4f);
		bogey.moveCycleDigitally.QueueTurn (MoveCycleDigitally.Direction.Left);

		yield return new WaitForSeconds(4f);
		bogey.moveCycleDigitally.CycleCollisions.CycleCrashed(bogey.collider, null);
		ResetCyclesSpawned();
	}
	#endregion

	#region Step 10: Double-Edged Wall

	/// <summary>
	/// Builds the Drop Wall lesson. Unlike the other lessons it runs through
	/// ExecuteStepsWithBranch, with HasNotCrashedYet as the condition and stepsAfterFailure as the
	/// alternative list.
	/// </summary>
	public IEnumerator ExecuteProSteps5() {
		List<TutorialStep> steps = new List<TutorialStep>();
		
		if (MaxAllowedProStep < CurrentStep + 1) {
			steps.Add (new TutorialStep(-1f, new TutorialStep.TutorialStepInitMethod(InitCrashRegistered), null, false, "Have you ever felt desperately lost in a spiral?"));
		} else {
			steps.Add (new TutorialStep(-1f, new TutorialStep.TutorialStepInitMethod(InitCrashRegistered), null, false, "Do you remember when to use Drop Wall?"));
		}
		steps.Add (new TutorialStep(waitTimeLong, new TutorialStep.TutorialStepInitMethod(InitSpawnCyclesRemoveOwnWall), null, false, "Get ready for some action, and don't run into any walls!"));
		steps.Add (new TutorialStep(waitTimeLong, "Don't worry - I'm still around ..."));
		steps.Add (new TutorialStep(waitTimeUsual, "Just follow that white spiral ... um ... well, you know what I mean???"));
		steps.Add (new TutorialStep(waitTimeUsual, "I mean: Do what I say and spiral yourself into desperation, so I can save you ;-)"));
		steps.Add (new TutorialStep(waitTimeUsual, "Because if you don't, the tutorial might break (gosh, I was SO lazy on this, and now I need to boss around!)"));
		// Waits for the R key with no text shown.
		steps.Add (new TutorialStep(waitTimeLong, KeyCode.R, ""));
		steps.Add (new TutorialStep(waitTimeQuick, "Very well done, {0} - now to the next power-up!", PlayerName));
		
		// Counts only the main steps. The failure steps are not included.
		currentSubStepCount = steps.Count;
		
		List<TutorialStep> stepsAfterFailure = new List<TutorialStep>();
		stepsAfterFailure.Add (new TutorialStep(waitTimeUsual, "Sorry - you didn't make it!"));
		stepsAfterFailure.Add (new TutorialStep(waitTimeUsual, "Go into the spiral, and when the others are gone ..."));
		stepsAfterFailure.Add (new TutorialStep(waitTimeUsual, "... then press R to remove your own trace-wall (Trace OFF)"));
		stepsAfterFailure.Add (new TutorialStep(waitTimeUsual, "... and of course, don't waste the power-up before!"));
		
		// The last failure step calls RepeatCurrentStep as its init, lowering the step counter so
		// this lesson can be played again.
		stepsAfterFailure.Add (new TutorialStep(waitTimeQuick, new TutorialStep.TutorialStepInitMethod(RepeatCurrentStep), null, false, "So let's repeat this ..."));

		// Crash tracking is reset here, before the branching run starts, and again by the first
		// step's init method, so the branch condition is not read with a value left from before.
		InitCrashRegistered();
		IEnumerator doSteps = ExecuteStepsWithBranch(steps, 0, new TutorialStep.TutorialStepCheckContinue(HasNotCrashedYet), stepsAfterFailure, true);
		
		while (doSteps.MoveNext()) {
			yield return doSteps.Current;
		}
	}

	/// <summary>
	/// Only decrements currentStep. It is used as the init method of the final failure step of the
	/// Drop Wall lesson.
	/// </summary>
	public void RepeatCurrentStep() {
		currentStep--;
	}
	#endregion

	#endregion
}
