using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the tutorial's music: looping tracks that share one beat grid, by track ID (Newbie 0-2,
/// Amateur 3-8, the Amateur maze 9-11, Pro 12-20). A track set through NextTrack takes over at the
/// next loop start of the playing one, at the same place in the loop, so the beat runs on; with
/// nothing playing it starts at once. The beat clock follows the playing track and tells how far
/// the next beat, bar, cycle and loop start are.
/// </summary>
public class MusicManager : MonoBehaviour {

	private static readonly LoggingFacade log = new LoggingFacade(typeof(MusicManager));

	private static MusicManager instance = null;

	/// <summary> The transition effects, in the order of soundTrackTransitions. </summary>
	public enum TransitionsEffects {
		AnyKeyCloseToFinish = 0,
		DrumsEnding = 1
	}

	/// <summary> The tracks, indexed by track ID. </summary>
	public AudioSource[] soundTracks;

	/// <summary> The transition effects, indexed by TransitionsEffects. </summary>
	public AudioSource[] soundTrackTransitions;

	public float beatsPerMinute = 120f;
	public int beatsPerBar = 4;
	public int barsPerCycle = 4;

	/// <summary> FadeLow brings the music down to this share of its volume over fadeLowSeconds. </summary>
	public float fadeLowVolume = 0.15f;
	public float fadeLowSeconds = 10f;

	private int currentTrack = -1;
	private int nextTrack = -1;
	private float lastTrackTime;
	private float volumeFactor = 1f;
	private float[] origVolumes;
	// Each fade gets a number; a later fade ends the running one.
	private int fadeNumber;

	public static MusicManager Instance {
		get { return instance; }
	}

	private void Awake() {
		instance = this;
		origVolumes = new float[soundTracks.Length];
		for (int i = 0; i < soundTracks.Length; i++) {
			origVolumes[i] = soundTracks[i].volume;
		}
	}

	/// <summary> The track that is playing (or was started last), null before any track was set. </summary>
	public AudioSource CurrentTrackAudioSource {
		get { return currentTrack < 0 ? null : soundTracks[currentTrack]; }
	}

	/// <summary>
	/// The track to play next. It takes over at the next loop start, or at once when no track is
	/// playing.
	/// </summary>
	public int NextTrack {
		set {
			log.DebugFormat("Next track: {0} (playing: {1})", value, currentTrack);
			nextTrack = value;
			AudioSource current = CurrentTrackAudioSource;
			if (current == null || !current.isPlaying) {
				StartTrack(nextTrack, 0);
			}
		}
	}

	public float DurationBeat {
		get { return 60f / beatsPerMinute; }
	}

	public float DurationBar {
		get { return DurationBeat * beatsPerBar; }
	}

	public float DurationCycle {
		get { return DurationBar * barsPerCycle; }
	}

	/// <summary> One loop is the playing track's clip; without a clip it is one cycle. </summary>
	private float DurationLoop {
		get {
			AudioSource current = CurrentTrackAudioSource;
			if (current != null && current.clip != null && current.clip.length > 0) {
				return current.clip.length;
			}
			return DurationCycle;
		}
	}

	/// <summary> Seconds into the loop of the playing track. </summary>
	private float TrackTime {
		get {
			AudioSource current = CurrentTrackAudioSource;
			return current == null ? 0 : current.time % DurationLoop;
		}
	}

	public float TimeToNextBeat {
		get { return DurationBeat - TrackTime % DurationBeat; }
	}

	public float TimeToNextBar {
		get { return DurationBar - TrackTime % DurationBar; }
	}

	public float TimeToNextCycle {
		get { return DurationCycle - TrackTime % DurationCycle; }
	}

	public float TimeToNextLoopStart {
		get { return DurationLoop - TrackTime; }
	}

