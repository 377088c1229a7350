/*
 * Steers an AI-controlled cycle by casting line segments from a center reference point toward ten
 * surrounding reference transforms, then telling a MoveCycleDigitally controller to turn left or
 * right. HandleAI is the decision entry point. It throttles itself by minimumTime, then looks
 * sideways for things on the masked layers and may steer toward them after repeated sightings.
 * Otherwise it probes for obstacles at three distances ahead and rolls dice against the difficulty
 * level before ConsiderTurn picks a side. GetRequiredUpTurnDirection, ForceAITurn and IsWallAhead
 * are separate probes for callers. The layer mask built in Awake is used both as is (hit only
 * those layers) and inverted (hit everything else).
 */
using UnityEngine;

#pragma warning disable 168
#pragma warning disable 219


[AddComponentMenu("TRaceON Cycles/Cycle AI")]
[RequireComponent (typeof (CycleParameters))]
public class CycleAI : MonoBehaviour
{
	/// <summary>
	/// Static, so all instances share it; its IsDebugEnabled flag also gates the ray drawing in
	/// HandleAI.
	/// </summary>
	static readonly LoggingFacade log = new LoggingFacade(typeof(CycleAI));

	/// <summary>
	/// Seconds that must pass between two decisions in HandleAI; 0.02 allows at most one decision
	/// per 0.02 s of game time.
	/// </summary>
	public float minimumTime = 0.02f;

	/// <summary>
	/// Origin of every linecast in this class; the other transforms are the far ends of the probes.
	/// </summary>
	public Transform refPointCenter;
	public Transform refPointFront1VeryCloseLeft;
	public Transform refPointFront1VeryCloseRight;
	public Transform refPointFront2Medium;
	public Transform refPointFront3Far;
	public Transform refPointLeft1Close;
	public Transform refPointLeft2Medium;
	public Transform refPointLeft3Far;
	public Transform refPointRight1Close;
	public Transform refPointRight2Medium;
	public Transform refPointRight3Far;

	
	private CycleParameters cycleParameters;
	/// <summary>
	/// Both levels are overwritten from PlayerData at the start of each HandleAI decision, before
	/// any dice are compared with them.
	/// </summary>
	private int difficultyLevel = 5;
	private int proactiveLevel = 5;
	/// <summary>
	/// Time.time of the last decision; HandleAI can push it into the future to delay the next one.
	/// </summary>
	private float lastTimeStamp = 0;
	private int ignoreRaycastMask;
	private int friendlyCount = 0;
	
	void Awake()
	{
		cycleParameters = GetComponent<CycleParameters>();
		// If a layer name is missing, NameToLayer gives -1, and because C# masks shift counts to
		// five bits, 1 << -1 sets bit 31.
		ignoreRaycastMask = (1 << LayerMask.NameToLayer("PlaneTransitions") |
					1 << LayerMask.NameToLayer("PowerUps") |
					1 << LayerMask.NameToLayer("IgnoreInGameLogic"));

		log.DebugFormat("ignoreRaycastMask = {0}, PlaneTransitions = {1}, PowerUps = {2}", 
		                ignoreRaycastMask, 
		                LayerMask.NameToLayer("PlaneTransitions"), 
		                LayerMask.NameToLayer("PowerUps"));
	}

	/// <summary>
	/// Intentionally empty; decisions happen only when a caller invokes HandleAI.
	/// </summary>
	void Update()
	{
	}

