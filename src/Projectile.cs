using UnityEngine;

/// <summary>
/// A shot of the Shoot Wall power-up. It flies straight ahead; a trace-wall it hits starts to
/// disappear, another tracer bounces it back (and from then on it can hit its owner), and any
/// other solid object ends it.
/// </summary>
public class Projectile : MonoBehaviour {

	private static readonly LoggingFacade log = new LoggingFacade(typeof(Projectile));

	/// <summary> Speed in m/s. </summary>
	public float speed = 120f;

	/// <summary> The shot is removed after this many seconds if it hit nothing. </summary>
	public float lifeSeconds = 4f;

	private PlayerData owner;
	private PlayerData lastBouncedPlayer;

	/// <summary> The player who fired the shot. </summary>
	public PlayerData Owner {
		get { return owner; }
		set { owner = value; }
	}

	/// <summary> The tracer the shot last bounced off, null while it has not bounced. </summary>
	public PlayerData LastBouncedPlayer {
		get { return lastBouncedPlayer; }
	}

	private void Start() {
		Destroy(gameObject, lifeSeconds);
	}

	private void Update() {
		float deltaTime = GameManager.Instance.CurrentGameGroup.TimeManager.DeltaTime;
		transform.Translate(0, 0, speed * deltaTime);
	}

	private void OnTriggerEnter(Collider other) {
		WallTimer wall = other.GetComponent<WallTimer>();
		MoveCycleDigitally cycle = other.GetComponent<MoveCycleDigitally>();
		if (wall != null) {
			log.DebugFormat("{0}'s shot hit {1}", owner, other.name);
			wall.StartTimerAfterExplosion();
			Destroy(gameObject);
		} else if (cycle != null) {
			PlayerData player = cycle.CycleParameters.PlayerData;
			if (!player.Equals(owner)) {
				// Bounces back the way it came; the owner's cycle handles the hit when it arrives.
				log.DebugFormat("{0}'s shot bounced off {1}", owner, player);
				lastBouncedPlayer = player;
				transform.Rotate(0, 180, 0);
			} else if (lastBouncedPlayer != null) {
				Destroy(gameObject);
			}
		} else if (!other.isTrigger) {
			Destroy(gameObject);
		}
	}
}