	/// <summary>
	/// A waiting next track starts when the playing one wraps round to its loop start, or when it
	/// has stopped. The fade volume is applied every frame.
	/// </summary>
	private void Update() {
		AudioSource current = CurrentTrackAudioSource;
		if (current == null) {
			return;
		}
		float trackTime = current.time;
		if (nextTrack >= 0 && nextTrack != currentTrack && (!current.isPlaying || trackTime < lastTrackTime)) {
			StartTrack(nextTrack, current.isPlaying ? trackTime : 0);
			current = CurrentTrackAudioSource;
			trackTime = current.time;
		}
		lastTrackTime = trackTime;
		current.volume = origVolumes[currentTrack] * volumeFactor;
	}

	/// <summary>
	/// Switches to track at startTime seconds into its loop. The new track keeps the pitch of the
	/// old one. Music only sounds in the AllSound audio mode.
	/// </summary>
	private void StartTrack(int track, float startTime) {
		AudioSource previous = CurrentTrackAudioSource;
		AudioSource next = soundTracks[track];
		log.DebugFormat("Switching music from {0} to {1} at {2}", currentTrack, track, startTime);
		currentTrack = track;
		next.loop = true;
		if (previous != null && previous != next) {
			next.pitch = previous.pitch;
			previous.Stop();
		}
		next.volume = origVolumes[track] * volumeFactor;
		if (SoundManager.Instance == null || SoundManager.Instance.CurrentAudioMode == SoundManager.AudioMode.AllSound) {
			next.Play();
			next.time = startTime;
		}
		lastTrackTime = next.time;
	}

	/// <summary> Fades the music out smoothly over seconds of real time, then stops it. </summary>
	public void FadeOut(float seconds) {
		StartFade(0, seconds, true, false);
	}

	/// <summary> Fades the music out over seconds of real time, dropping fastest at the start, then stops it. </summary>
	public void HarshFadeOut(float seconds) {
		StartFade(0, seconds, true, true);
	}

	/// <summary> Fades the music down to fadeLowVolume over fadeLowSeconds; it keeps playing. </summary>
	public void FadeLow() {
		StartFade(fadeLowVolume, fadeLowSeconds, false, false);
	}

	/// <summary> Plays a transition effect at the next bar. </summary>
	public void PlayTransition(TransitionsEffects effect) {
		StartCoroutine(PlayOnNextBar(soundTrackTransitions[(int)effect]));
	}

	private IEnumerator PlayOnNextBar(AudioSource transition) {
		yield return new WaitForSeconds(TimeToNextBar);
		SoundManager.Instance.PlayEffect(transition);
	}

	private void StartFade(float targetFactor, float seconds, bool stopAtEnd, bool harsh) {
		fadeNumber++;
		if (stopAtEnd) {
			// A fade-out ends the music that plays or waits now; a track queued during it plays.
			nextTrack = -1;
		}
		StartCoroutine(Fade(fadeNumber, volumeFactor, targetFactor, seconds, stopAtEnd, harsh));
	}

	private IEnumerator Fade(int number, float fromFactor, float toFactor, float seconds, bool stopAtEnd, bool harsh) {
		int track = currentTrack;
		float startTime = Time.realtimeSinceStartup;
		float frac = 0;
		while (frac < 1 && number == fadeNumber) {
			yield return null;
			if (stopAtEnd && currentTrack != track) {
				// The queued track took over at its loop start: it plays at full volume.
				volumeFactor = 1f;
				yield break;
			}
			frac = Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / seconds);
			// The harsh curve falls fastest at the start; the smooth one eases in and out.
			float curve = harsh ? 1 - (1 - frac) * (1 - frac) : Mathfx.Hermite(0, 1, frac);
			volumeFactor = Mathf.Lerp(fromFactor, toFactor, curve);
		}
		if (number == fadeNumber && stopAtEnd) {
			StopMusic();
		}
	}

	/// <summary>
	/// Stops the playing track, which stays the current one; a waiting track then starts at full
	/// volume.
	/// </summary>
	private void StopMusic() {
		AudioSource current = CurrentTrackAudioSource;
		if (current != null) {
			current.Stop();
		}
		log.DebugFormat("Music stopped ({0})", currentTrack);
		volumeFactor = 1f;
	}
}
