using UnityEngine;

/// <summary>
/// Sits on each trace-wall and wall joint and removes it when its time is up: wallLifeSeconds after
/// the wall was finished (StartTimer), or removeAfterExplosionSeconds after its owner crashed or it
/// was shot (StartTimerAfterExplosion). A removed wall leaves its owner's wall lists.
/// </summary>
public class WallTimer : MonoBehaviour {

	private static readonly LoggingFacade log = new LoggingFacade(typeof(WallTimer));

	/// <summary> The cycle that laid this wall. </summary>
	public MoveCycleDigitally owner;

	/// <summary> Seconds of game time a finished wall stays. </summary>
	public float wallLifeSeconds = 60f;

	/// <summary> Seconds of game time the wall stays after an explosion or a shot. </summary>
	public float removeAfterExplosionSeconds = 2f;

	private PlayerData ownerPlayer;

	public PlayerData OwnerPlayer {
		get { return ownerPlayer; }
		set { ownerPlayer = value; }
	}

	/// <summary> Called when the wall is finished, at its owner's next turn or jump. </summary>
	public void StartTimer() {
		CancelInvoke("RemoveImmediately");
		Invoke("RemoveImmediately", wallLifeSeconds);
	}

	/// <summary> Shortens the wall's time to removeAfterExplosionSeconds from now. </summary>
	public void StartTimerAfterExplosion() {
		CancelInvoke("RemoveImmediately");
		Invoke("RemoveImmediately", removeAfterExplosionSeconds);
	}

	public void RemoveImmediately() {
		CancelInvoke("RemoveImmediately");
		log.TraceFormat("Removing {0}", name);
		Destroy(gameObject);
	}

	/// <summary>
	/// The owner's lists are changed only here, at the end of the frame, so they can be iterated
	/// while walls are being removed.
	/// </summary>
	private void OnDestroy() {
		if (owner != null) {
			owner.RemoveWallObject(this);
		}
	}
}
