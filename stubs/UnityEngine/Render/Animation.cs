// Unity engine stand-in: Animation, AnimationState, AnimationClip, WrapMode and AnimationPlayMode, data only: states keep time, nothing moves.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    /// <summary>The old play modes: Stop stops the others, Queue waits for them, Mix plays beside them.</summary>
    public enum AnimationPlayMode
    {
        Stop = 0,
        Queue = 1,
        Mix = 2
    }

    /// <summary>A clip as data: a name, a length in seconds and a wrap mode; there are no curves.</summary>
    public sealed class AnimationClip : Object
    {
        private float clipLength;

        public float frameRate = 60f;
        public WrapMode wrapMode = WrapMode.Default;

        public AnimationClip() { }

        /// <summary>For the host: a clip of the given name and length.</summary>
        public AnimationClip(string name, float length) {
            this.name = name;
            clipLength = length < 0f ? 0f : length;
        }

        public float length { get { return clipLength; } }
    }

    /// <summary>One clip on an Animation: whether it plays, its time and speed.</summary>
    public sealed class AnimationState
    {
        internal Animation owner;
        internal bool queued;

        public string name;
        public AnimationClip clip;
        public bool enabled;
        public float weight;
        public float speed = 1f;
        public float time;
        public WrapMode wrapMode;

        internal AnimationState(Animation owner, AnimationClip clip, string name) {
            this.owner = owner;
            this.clip = clip;
            this.name = name;
            wrapMode = clip.wrapMode;
        }

        internal AnimationState CopyFor(Animation newOwner) {
            var copy = (AnimationState)MemberwiseClone();
            copy.owner = newOwner;
            return copy;
        }

        public float length { get { return clip == null ? 0f : clip.length; } }
    }

    /// <summary>
    /// The clips of an object and which of them play. Play stops the other states unless asked to
    /// mix, keeps the state's time (so a script can set time and speed first) and returns false for
    /// an unknown name. Animation.StepAll(dt), called once a frame, moves the playing states of
    /// enabled animations on active objects by dt × speed; a Once/Default state stops and rewinds at
    /// its end (at 0 when played backwards), Loop and PingPong go on, ClampForever holds the end.
    /// With playAutomatically the default clip plays when the animation is first seen on.
    /// </summary>
    public class Animation : Behaviour, IEnumerable
    {
        // Steps of 0.02 s do not add up exactly: a state this close to its end has ended.
        private const float Epsilon = 1e-4f;

        private List<AnimationState> states = new List<AnimationState>();
        private bool wasLive;
        // The instance that owns the states: Instantiate copies fields, and a copy gets its own states.
        private int stateOwner;

        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode = WrapMode.Default;

        public Animation() { stateOwner = GetInstanceID(); }

        /// <summary>The state of that name, or null.</summary>
        public AnimationState this[string name] {
            get {
                Sync();
                return Find(name);
            }
        }

        /// <summary>True while any state plays.</summary>
        public bool isPlaying {
            get {
                Sync();
                foreach (AnimationState s in states) if (s.enabled) return true;
                return false;
            }
        }

        public bool Play() { return Play(AnimationPlayMode.Stop); }

        public bool Play(AnimationPlayMode mode) {
            Sync();
            if (clip == null) return false;
            if (Find(clip.name) == null) AddClip(clip, clip.name);
            return Play(clip.name, mode);
        }

        public bool Play(string animation) { return Play(animation, AnimationPlayMode.Stop); }

        public bool Play(string animation, AnimationPlayMode mode) {
            Sync();
            AnimationState state = Find(animation);
            if (state == null) {
                Debug.LogWarning(string.Format("The animation state {0} could not be played because it couldn't be found!", animation));
                return false;
            }
            if (mode == AnimationPlayMode.Queue && isPlaying) {
                state.queued = true;
                return true;
            }
            if (mode != AnimationPlayMode.Mix) {
                foreach (AnimationState s in states) {
                    if (s != state && s.enabled) Rewind(s);
                }
            }
            state.queued = false;
            state.enabled = true;
            state.weight = 1f;
            return true;
        }

        /// <summary>Adds the clip under a new name (replacing a state of that name).</summary>
        public void AddClip(AnimationClip clip, string newName) {
            Sync();
            if (clip == null) return;
            RemoveClip(newName);
            states.Add(new AnimationState(this, clip, newName));
        }

        public void RemoveClip(string clipName) {
            Sync();
            states.RemoveAll(s => s.name == clipName);
        }

        public IEnumerator GetEnumerator() {
            Sync();
            return states.ToArray().GetEnumerator();
        }

        /// <summary>Moves the playing states of every animation of the scene on by dt seconds.</summary>
        public static void StepAll(float dt) {
            foreach (GameObject go in Scene.Objects.ToArray()) {
                if (go.isDestroyed) continue;
                foreach (Component c in go.components.ToArray()) {
                    Animation a = c as Animation;
                    if (a != null && !a.isDestroyed) a.Step(dt);
                }
            }
        }

        private void Step(float dt) {
            Sync();
            if (!wasLive) return;
            bool anyPlaying = false;
            foreach (AnimationState s in states.ToArray()) {
                if (!s.enabled) continue;
                s.time += dt * s.speed;
                WrapMode mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
                float len = s.length;
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong) {
                    anyPlaying = true;
                } else if (mode == WrapMode.ClampForever) {
                    if (s.time > len) s.time = len;
                    if (s.time < 0f) s.time = 0f;
                    anyPlaying = true;
                } else if (s.time >= len - Epsilon && s.speed >= 0f || s.time <= Epsilon && s.speed < 0f) {
                    Rewind(s);
                } else {
                    anyPlaying = true;
                }
            }
            if (anyPlaying) return;
            foreach (AnimationState s in states) {
                if (s.queued) {
                    Play(s.name, AnimationPlayMode.Stop);
                    return;
                }
            }
        }

        private static void Rewind(AnimationState s) {
            s.enabled = false;
            s.weight = 0f;
            s.time = 0f;
        }

        private AnimationState Find(string name) {
            foreach (AnimationState s in states) if (s.name == name) return s;
            return null;
        }

        private bool IsLive {
            get { return !isDestroyed && enabled && gameObject != null && gameObject.active && !gameObject.IsPrefab; }
        }

        /// <summary>Gives a copy made by Instantiate its own states, and plays the default clip when first seen on.</summary>
        private void Sync() {
            if (stateOwner != GetInstanceID()) {
                stateOwner = GetInstanceID();
                var own = new List<AnimationState>();
                foreach (AnimationState s in states) {
                    AnimationState copy = s.CopyFor(this);
                    Rewind(copy);
                    copy.queued = false;
                    own.Add(copy);
                }
                states = own;
                wasLive = false;
            }
            bool live = IsLive;
            if (live == wasLive) return;
            wasLive = live;
            if (live && playAutomatically && clip != null && !AnyEnabled()) {
                if (Find(clip.name) == null) states.Add(new AnimationState(this, clip, clip.name));
                Find(clip.name).enabled = true;
                Find(clip.name).weight = 1f;
            }
        }

        private bool AnyEnabled() {
            foreach (AnimationState s in states) if (s.enabled) return true;
            return false;
        }
    }
}
