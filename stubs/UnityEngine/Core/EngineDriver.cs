// Unity engine stand-in: the driver that the host and the tests use to register scenes, run frames, queue input and read the screen.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public static class EngineDriver
    {
        /// Called each frame after LateUpdate (audio clocks and other stand-ins).
        public static event Action FrameEnd;
        /// Called at each fixed step after FixedUpdate (physics).
        public static event Action FixedStep;
        /// Extra clickable things beside OnGUI controls (a sprite UI): returns true when it took the click.
        public static readonly List<Func<string, bool>> ClickHandlers = new List<Func<string, bool>>();
        /// Extra text fields beside OnGUI ones (a sprite UI): returns true when one took the typed text.
        public static readonly List<Func<string, bool>> TypeHandlers = new List<Func<string, bool>>();
        /// Extra screen lines beside the OnGUI record (a sprite UI).
        public static readonly List<Func<string>> ScreenProviders = new List<Func<string>>();

        /// Clears all objects, time, input, coroutines and the GUI record; keeps the registered scenes unless told.
        public static void Reset(bool clearScenes = false) {
            Scene.Reset();
            Scheduler.Reset();
            Time.Reset();
            Input.Reset();
            GUIRecorder.Reset();
            Physics.Reset();
            Network.Reset();
            UnityEngine.Screen.Reset();
            QualitySettings.Reset();
            AudioSettings.speakerMode = AudioSpeakerMode.Stereo;
            Random.seed = 0;
            if (clearScenes) {
                Scene.Builders.Clear();
                Scene.LevelNames.Clear();
                ClickHandlers.Clear();
                TypeHandlers.Clear();
                ScreenProviders.Clear();
            }
        }

        /// Registers the builder of a scene; the registration order gives the level index.
        public static void RegisterScene(string name, Action build) {
            if (!Scene.LevelNames.Contains(name)) Scene.LevelNames.Add(name);
            Scene.Builders[name] = build;
        }

        public static IList<string> SceneNames { get { return Scene.LevelNames.AsReadOnly(); } }

        /// Loads a registered scene at once, as the player's first scene.
        public static void LoadScene(string name) { Scene.LoadNow(name, false); }

        /// Takes a GameObject out of the scene as a prefab: no life cycle, not found; Instantiate copies it.
        public static GameObject MakePrefab(GameObject go) {
            go.isPrefab = true;
            Scene.Objects.Remove(go);
            foreach (Component c in go.GetComponentsInChildren(typeof(Transform), true)) Scene.Objects.Remove(c.gameObject);
            return go;
        }

        public static IList<GameObject> SceneObjects { get { return Scene.Objects.AsReadOnly(); } }

        public static void RunFrame() {
            // An HTTP answer on its way arrives before the next frame (a server that keeps silent holds
            // each frame up to 2 s), so runs repeat themselves.
            WWW.WaitForPending(2000);
            Time.Advance();
            Input.BeginFrame();
            Lifecycle.StartPending();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-6f) {
                Time.fixedTime += Time.fixedDeltaTime;
                Lifecycle.Broadcast("FixedUpdate");
                if (FixedStep != null) FixedStep();
                Scheduler.RunPhase(Scheduler.Phase.AfterFixed);
            }
            Lifecycle.Broadcast("Update");
            Scheduler.RunPhase(Scheduler.Phase.AfterUpdate);
            Lifecycle.Broadcast("LateUpdate");
            // Sound runs in real time (its pitch is the scripts' slow motion); animations in game time.
            AudioSource.StepAll(Time.FrameStep);
            Animation.StepAll(Time.deltaTime);
            Renderer.UpdateVisibility();
            if (FrameEnd != null) FrameEnd();
            RunGUI();
            Scheduler.RunPhase(Scheduler.Phase.EndOfFrame);
            Scene.FlushDestroy();
            Scene.FlushLoads();
            Scene.FlushDestroy();
        }

        public static void RunFrames(int count) {
            for (int i = 0; i < count; i++) RunFrame();
        }

        /// Runs frames for the given unscaled seconds (50 frames a second).
        public static void RunSeconds(float seconds) {
            RunFrames(Mathf.Max(1, Mathf.RoundToInt(seconds / Time.FrameStep)));
        }

        private static void RunGUI() {
            var events = new List<Event>();
            bool ctrl = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            bool alt = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
            foreach (KeyCode k in Input.PressedThisFrame) {
                events.Add(GUIRecorder.KeyDownEvent(k, Input.CharacterOf(k, shift), ctrl, shift, alt));
            }
            GUIRecorder.RunFrame(events, () => {
                foreach (MonoBehaviour mb in Lifecycle.Running()) {
                    if (mb.started && !mb.isDestroyed && mb.enabled && mb.gameObject.active && Lifecycle.Has(mb, "OnGUI")) {
                        GUIRecorder.BeginOnGUI(mb);
                        Lifecycle.Call(mb, "OnGUI", null);
                    }
                }
            });
        }

        public static void PressKey(KeyCode key, params KeyCode[] modifiers) { Input.QueuePress(key, modifiers); }

        public static void HoldKey(KeyCode key, float seconds) { Input.QueueHold(key, seconds); }

        /// Clicks a sprite-UI button showing the text at once, else the OnGUI control showing it (the nth of them, from 0, when given) in the next pass.
        public static void Click(string text, int nth = -1) {
            foreach (Func<string, bool> handler in ClickHandlers) {
                if (nth < 0 && handler(text)) return;
            }
            GUIRecorder.QueueClick(text, nth);
        }

        /// Types into a sprite-UI text field shown at once, else into the OnGUI text field of the next pass (the nth, from 0, when given).
        public static void Type(string text, int nth = -1) {
            foreach (Func<string, bool> handler in TypeHandlers) {
                if (nth < 0 && handler(text)) return;
            }
            GUIRecorder.QueueType(text, nth);
        }

        public static void SetSlider(int index, float value) { GUIRecorder.QueueSlider(index, value); }

        /// What the last OnGUI pass and the other screen providers show.
        public static string Screen() {
            var sb = new StringBuilder();
            sb.Append(GUIRecorder.ScreenText());
            foreach (Func<string> provider in ScreenProviders) {
                string s = provider();
                if (!string.IsNullOrEmpty(s)) sb.AppendLine().Append(s);
            }
            return sb.ToString();
        }
    }
}