	/// <summary>
	/// NON-PROACTIVE turning for identifying up-edges if needed.
	/// </summary>
	/// <returns>
	/// Returning the turn-direction or None
	/// </returns>
	public MoveCycleDigitally.Direction GetRequiredUpTurnDirection() 
	{
		// A NullReferenceException thrown by any probe here is logged, and None is returned, so
		// callers still get a direction.
		try {
			RaycastHit hitInfo;
			
			// Right is tested first, so when both sides have qualifying hits the answer is Right;
			// hits on objects carrying WallTimer or MoveCycleDigitally do not count.
			if (Physics.Linecast(refPointCenter.position, refPointRight1Close.position, out hitInfo, ~ignoreRaycastMask) &&
			    (hitInfo.collider == null ||
			 		((hitInfo.collider.GetComponent<WallTimer>() == null) &&
			 		(hitInfo.collider.GetComponent<MoveCycleDigitally>() == null)))) 
			{				
				return MoveCycleDigitally.Direction.Right;
			}
			
			if (Physics.Linecast (refPointCenter.position, refPointLeft1Close.position, out hitInfo, ~ignoreRaycastMask) &&
			    (hitInfo.collider.GetComponent<WallTimer>() == null) && // exclude these occurrences assuming they are meaningless
			    (hitInfo.collider.GetComponent<MoveCycleDigitally>() == null))
			{
				return MoveCycleDigitally.Direction.Left;
			}
		
			return MoveCycleDigitally.Direction.None;
		}
		catch(System.NullReferenceException e) {
			log.Fatal("Caught NullReferenceException", e);
			return MoveCycleDigitally.Direction.None;
		}
	}
	
	public void ForceAITurn(MoveCycleDigitally controller)
	{
		// Turns right only if the far right is clear while the left medium is blocked, else left
		// under the mirrored test; if neither holds, nothing turns.
		if (!Physics.Linecast(refPointCenter.position, refPointRight3Far.position, ~ignoreRaycastMask) &&
		     Physics.Linecast(refPointCenter.position, refPointLeft2Medium.position, ~ignoreRaycastMask))
		{
			log.Debug("Forcing right-turn to get away from wall");
			controller.TurnRight();
		} 
		else if (!Physics.Linecast(refPointCenter.position, refPointLeft3Far.position, ~ignoreRaycastMask) &&
		          Physics.Linecast(refPointCenter.position, refPointRight2Medium.position, ~ignoreRaycastMask))
		{
			log.Debug("Forcing left-turn to get away from wall");
			controller.TurnLeft();
		}
	}
	
