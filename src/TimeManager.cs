using System.Collections;
using UnityEngine;

/// <summary>
/// The game time of one game group: everything that moves in the game multiplies with DeltaTime
/// instead of Time.deltaTime, so the group's time can be stopped or slowed down (bullet time,
/// the "dream time" power-up) without touching the engine's time.
/// </summary>
public class TimeManager : MonoBehaviour
{
	private static readonly LoggingFacade log = new LoggingFacade(typeof(TimeManager));

	/// <summary>How long a bullet time lasts, in real seconds.</summary>
	public float bulletTimeDurationSeconds = 20;

	/// <summary>The time scale during bullet time.</summary>
	public float bulletTimeScale = 0.2f;

	/// <summary>Real seconds to slow down into and to speed up out of bullet time.</summary>
	public float bulletTimeFadeSeconds = 0.5f;

	private float timeScale = 1f;
	private bool isBulletTime = false;
	private Coroutine bulletTime;

	/// <summary>The frame's delta time in game time.</summary>
	public float DeltaTime {
		get { return Time.deltaTime * timeScale; }
	}

	/// <summary>1 is normal speed, 0 stops the game.</summary>
	public float TimeScale {
		get { return timeScale; }
		set { timeScale = value; }
	}

	public bool IsBulletTime {
		get { return isBulletTime; }
		set { isBulletTime = value; }
	}

	public float BulletTimeScale {
		get { return bulletTimeScale; }
	}

	/// <summary>Stops the game time (e.g. while the level-complete screen shows).</summary>
	public void StopTime()
	{
		timeScale = 0f;
	}

	/// <summary>Lets the game time run at normal speed again.</summary>
	public void StartTime()
	{
		timeScale = 1f;
	}

	/// <summary>
	/// Waits the given seconds of real time, whatever the time scales are; the caller steps it
	/// itself (MoveNext, then yield return Current) so it can stop early.
	/// </summary>
	public IEnumerator WaitForSecondsRealtime(float seconds)
	{
		float start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - start < seconds) {
			yield return null;
		}
	}

	/// <summary>
	/// Starts a bullet time: the game slows down to BulletTimeScale, stays slow for
	/// bulletTimeDurationSeconds and speeds up again. A running bullet time starts over.
	/// </summary>
	[RPC]
	public void RPCClientStartBulletTime()
	{
		log.Debug("RPCClientStartBulletTime()");
		if (bulletTime != null) {
			StopCoroutine(bulletTime);
		}
		bulletTime = StartCoroutine(BulletTime());
	}

	/// <summary>Ends a bullet time at once and lets the game time run at normal speed.</summary>
	[RPC]
	public void RPCClientEndBulletTime()
	{
		log.Debug("RPCClientEndBulletTime()");
		if (bulletTime != null) {
			StopCoroutine(bulletTime);
			bulletTime = null;
		}
		isBulletTime = false;
		timeScale = 1f;
	}

	private IEnumerator BulletTime()
	{
		isBulletTime = true;
		// Stepped by hand, so stopping this coroutine also stops the fades.
		IEnumerator step = FadeTimeScale(timeScale, bulletTimeScale);
		while (step.MoveNext()) {
			yield return step.Current;
		}

		step = WaitForSecondsRealtime(bulletTimeDurationSeconds);
		while (step.MoveNext()) {
			yield return step.Current;
		}

		step = FadeTimeScale(timeScale, 1f);
		while (step.MoveNext()) {
			yield return step.Current;
		}
		isBulletTime = false;
		bulletTime = null;
	}

	private IEnumerator FadeTimeScale(float from, float to)
	{
		float start = Time.realtimeSinceStartup;
		float frac = 0f;
		while (frac < 1f) {
			frac = Mathf.Clamp01((Time.realtimeSinceStartup - start) / bulletTimeFadeSeconds);
			timeScale = Mathf.Lerp(from, to, frac);
			yield return null;
		}
	}
}
