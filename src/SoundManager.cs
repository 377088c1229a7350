/*
 * Runs one persistent audio hub that plays music, effects and voices, keeping each source's
 * first-seen volume and pitch keyed by instance ID. Update reapplies volume from those stored
 * values times a fade factor, and sets bullet-time pitch while a game group is active. A polling
 * coroutine drops sources that stopped playing and crossfades the two lobby loops according to the
 * scene, connection and game state. Per-source fades run as their own coroutines. The audio mode,
 * read from GamePreferences, decides what may play at all.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{

    private static readonly LoggingFacade log = new LoggingFacade(typeof(SoundManager));
    private static SoundManager instance = null;
    public float musicVolume = 1;
    /// <summary>
    /// Volume factor that FadeEffectsToLow eases toward over fadeLowTime seconds.
    /// </summary>
    public float fadeLowLevel = 0.15f;
    public float fadeLowTime = 10;

    public AudioSource[] audioSources;
    public AudioSource lobbyLoop;
    public AudioSource lobbyLoopWhilePlaying;
    public AudioSource userLoggedIn;
    public AudioSource userLoggedOut;
    public AudioSource chatPrivateMsgArrived;
    public AudioSource chatGlobalMsgArrived;
    public AudioSource chatTeamMsgArrived;
    public AudioSource chatGameGroupMsgArrived;
    public AudioSource chatSystemMsgArrived;
    public float fadeInTimeLobbySounds = 1.0f;
    public float fadeOutTimeLobbySounds = 0.5f;
    public float fadeCrossTimeLobbySounds = 1.0f;
    public float updateActiveInterval = 0.3f;
    /// <summary>
    /// Raised by DisableLobbySoundChecks for fadeCrossTimeLobbySounds plus 3 seconds, so
    /// CheckLobbyBackgroundSound does not restart fades still in progress.
    /// </summary>
    private bool noLobbySoundChecks;

    private List<AudioSource> allAudioSources = new List<AudioSource>();
	/// <summary>
	/// Sources whose volume and pitch Update controls; PurgeAudioSources removes those that have
	/// stopped.
	/// </summary>
	private List<AudioSource> activeAudioSources = new List<AudioSource>();
    /// <summary>
    /// Voice sources get bullet-time pitch but are left out of volume fades.
    /// </summary>
    private List<AudioSource> activeVoiceSources = new List<AudioSource>();
	/// <summary>
	/// Only the first volume seen per source is stored, so volumes later set by fades are never
	/// mistaken for originals.
	/// </summary>
	private Dictionary<int, float> audioSourceOrigVolumes = new Dictionary<int, float>();
	private Dictionary<int, float> audioSourceOrigPitches = new Dictionary<int, float>();
	/// <summary>
	/// FadeEffectsToLow and FadeEffectsBackUp keep these two flags exclusive; all fades share
	/// fadeStartTime, so starting one restarts the timing of any other.
	/// </summary>
	private bool isFadeLow;
	private bool isFadeBackUp;
	private bool isFullFadeOut;
	private float fadeStartTime;

    private float fullFadeOutTime;

    public enum AudioMode
    {
        AllSound = 0,
        OnlyEffects = 1,
        Mute = 2,
    }

    public AudioMode CurrentAudioMode {
        get {
            if (GamePreferences.Instance != null) {
                return (AudioMode)GamePreferences.Instance.GetInt("CurrentAudioMode", (int)AudioMode.AllSound);
            } else {
                return AudioMode.AllSound;
            }
        }
        set {
            // Unlike the getter, the setter needs GamePreferences.Instance to be non-null.
            GamePreferences.Instance.SetInt("CurrentAudioMode", (int)value);
        }
    }

    public AudioSpeakerMode CurrentAudioSpeakerMode {
        get {
            if (GamePreferences.Instance != null) {
                return (AudioSpeakerMode)GamePreferences.Instance.GetInt("AudioSpeakerMode", (int)AudioSpeakerMode.Stereo);
            } else {
                return AudioSpeakerMode.Stereo;
            }
        }
        set {
            GamePreferences.Instance.SetInt("AudioSpeakerMode", (int)value);
        }
    }

    public static SoundManager Instance
    {
        get
        {
            return instance;
        }
    }

    // Use this for initialization
    public void Awake()
    {
        log.TraceFormat("{0}.Awake()", gameObject.name);

        // If an instance of this object already exists,
        // destroy ourselves and leave
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        // Make sure resources from this object are
        // not destroyed when reloading a level
        DontDestroyOnLoad(gameObject);

        allAudioSources.Add(lobbyLoop);
        allAudioSources.Add(lobbyLoopWhilePlaying);
        allAudioSources.Add(userLoggedIn);
        allAudioSources.Add(userLoggedOut);
        allAudioSources.Add(chatGameGroupMsgArrived);
        allAudioSources.Add(chatGlobalMsgArrived);
        allAudioSources.Add(chatPrivateMsgArrived);
        allAudioSources.Add(chatSystemMsgArrived);
        allAudioSources.Add(chatTeamMsgArrived);
		foreach(AudioSource sound in audioSources){
            allAudioSources.Add(sound);
			// Only sources already playing at Awake become active with stored originals; null
			// entries are skipped here.
			if(sound != null && sound.isPlaying){
				activeAudioSources.Add(sound);
				audioSourceOrigVolumes[sound.GetInstanceID()] = sound.volume;
				audioSourceOrigPitches[sound.GetInstanceID()] = sound.pitch;
			}
		}
    }

	public void Start () {
        log.DebugFormat("{0}.Start()", gameObject.name);
		// A standalone server never starts the poll, so it gets no purging and no lobby music
		// checks.
		if(NetworkManager.Instance == null || !NetworkManager.Instance.IsStandaloneServer){
        	StartCoroutine(UpdateActiveAudioSources());
		}
        if (SceneLoadingManager.Instance != null) {
            SceneLoadingManager.Instance.OnAudioLoaded(transform);
        }
	}

    private void Update() {

        if (NetworkManager.Instance != null && !NetworkManager.Instance.IsStandaloneServer) {

            if (GameManager.Instance != null && !GameManager.Instance.HasNoGameGroup) {

                TimeManager timeManager = GameManager.Instance.CurrentGameGroup.TimeManager;

                // Pitch is set halfway between normal and the time scale: a scale of 0.4 gives 1 -
                // 0.6/2 = 0.7.
                if (timeManager.IsBulletTime && timeManager.TimeScale > timeManager.BulletTimeScale) {

                    foreach (AudioSource origSound in activeAudioSources) {
                        if (origSound != null) {
                            origSound.pitch = 1f - (1f - timeManager.TimeScale) / 2.0f;
                        }
                    }
                    foreach (AudioSource origSound in activeVoiceSources) {
                        if (origSound != null) {
                            origSound.pitch = 1f - (1f - timeManager.TimeScale) / 2.0f;
                        }
                    }

                }
            }
        }

        if (isFadeLow || isFadeBackUp) {

            // Computing the factor can also clear the fade flag once the fade has completed.
            float volumeFactor = GetVolumeFactor();

            foreach (AudioSource origSound in activeAudioSources) {
                AdjustVolume(origSound, volumeFactor);
            }
        }

        // Runs after the low fade in the same frame, so during a full fade its factor overrides
        // the one set above.
        if (isFullFadeOut) {
            float timeInFullFadeOut = Time.realtimeSinceStartup - fadeStartTime;
            float fadeFrac = Mathf.Clamp(timeInFullFadeOut / fullFadeOutTime, 0, 1);
            // The final frame applies factor 0 and clears the flag, leaving volumes at zero until
            // something else sets them.
            if (fadeFrac == 1) {
                isFullFadeOut = false;
            }
            float volumeFactor = Mathfx.Hermite(1, 0, fadeFrac);
            foreach (AudioSource origSound in activeAudioSources) {
                AdjustVolume(origSound, volumeFactor);
            }
        }
    }

    private void AdjustVolume(AudioSource sound, float volumeFactor)
    {
        if (sound != null)
        {
            if (audioSourceOrigVolumes.ContainsKey(sound.GetInstanceID()))
            {
                // Volumes scale from the stored original, so repeated factors do not compound.
                sound.volume = volumeFactor * audioSourceOrigVolumes[sound.GetInstanceID()];
            }
            else
            {
                // A source without a stored original gets the raw factor as its volume.
                sound.volume = volumeFactor;
            }
        }
    }

    private float GetVolumeFactor()
    {
        if(!isFadeLow && !isFadeBackUp){
            return 1.0f;
        }
        float timeInFadeLow = Time.realtimeSinceStartup - fadeStartTime;
        float fadeFrac = Mathf.Clamp(timeInFadeLow / fadeLowTime, 0, 1);
        // Eases from 1 down to fadeLowLevel when lowering, and back up when raising; with
        // fadeLowTime 10, 5 s in gives fadeFrac 0.5.
        float volumeFactor = Mathfx.Hermite(isFadeLow ? 1 : fadeLowLevel, isFadeLow ? fadeLowLevel : 1, fadeFrac);
        // Snaps to the exact end value and ends the fade once fadeFrac reaches 1.
        if (isFadeLow && fadeFrac == 1) {
            isFadeLow = false;
            volumeFactor = fadeLowLevel;
        } else if (isFadeBackUp && fadeFrac == 1) {
            isFadeBackUp = false;
            volumeFactor = 1;
        }
        return volumeFactor;
    }

    public IEnumerator UpdateActiveAudioSources()
    {
        log.DebugFormat("Starting UpdateActiveAudioSources()");
        // Loops until the coroutine is stopped or this object is destroyed.
        while (true)
        {
            PurgeAudioSources(activeAudioSources);
            PurgeAudioSources(activeVoiceSources);

            CheckLobbyBackgroundSound();

            yield return new WaitForSeconds(updateActiveInterval);
        }
    }

    private void PurgeAudioSources(List<AudioSource> audioSources)
    {
        // Removals are gathered first because removing from a list inside its foreach would throw.
        List<AudioSource> removeSources = new List<AudioSource>();
        foreach (AudioSource origSound in audioSources)
        {
            if (origSound != null)
            {
                if (CurrentAudioMode == AudioMode.Mute)
                {
                    // In Mute mode every tracked source is stopped, which makes it eligible for
                    // removal just below.
                    origSound.Stop();
                }
                if (!origSound.isPlaying)
                {
                    removeSources.Add(origSound);
                }
            }
        }
        foreach (AudioSource origSound in removeSources)
        {
            audioSources.Remove(origSound);
        }
    }

    private void CheckLobbyBackgroundSound()
    {
        if (noLobbySoundChecks || NetworkManager.Instance == null || GameManager.Instance == null)
        {
            return;
        }

        string currentLevel = Application.loadedLevelName;

        // Outside the startup scene, or in any mode but AllSound, both lobby loops fade out.
        if (!currentLevel.Equals(GameManager.Instance.StartupLevel) || CurrentAudioMode != AudioMode.AllSound)
        {
            if (lobbyLoopWhilePlaying != null && lobbyLoop != null)
            {
                if (lobbyLoopWhilePlaying.isPlaying || lobbyLoop.isPlaying)
                {
                    // Checks are paused before the fade so later polls do not retrigger it.
                    StartCoroutine(DisableLobbySoundChecks());
                    FadeOutLobbyLoop();
                }
            }
        }
        else if (!NetworkManager.Instance.HasConnected || GameManager.Instance.HasNoGameGroup || !GameManager.Instance.CurrentGameGroup.Level.IsPlaying)
        {
            // Not connected, in no group, or in a group whose level is not playing: the plain lobby
            // loop should sound. This branch and the next need both lobby sources assigned.
            if (lobbyLoopWhilePlaying.isPlaying || !lobbyLoop.isPlaying)
            {
                StartCoroutine(DisableLobbySoundChecks());
                // Crossfades to the plain lobby loop; the poll interval repeats this check every
                // updateActiveInterval seconds.
                FadeInAudioSource(lobbyLoop, fadeCrossTimeLobbySounds);
                FadeOutAudioSource(lobbyLoopWhilePlaying, fadeCrossTimeLobbySounds);
            }
        }
        else
        {
            if (!lobbyLoopWhilePlaying.isPlaying || lobbyLoop.isPlaying)
            {
                StartCoroutine(DisableLobbySoundChecks());
                // While the group's level is playing, the lobby uses the while-playing loop
                // instead.
                FadeInAudioSource(lobbyLoopWhilePlaying, fadeCrossTimeLobbySounds);
                FadeOutAudioSource(lobbyLoop, fadeCrossTimeLobbySounds);
            }
        }
    }
	
	public void PlayMusic (AudioSource sound)
	{
        if ((NetworkManager.Instance != null && NetworkManager.Instance.IsStandaloneServer))
        {
            return;
        }
        // Music plays only in AllSound, while effects and voices play in any mode except Mute.
        if (CurrentAudioMode != AudioMode.AllSound)
        {
            return;
        }
		if(!audioSourceOrigVolumes.ContainsKey(sound.GetInstanceID())){
					audioSourceOrigVolumes[sound.GetInstanceID()] = sound.volume;
					audioSourceOrigPitches[sound.GetInstanceID()] = sound.pitch;
		}
		// Starts at the current fade factor, so music started during a low fade joins at the
		// lowered level.
		sound.volume = audioSourceOrigVolumes[sound.GetInstanceID()] * GetVolumeFactor();
        log.TraceFormat("Playing {0}", sound.gameObject.name);
		sound.Play();
		if (!activeAudioSources.Contains(sound))
		{
			activeAudioSources.Add(sound);
		}
	}

	public void PlayEffect (AudioSource sound)
	{
        PlayEffectOrVoice (sound, activeAudioSources, false);
    }

	public void PlayVoice (AudioSource sound)
	{
        PlayEffectOrVoice (sound, activeVoiceSources, true);
    }

	private void PlayEffectOrVoice (AudioSource sound, List<AudioSource> audioSources, bool isVoice)
	{
        if ((NetworkManager.Instance != null && NetworkManager.Instance.IsStandaloneServer))
        {
            return;
        }
        if (CurrentAudioMode == AudioMode.Mute)
        {
            return;
        }

		if(!audioSourceOrigVolumes.ContainsKey(sound.GetInstanceID())){
			audioSourceOrigVolumes[sound.GetInstanceID()] = sound.volume;
			audioSourceOrigPitches[sound.GetInstanceID()] = sound.pitch;
		}

        // Pitch is set only when a group with a time manager exists; otherwise the source keeps
        // whatever pitch it had.
        if (GameManager.Instance != null && GameManager.Instance.CurrentGameGroup != null && GameManager.Instance.CurrentGameGroup.TimeManager != null) {
            var timeManager = GameManager.Instance.CurrentGameGroup.TimeManager;
            if (timeManager.IsBulletTime) {
                sound.pitch = 1f - (1f - timeManager.TimeScale) / 2.0f;
                log.DebugFormat("Tuning sound {0} to {1} due to dream time", sound.name, sound.pitch);
            } else {
                sound.pitch = audioSourceOrigPitches[sound.GetInstanceID()];
            }
        }


        if (!isVoice) {
            // Voices keep their own volume; effects follow the current fade factor.
            sound.volume = GetVolumeFactor() * audioSourceOrigVolumes[sound.GetInstanceID()];
        }
        log.TraceFormat("Playing {0}", sound.gameObject.name);
		sound.Play();
		if (!audioSources.Contains(sound))
		{
			audioSources.Add(sound);
		}
	}

	public void Stop (AudioSource sound)
	{
        if ((NetworkManager.Instance != null && NetworkManager.Instance.IsStandaloneServer))
        {
            return;
        }
		// Stop fades out over 0.2 s; the actual stop and removal from activeAudioSources happen at
		// the end of Fade.
		FadeOutAudioSource(sound, .2f);
        log.DebugFormat("Stopping {0}", sound.gameObject.name);
	}

    private void Clear(AudioSource sound)
    {
        // Only activeAudioSources is cleaned here; voice sources leave their list through
        // PurgeAudioSources.
        if (activeAudioSources.Contains(sound))
        {
            activeAudioSources.Remove(sound);
        }
    }


    /// <summary>
    /// Restarts fadeStartTime, which the low and back-up fades also read.
    /// </summary>
    public void FadeOutFull (float fullFadeOutTime)
	{
		isFullFadeOut = true;
        this.fullFadeOutTime = fullFadeOutTime;
		fadeStartTime = Time.realtimeSinceStartup;
    }

    public void FadeEffectsToLow() {
		isFadeLow = true;
		isFadeBackUp = false;
		fadeStartTime = Time.realtimeSinceStartup;
    }

    public void FadeEffectsBackUp() {
		isFadeLow = false;
		isFadeBackUp = true;
		fadeStartTime = Time.realtimeSinceStartup;
    }

    public void FadeOutLobbyLoop()
    {
        FadeOutAudioSource(lobbyLoop, fadeOutTimeLobbySounds);
        FadeOutAudioSource(lobbyLoopWhilePlaying, fadeOutTimeLobbySounds);
        StartCoroutine(DisableLobbySoundChecks());
    }

    private IEnumerator DisableLobbySoundChecks()
    {
        noLobbySoundChecks = true;
        // Lasts 3 seconds longer than a crossfade, so the polled check resumes only after the fade
        // has settled.
        yield return new WaitForSeconds(fadeCrossTimeLobbySounds + 3.0f);
        noLobbySoundChecks = false;
    }

    public void FadeOutAudioSource(AudioSource fadeOutSound, float fadeOutTime) {
    	StartCoroutine(Fade(FadeType.Out, fadeOutSound, Time.realtimeSinceStartup, fadeOutTime));
    }

    public void FadeInAudioSource(AudioSource fadeInSound, float fadeInTime) {
    	StartCoroutine(Fade(FadeType.In, fadeInSound, Time.realtimeSinceStartup, fadeInTime));
    }

    private enum FadeType
    {
        Out,
        In
    }

    /// <summary>
    /// The enum value picks the direction: Out (0) eases 1 to 0, In (1) eases 0 to 1, scaled by the
    /// stored original volume.
    /// </summary>
    private IEnumerator Fade(FadeType fadeType, AudioSource sound, float startTime, float fadeTime) {
        if (fadeType == FadeType.In) {
            // A fade-in starts silent; the sound is started unless this is a standalone server or
            // the mode is Mute.
            AdjustVolume(sound, 0);
            if (NetworkManager.Instance == null || !NetworkManager.Instance.IsStandaloneServer) {
                if (CurrentAudioMode != AudioMode.Mute) {
                    sound.Play();
                }
            }
        }

        // The loop ends when the source is destroyed or when it is set to null after completing.
        while (sound != null) {
            yield return new WaitForEndOfFrame();
            float timeInCrossFade = Time.realtimeSinceStartup - startTime;
            float fadeFrac = Mathf.Clamp(timeInCrossFade / fadeTime, 0, 1);
            float volumeFactor = Mathfx.Hermite(1 - (int)fadeType, 0 + (int)fadeType, fadeFrac);

            if (fadeFrac < 1) {
                AdjustVolume(sound, volumeFactor);
            } else {
                if (fadeType == FadeType.Out && sound != null) {
                    sound.Stop();
                    Clear(sound);
                }
                // After a fade-out stops the sound, the volume is reset to its original level so
                // the next play is not silent.
                AdjustVolume(sound, 1);
                sound = null;
            }
        }
    }
}
