// Unity engine stand-in: Input from key presses and holds that the host or a test queued; no real device is read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private class Queued
        {
            public KeyCode key;
            public KeyCode[] modifiers;
            public float seconds;
        }

        private static readonly List<Queued> queue = new List<Queued>();
        private static readonly Dictionary<KeyCode, float> held = new Dictionary<KeyCode, float>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static readonly List<KeyCode> pressedThisFrame = new List<KeyCode>();
        private static Dictionary<string, KeyCode> names;

        /// <summary>
        /// A settable field here, where Unity's Input.mousePosition is a read-only property; only a
        /// queued tap moves it, and it stays at that point afterwards.
        /// </summary>
        public static Vector3 mousePosition = Vector3.zero;
        /// <summary>
        /// Also a settable field, where Unity's Input.inputString is read-only; BeginFrame empties
        /// it and then adds the characters of the keys queued for that frame.
        /// </summary>
        public static string inputString = "";

        /// One press: down in the next frame, up in the one after; modifiers are held alongside.
        public static void QueuePress(KeyCode key, params KeyCode[] modifiers) {
            queue.Add(new Queued { key = key, modifiers = modifiers, seconds = 0f });
        }

        /// A hold for the given (unscaled) seconds, starting in the next frame.
        public static void QueueHold(KeyCode key, float seconds) {
            queue.Add(new Queued { key = key, modifiers = new KeyCode[0], seconds = seconds });
        }

        internal static void Reset() {
            queue.Clear();
            held.Clear();
            down.Clear();
            up.Clear();
            pressedThisFrame.Clear();
            queuedTaps.Clear();
            touches.Clear();
            mousePosition = Vector3.zero;
        }

        /// Keys that went down this frame, in order, for the GUI's key events.
        internal static IList<KeyCode> PressedThisFrame { get { return pressedThisFrame; } }

        internal static void BeginFrame() {
            down.Clear();
            up.Clear();
            pressedThisFrame.Clear();
            inputString = "";
            float now = Time.realtimeSinceStartup;
            realtimeNow = now;
            foreach (var pair in new List<KeyValuePair<KeyCode, float>>(held)) {
                if (now >= pair.Value) { held.Remove(pair.Key); up.Add(pair.Key); }
            }
            foreach (Queued q in queue.ToArray()) {
                if (held.ContainsKey(q.key) || up.Contains(q.key)) continue;
                queue.Remove(q);
                // A press lasts this frame only; a hold until its time has passed.
                float until = q.seconds > 0f ? now + q.seconds : now + Time.FrameStep * 0.5f;
                foreach (KeyCode m in q.modifiers) {
                    if (!held.ContainsKey(m)) down.Add(m);
                    held[m] = until;
                }
                held[q.key] = until;
                down.Add(q.key);
                pressedThisFrame.Add(q.key);
                char c = CharacterOf(q.key, IsShift());
                if (c != '\0') inputString += c;
            }
            BeginTouches();
        }

        private static bool IsShift() { return held.ContainsKey(KeyCode.LeftShift) || held.ContainsKey(KeyCode.RightShift); }

        /// The character a key types, or '\0'.
        public static char CharacterOf(KeyCode key, bool shift) {
            int k = (int)key;
            if (k >= 'a' && k <= 'z') return shift ? char.ToUpperInvariant((char)k) : (char)k;
            if (k >= 32 && k < 127) return (char)k;
            if (key >= KeyCode.Keypad0 && key <= KeyCode.Keypad9) return (char)('0' + (key - KeyCode.Keypad0));
            if (key == KeyCode.Return || key == KeyCode.KeypadEnter) return '\n';
            if (key == KeyCode.Backspace) return '\b';
            return '\0';
        }

        public static bool GetKey(KeyCode key) { return held.ContainsKey(key); }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }

        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }

        /// <summary>
        /// Unity reads axes from the Input Manager, smooths them over time and throws
        /// ArgumentException for an axis that is not set up; here "Horizontal" and "Vertical" jump
        /// straight to -1, 0 or 1 from the arrow and WASD keys, opposite keys held together give 0,
        /// and any other name gives 0.
        /// </summary>
        public static float GetAxis(string axisName) {
            switch (axisName) {
                case "Horizontal":
                    return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical":
                    return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
                default:
                    return 0f;
            }
        }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }

        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

        private static readonly List<Vector2> queuedTaps = new List<Vector2>();
        private static readonly List<Touch> touches = new List<Touch>();

        /// A tap at a screen point (origin bottom-left): a touch that begins in the next frame and
        /// ends in the one after, with the left mouse button pressed there.
        public static void QueueTap(float x, float y) { queuedTaps.Add(new Vector2(x, y)); }

        private static void BeginTouches() {
            var next = new List<Touch>();
            foreach (Touch t in touches) {
                if (t.phase == TouchPhase.Began) next.Add(new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Ended, tapCount = 1 });
            }
            if (next.Count == 0 && queuedTaps.Count > 0) {
                Vector2 p = queuedTaps[0];
                queuedTaps.RemoveAt(0);
                next.Add(new Touch { fingerId = 0, position = p, phase = TouchPhase.Began, tapCount = 1 });
                mousePosition = new Vector3(p.x, p.y, 0f);
                held[KeyCode.Mouse0] = realtimeNow + Time.FrameStep * 0.5f;
                down.Add(KeyCode.Mouse0);
            }
            touches.Clear();
            touches.AddRange(next);
        }

        private static float realtimeNow;

        public static int touchCount { get { return touches.Count; } }

        public static Touch GetTouch(int index) { return touches[index]; }

        /// Unity's key names: "a", "1", "up", "space", "left ctrl", "[1]", "f1", ...
        public static KeyCode KeyFromName(string name) {
            if (names == null) {
                var n = new Dictionary<string, KeyCode>();
                for (char c = 'a'; c <= 'z'; c++) n[c.ToString()] = (KeyCode)c;
                for (int i = 0; i <= 9; i++) {
                    n[i.ToString()] = KeyCode.Alpha0 + i;
                    n["[" + i + "]"] = KeyCode.Keypad0 + i;
                }
                for (int i = 1; i <= 15; i++) n["f" + i] = KeyCode.F1 + (i - 1);
                n["up"] = KeyCode.UpArrow; n["down"] = KeyCode.DownArrow;
                n["left"] = KeyCode.LeftArrow; n["right"] = KeyCode.RightArrow;
                n["space"] = KeyCode.Space; n["return"] = KeyCode.Return; n["enter"] = KeyCode.KeypadEnter;
                n["escape"] = KeyCode.Escape; n["backspace"] = KeyCode.Backspace; n["tab"] = KeyCode.Tab;
                n["delete"] = KeyCode.Delete; n["insert"] = KeyCode.Insert; n["home"] = KeyCode.Home; n["end"] = KeyCode.End;
                n["page up"] = KeyCode.PageUp; n["page down"] = KeyCode.PageDown;
                n["left shift"] = KeyCode.LeftShift; n["right shift"] = KeyCode.RightShift;
                n["left ctrl"] = KeyCode.LeftControl; n["right ctrl"] = KeyCode.RightControl;
                n["left alt"] = KeyCode.LeftAlt; n["right alt"] = KeyCode.RightAlt;
                n["left cmd"] = KeyCode.LeftCommand; n["right cmd"] = KeyCode.RightCommand;
                n["left apple"] = KeyCode.LeftApple; n["right apple"] = KeyCode.RightApple;
                n["[+]"] = KeyCode.KeypadPlus; n["[-]"] = KeyCode.KeypadMinus; n["[*]"] = KeyCode.KeypadMultiply;
                n["[/]"] = KeyCode.KeypadDivide; n["[.]"] = KeyCode.KeypadPeriod; n["[=]"] = KeyCode.KeypadEquals;
                foreach (char c in "-=[]\\;',./`") n[c.ToString()] = (KeyCode)c;
                names = n;
            }
            KeyCode k;
            if (names.TryGetValue(name.ToLowerInvariant(), out k)) return k;
            throw new ArgumentException(string.Format("Input Key named: {0} is unknown", name));
        }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public int tapCount;
        public TouchPhase phase;
    }
}