	public void HandleAI(MoveCycleDigitally controller)
	{
		// The probe rays are drawn only while debug logging is on, so the Scene view shows what
		// the AI is testing.
		if(log.IsDebugEnabled)
		{
			Debug.DrawLine(refPointCenter.position, refPointFront1VeryCloseLeft.position, new Color(1f, 1f, 1f));
			Debug.DrawLine(refPointCenter.position, refPointFront1VeryCloseRight.position, new Color(1f, 1f, 1f));
			Debug.DrawLine(refPointCenter.position, refPointFront3Far.position, new Color(0.5f, 0.5f, 0.5f));
			Debug.DrawLine(refPointCenter.position, refPointFront2Medium.position, new Color(0.7f, 0.7f, 0.7f));
			Debug.DrawLine(refPointCenter.position, refPointLeft3Far.position, new Color(0.5f, 0.5f, 0.5f));
			Debug.DrawLine(refPointCenter.position, refPointLeft2Medium.position, new Color(0.7f, 0.7f, 0.7f));
			Debug.DrawLine(refPointCenter.position, refPointLeft1Close.position, new Color(1f, 1f, 1f));
			Debug.DrawLine(refPointCenter.position, refPointRight3Far.position, new Color(0.5f, 0.5f, 0.5f));
			Debug.DrawLine(refPointCenter.position, refPointRight2Medium.position, new Color(0.7f, 0.7f, 0.7f));
			Debug.DrawLine(refPointCenter.position, refPointRight1Close.position, new Color(1f, 1f, 1f));
		}
		
		// AI is only actually thinking when it exceeds a minimum-time threshold
		if ( (Time.time - lastTimeStamp) < minimumTime ) {
			return;
		} else {
			// Stamped before the work, so the next call is measured from the start of this
			// decision.
			lastTimeStamp = Time.time;
		}
		
		difficultyLevel = cycleParameters.PlayerData.DifficultyLevel;
		proactiveLevel = cycleParameters.PlayerData.ProactiveLevel;
		
		// Every exit below must call CallIsFinished on this watch, which is why each early return
		// does so.
		var watch = RenraVelProfiler.Instance.StartCallStopWatch("CycleAI", gameObject.name, "HandleAI");
			
		// PART # I: Go for the far-far goodies - depending on level of DIFFICULTY
		if (difficultyLevel > 3 && Physics.Linecast(refPointCenter.position, refPointFront2Medium.position, ignoreRaycastMask))
		{
			// This cast uses the mask as is, so it hits only the three masked layers; a hit
			// straight ahead means the cycle keeps its course.
			log.DebugFormat("Going straight for something nice");
			// Delays the next decision: with minimumTime 0.02 the next one comes about 0.22 s
			// after this one.
			lastTimeStamp += 0.2f;
			watch.CallIsFinished();
			return;
		} 
		else if (difficultyLevel > 5) 
		{
			// Difficulty 6 or 7 looks sideways to the medium points, 8 and above to the far
			// points.
			Vector3 leftTarget = refPointLeft2Medium.position;
			Vector3 rightTarget = refPointRight2Medium.position;
			if (difficultyLevel > 7) {
				leftTarget = refPointLeft3Far.position;
				rightTarget = refPointRight3Far.position;
			}

			bool obstacleHit;
			RaycastHit hitInfo;
			RaycastHit unwanted;

			// The first cast finds an item on the masked layers, and the second finds any other
			// obstacle on the same segment; the item wins only if no obstacle is hit or the item
			// is closer.
			if (Physics.Linecast(refPointCenter.position, leftTarget, out hitInfo, ignoreRaycastMask)) 
			{
				// To cater to the CPU, the second line-cast is only done if the first line-cast is satisfied
				obstacleHit = Physics.Linecast(refPointCenter.position, leftTarget, out unwanted, ~ignoreRaycastMask);
				
				// Counted even when an obstacle turns out to be closer.
				friendlyCount++;
				// When obstacleHit is false, unwanted is default and its distance is 0, so the
				// pickup counts only because of the !obstacleHit short-circuit; keep that test
				// first.
				if (!obstacleHit || hitInfo.distance < unwanted.distance) {
					
					// Threshold is Clamp(20 - 2d, 2, 7): d = 6 gives 8, clamped to 7, so the
					// eighth sighting turns; d = 9 gives 2, so the third does. Below the threshold
					// it still returns, skipping the obstacle checks of part II.
					if (friendlyCount > Mathf.Clamp(20 - (difficultyLevel*2), 2, 7) ) {
						log.DebugFormat("Turning left towards something cool");
						controller.TurnLeft();
					}
					
					watch.CallIsFinished();
					return;
				} else {
					// obstacleHit is true here, so unwanted holds a real hit with a collider.
					log.DebugFormat("Dangerous stuff: {0}", unwanted.collider.gameObject.name);
				}
			}
			
			// Reached only if the left side did not return; it uses the same tests and threshold
			// as the left.
			if (Physics.Linecast(refPointCenter.position, rightTarget, out hitInfo, ignoreRaycastMask)) 
			{
				// obstacleHit is reused here for the right-hand ray.
				obstacleHit = Physics.Linecast(refPointCenter.position, rightTarget, out unwanted, ~ignoreRaycastMask);
				
				friendlyCount++;
				if (!obstacleHit || hitInfo.distance < unwanted.distance) {
					
					if (friendlyCount > Mathf.Clamp(20 - (difficultyLevel*2), 2, 7) ) {
						log.DebugFormat("Turning right towards something cool");
						controller.TurnRight();
					}
					
					watch.CallIsFinished();
					return;
				} else {
					log.DebugFormat("Dangerous stuff: {0}", unwanted.collider.gameObject.name);
				}
			}
		}
		
		friendlyCount = 0;
		
		// PART # II: the stuff that matters the most
		if (Physics.Linecast(refPointCenter.position, refPointFront1VeryCloseLeft.position, ~ignoreRaycastMask)
			|| Physics.Linecast(refPointCenter.position, refPointFront1VeryCloseRight.position, ~ignoreRaycastMask))
		{
			// Immediate Turn
			float dice = Random.Range(-50f, 5f);
			// Dice in [-50, 5]: d = 0 considers a turn only on a negative roll, about 50 of 55; d
			// = 5 makes it near certain.
			if (dice < difficultyLevel) {
				log.Debug("Considering immediate turn");
				ConsiderTurn(controller);
			} else {
				log.Debug("NOT Considering immediate turn!!!");
			}
		}
		else if (Physics.Linecast(refPointCenter.position, refPointFront2Medium.position, ~ignoreRaycastMask))
		{
			// Medium Turn
			float dice = Random.Range(0, 10f);
			// Probability is about d/10, so d = 5 considers a turn about half the time.
			if (dice < difficultyLevel) {
				log.Debug("Considering medium turn");
				ConsiderTurn(controller);
			} else {
				log.Debug("NOT Considering medium turn!!!");
			}
		}
		else if (Physics.Linecast(refPointCenter.position, refPointFront3Far.position, ~ignoreRaycastMask))
		{
			// Far Turn
			float dice = Random.Range(1, 7.5f);
			// Inverted comparison, so far turns favour low difficulty: d = 5 gives about (7.5 - 5)
			// / 6.5, roughly 38 %; d of 8 or more never does.
			if (dice > difficultyLevel) {
				log.Debug("Considering far turn");
				ConsiderTurn(controller);
			} else {
				log.Debug("NOT Considering far turn!!!");
			}
		}
		// PART #III: Be proactive to have a better reaction time!
		else {
			// Proactive Turn
			float dice = Random.Range(0.1f, 400);
			// With proactiveLevel 5, about 5 in 400, just over 1 % of decisions that see nothing
			// ahead, start a proactive turn.
			if ( dice < proactiveLevel ) {
				
				// Both medium sides are clear, so ConsiderTurn may pick either side.
				if (!Physics.Linecast(refPointCenter.position, refPointRight2Medium.position, ~ignoreRaycastMask)
					&& !Physics.Linecast(refPointCenter.position, refPointLeft2Medium.position, ~ignoreRaycastMask)) 
				{
					log.Debug("Turning pro-actively");
					ConsiderTurn(controller);
				}
				// make sure the thing went away from the wall.
				else if (!Physics.Linecast(refPointCenter.position, refPointRight3Far.position, ~ignoreRaycastMask) 
					&& Physics.Linecast(refPointCenter.position, refPointLeft2Medium.position, ~ignoreRaycastMask))
				{
					// Same wall-escape test as ForceAITurn: turn toward the open far side while
					// the opposite medium side is blocked.
					log.Debug("Turning pro-actively right to get away from wall");
					controller.TurnRight();
				}
				else if (!Physics.Linecast(refPointCenter.position, refPointLeft3Far.position, ~ignoreRaycastMask) 
					&& Physics.Linecast(refPointCenter.position, refPointRight2Medium.position, ~ignoreRaycastMask))
				{
					log.Debug("Turning pro-actively left to get away from wall");
					controller.TurnLeft();
				}
			}
		}
		
		watch.CallIsFinished();
	}
	
	
	/// <summary>
	/// Same front probe as the immediate-turn case in HandleAI, usable without triggering a
	/// decision.
	/// </summary>
	public bool IsWallAhead {
		get {
			if (
				Physics.Linecast(refPointCenter.position, refPointFront1VeryCloseLeft.position, ~ignoreRaycastMask)
				|| Physics.Linecast(refPointCenter.position, refPointFront1VeryCloseRight.position, ~ignoreRaycastMask))
			{
				return true;
			} else {
				return false;
			}
		}
	}
	
	
	private void ConsiderTurn(MoveCycleDigitally controller) {
		// A coin flip picks which side is evaluated; if that side declines, the opposite turn is
		// made, so each call turns exactly once.
		if (Random.Range(0.0f, 1.0f) > 0.5) {
			if (!ConsiderRightTurn(controller)) {
				controller.TurnLeft();
			}
		} else {
			if (!ConsiderLeftTurn(controller)) {
				controller.TurnRight();
			}
		}
	}
	
