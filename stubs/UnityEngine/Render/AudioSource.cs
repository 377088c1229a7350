// Unity engine stand-in: AudioSource, data only: nothing is heard; isPlaying and time follow the frame steps.
namespace UnityEngine
{
    /// <summary>
    /// A sound source kept as data. A source plays only with a clip, while enabled on an active
    /// GameObject; switching it off stops it, and switching it on plays it again when playOnAwake
    /// is set (also the first time it is seen on). AudioSource.StepAll(dt), called once a frame,
    /// moves the time of every playing source by dt × pitch; a non-looping source stops at the
    /// clip's end.
    /// </summary>
    public class AudioSource : Behaviour
    {
        // Steps of 0.02 s do not add up exactly: a clip this close to its end has ended.
        private const float Epsilon = 1e-4f;

        private AudioClip currentClip;
        private float sourceVolume = 1f;
        private float position;
        private float delayLeft;
        private bool playing;
        private bool wasLive;
        // The instance that owns the play state above: Instantiate copies every field, and a copy
        // starts silent as a new source does.
        private int stateOwner;

        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public bool ignoreListenerPause;

        public AudioSource() { stateOwner = GetInstanceID(); }

        /// <summary>Changing the clip stops the source.</summary>
        public AudioClip clip {
            get { return currentClip; }
            set {
                if (ReferenceEquals(currentClip, value)) return;
                OwnState();
                currentClip = value;
                Halt();
            }
        }

        /// <summary>0 to 1.</summary>
        public float volume {
            get { return sourceVolume; }
            set { sourceVolume = Mathf.Clamp01(value); }
        }

        /// <summary>True while the clip plays (also during a Play delay).</summary>
        public bool isPlaying {
            get {
                Sync();
                return playing;
            }
        }

        /// <summary>Seconds into the clip.</summary>
        public float time {
            get {
                Sync();
                return position;
            }
            set {
                Sync();
                float len = ClipLength;
                position = value < 0f ? 0f : (value > len ? len : value);
            }
        }

        /// <summary>Plays the clip from its start.</summary>
        public void Play() { Play(0f); }

        /// <summary>Plays after a delay given in samples at 44.1 kHz (Unity 3 form).</summary>
        public void Play(ulong delay) { Play(delay / 44100f); }

        private void Play(float delaySeconds) {
            Sync();
            if (!IsLive) {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (currentClip == null) return;
            playing = true;
            position = 0f;
            delayLeft = delaySeconds;
        }

        /// <summary>Stops and rewinds.</summary>
        public void Stop() {
            OwnState();
            Halt();
        }

        /// <summary>
        /// Moves every source of the scene on by dt seconds of sound (dt × pitch into the clip):
        /// the frame loop calls it once a frame. A non-looping source stops at the clip's end, a
        /// looping one wraps; sources on inactive objects or disabled stop. Nothing moves while
        /// AudioListener.pause is set.
        /// </summary>
        public static void StepAll(float dt) {
            foreach (GameObject go in Scene.Objects.ToArray()) {
                if (go.isDestroyed) continue;
                foreach (Component c in go.components.ToArray()) {
                    AudioSource source = c as AudioSource;
                    if (source != null && !source.isDestroyed) source.Step(dt);
                }
            }
        }

        private void Step(float dt) {
            Sync();
            if (AudioListener.pause && !ignoreListenerPause) return;
            if (!playing) return;
            if (delayLeft > 0f) {
                if (dt <= delayLeft) {
                    delayLeft -= dt;
                    return;
                }
                dt -= delayLeft;
                delayLeft = 0f;
            }
            float len = ClipLength;
            position += dt * pitch;
            if (position >= 0f && position < len - Epsilon) return;
            if (loop && len > 0f) {
                position %= len;
                if (position < 0f) position += len;
            } else {
                playing = false;
                position = 0f;
            }
        }

        private float ClipLength { get { return currentClip == null ? 0f : currentClip.length; } }

        private bool IsLive {
            get { return !isDestroyed && enabled && gameObject != null && gameObject.active && !gameObject.IsPrefab; }
        }

        private void Halt() {
            playing = false;
            position = 0f;
            delayLeft = 0f;
        }

        /// <summary>A copy made by Instantiate starts as a new source: silent, not yet seen on.</summary>
        private void OwnState() {
            if (stateOwner == GetInstanceID()) return;
            stateOwner = GetInstanceID();
            wasLive = false;
            Halt();
        }

        /// <summary>Catches up with the source being switched on or off since it was last looked at.</summary>
        private void Sync() {
            OwnState();
            bool live = IsLive;
            if (live == wasLive) return;
            wasLive = live;
            if (!live) Halt();
            else if (playOnAwake && currentClip != null && !playing) {
                playing = true;
                position = 0f;
            }
        }
    }
}