	/// <summary>
	/// Returns true only after turning right; false leaves the left turn to the caller. Close
	/// blocked declines; far clear turns right; medium blocked turns right if the left close side
	/// is blocked, else rolls [0, 8] against d (d = 5 turns right about 3 in 8); medium clear but
	/// far blocked rolls [0, 10] (d = 5 about half).
	/// </summary>
	private bool ConsiderRightTurn(MoveCycleDigitally controller)
	{
		if (Physics.Linecast(refPointCenter.position, refPointRight1Close.position, ~ignoreRaycastMask)) {
			log.Debug("RIGHT CLOSE: Must turn LEFT because right is not possible");
			return false;
		} else if (!Physics.Linecast(refPointCenter.position, refPointRight3Far.position, ~ignoreRaycastMask)) {
			log.Debug("RIGHT FAR: Want to turn RIGHT because there is enough SPACE...");
			controller.TurnRight();
			return true;
		} else if (Physics.Linecast(refPointCenter.position, refPointRight2Medium.position, ~ignoreRaycastMask)) {
			
			if (Physics.Linecast(refPointCenter.position, refPointLeft1Close.position, ~ignoreRaycastMask)) {
				log.Debug("RIGHT MEDIUM: Must turn RIGHT because left is too close");
				controller.TurnRight();
				return true;
			}
			
			float dice = Random.Range(0.0f, 8.0f);
			if (dice > difficultyLevel) { 
				log.Debug("RIGHT MEDIUM: Turning RIGHT even though not much space is available");
				controller.TurnRight();
				return true;
			} else {
				log.Debug("RIGHT MEDIUM: Turning LEFT");
				return false;
			}			
		} else {
			float dice = Random.Range(0.0f, 10f);
			if (dice > difficultyLevel) { 
				log.Debug("RIGHT MEDIUM-FAR: Turning RIGHT which is relaxed");
				controller.TurnRight();
				return true;
			} else {
				log.Debug("RIGHT MEDIUM-FAR: Turning LEFT which is relaxed");
				return false;
			}
				
		}
	}
	
	
	/// <summary>
	/// Mirror of ConsiderRightTurn: true only after turning left, false hands the right turn to
	/// ConsiderTurn, with the same ordering of probes and dice.
	/// </summary>
	private bool ConsiderLeftTurn(MoveCycleDigitally controller)
	{

		if (Physics.Linecast(refPointCenter.position, refPointLeft1Close.position, ~ignoreRaycastMask)) {			
			log.Debug("LEFT CLOSE: Must turn RIGHT because left is not possible");
			return false;
		} else if (!Physics.Linecast(refPointCenter.position, refPointLeft3Far.position, ~ignoreRaycastMask)) {
			log.Debug("LEFT FAR: Want to turn LEFT because there is enough SPACE...");
			controller.TurnLeft();
			return true;
		} else if (Physics.Linecast(refPointCenter.position, refPointLeft2Medium.position, ~ignoreRaycastMask)) {
			
			if (Physics.Linecast(refPointCenter.position, refPointRight1Close.position,	~ignoreRaycastMask)) {
				
				log.Debug("LEFT MEDIUM: Must turn LEFT because right is too close");
				controller.TurnLeft();
				return true;
			}
			
			float dice = Random.Range(0.0f, 8.0f);
			if (dice > difficultyLevel) { 
				log.Debug("LEFT MEDIUM: Turning LEFT even though not much space is available");
				controller.TurnLeft();
				return true;
			} else {
				log.Debug("LEFT MEDIUM: Turning RIGHT");
				return false;
			}			
		} else {
			float dice = Random.Range(0.0f, 10f);
			if (dice > difficultyLevel) { 
				log.Debug("LEFT MEDIUM-FAR: Turning LEFT which is relaxed");
				controller.TurnLeft();
				return true;
			} else {
				log.Debug("LEFT MEDIUM-FAR: Turning RIGHT which is relaxed");
				return false;
			}
				
		}
	}
}
