// Unity engine stand-in: GUIRecorder, runs the OnGUI passes of a frame, records every control drawn and answers the host's clicks, typing and sliders.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Runs the OnGUI passes of a frame (one KeyDown pass per queued key, then a Repaint pass) and records
    /// every control drawn for the screen print. Clicks, typed text and slider values that the host queues
    /// are answered by the controls of the next pass.
    /// </summary>
    public static class GUIRecorder
    {
        private sealed class ClickTarget
        {
            internal string text;
            internal int occurrence;
        }

        private sealed class RefComparer : IEqualityComparer<object>
        {
            bool IEqualityComparer<object>.Equals(object a, object b) { return ReferenceEquals(a, b); }
            int IEqualityComparer<object>.GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
        }

        private static GUISkin defaultSkin;

        // The pass being recorded.
        private static List<GUIControlRecord> records = new List<GUIControlRecord>();
        private static List<GUIControlRecord> previousPass = new List<GUIControlRecord>();
        private static List<GUIControlRecord> lastScreen = new List<GUIControlRecord>();
        private static bool inPass;
        private static bool repaintPass;
        private static Event passEvent;
        private static readonly GUIFrame screenFrame = new GUIFrame(GUIFrame.Kind.Screen, null, 0f, 0f);
        private static readonly List<GUIFrame> frames = new List<GUIFrame> { screenFrame };
        private static readonly List<LayoutRoot> roots = new List<LayoutRoot>();
        private static readonly List<LayoutScroll> scrolls = new List<LayoutScroll>();
        private static int? currentWindow;
        private static int controlIdCounter;
        private static int textFieldCounter;
        private static int sliderCounter;
        private static int scrollCounter;
        private static readonly Dictionary<string, int> clickOccurrences = new Dictionary<string, int>();
        private static string pendingControlName;

        // The behaviour drawing now (when the driver calls BeginOnGUI).
        private static object currentOwner;
        private static bool ownerKnown;
        private static int segmentStart;
        private static readonly Dictionary<object, int> depthByOwner = new Dictionary<object, int>(new RefComparer());

        // Host input.
        private static string pendingClick;
        private static int pendingNth = -1;
        private static ClickTarget clickTarget;
        private static bool clickDoneThisPass;
        private static GUIControlRecord clickedRecord;
        private static bool clickedEnabled;
        private static string pendingType;
        private static int pendingTypeIndex = -1;
        private static string typeTargetName;
        private static int typeTargetIndex;
        private static readonly Dictionary<int, float> pendingSliders = new Dictionary<int, float>();

        // Focus, scrolling and tooltip kept between passes.
        private static string focusedName;
        private static int focusedIndex = -1;
        private static int keyboardControlId;
        private static Dictionary<int, Vector2> scrollLimits = new Dictionary<int, Vector2>();
        private static string previousTooltip = string.Empty;
        private static string scriptTooltip;

        /// <summary>The mouse in GUI coordinates (top-left origin); moved to a control's centre when a click answers.</summary>
        public static Vector2 MousePosition { get; set; } = new Vector2(-1f, -1f);

        /// <summary>What the last answered click did: "clicked ..." or "disabled ..." with the control's line; null before any.</summary>
        public static string LastClickResult { get; private set; }

        /// <summary>True while a queued click waits for a control showing its text.</summary>
        public static bool HasPendingClick { get { return pendingClick != null; } }

        internal static GUISkin DefaultSkin {
            get {
                if (defaultSkin == null) defaultSkin = new GUISkin { name = "DefaultSkin" };
                return defaultSkin;
            }
        }

        // ------------------------------------------------------------------------------------------
        // Driver contract
        // ------------------------------------------------------------------------------------------

        /// <summary>
        /// Runs the OnGUI passes of one frame: a pass for each key event (Event.current set to it), then a
        /// Repaint pass, whose record becomes the screen.
        /// </summary>
        public static void RunFrame(IList<Event> keyEvents, Action callAllOnGUI) {
            // A frame here has no Layout passes, unlike Unity, which sends a Layout event to OnGUI
            // ahead of each other event; layout entries are arranged only when their root closes,
            // at the latest in EndPass.
            if (keyEvents != null) {
                foreach (Event e in keyEvents) {
                    if (e != null) RunPass(e, callAllOnGUI);
                }
            }
            RunPass(new Event(EventType.Repaint), callAllOnGUI);
        }

        /// <summary>A KeyDown event for a key press, with its character and modifier keys.</summary>
        public static Event KeyDownEvent(KeyCode key, char character, bool control, bool shift, bool alt) {
            var e = new Event(EventType.KeyDown) { keyCode = key, character = character };
            e.control = control;
            e.shift = shift;
            e.alt = alt;
            return e;
        }

        /// <summary>
        /// Optional: the driver may call this before each behaviour's OnGUI. It closes the previous
        /// behaviour's layout, resets the GUI state as Unity does per behaviour, and lets GUI.depth apply to
        /// all controls of the behaviour and keep its value between frames.
        /// </summary>
        public static void BeginOnGUI(object behaviour) {
            CloseAllRoots();
            if (frames.Count > 1) frames.RemoveRange(1, frames.Count - 1);
            currentWindow = null;
            pendingControlName = null;
            GUI.ResetState();
            currentOwner = behaviour;
            ownerKnown = behaviour != null;
            segmentStart = records.Count;
            int depth;
            GUI.depthValue = behaviour != null && depthByOwner.TryGetValue(behaviour, out depth) ? depth : 0;
            UpdateMouse();
        }

        /// <summary>
        /// The next pass that draws a clickable control (button, toggle, toolbar or grid cell) whose text equals
        /// text (exactly, else ignoring case, else containing it; then the same with the hot-key brackets of
        /// "[P]lay" left out) answers the click, and the mouse moves to the control's centre. A click that no
        /// control has answered yet is replaced by a new one. A disabled control takes the click without effect.
        /// Given nth (from 0), the nth control showing the matched text answers.
        /// </summary>
        public static void QueueClick(string text, int nth = -1) {
            pendingClick = text ?? string.Empty;
            pendingNth = nth;
        }

        /// <summary>The nth text field (from 0) when given, else the focused one (else the first one drawn), of the next pass gets this text as its value.</summary>
        public static void QueueType(string text, int nth = -1) {
            pendingType = text ?? string.Empty;
            pendingTypeIndex = nth;
        }

        /// <summary>The n-th slider (0-based, drawing order) of the next pass returns value (clamped to its range).</summary>
        public static void QueueSlider(int n, float value) {
            pendingSliders[n] = value;
        }

        /// <summary>The last screen, one control a line; controls outside their group, window or scroll view are left out.</summary>
        public static string ScreenText() {
            var sb = new StringBuilder();
            foreach (GUIControlRecord r in lastScreen) {
                if (r.Clipped) continue;
                if (sb.Length > 0) sb.Append('\n');
                sb.Append(r.ToString());
            }
            return sb.ToString();
        }

        /// <summary>Clears all state (for tests).</summary>
        public static void Reset() {
            ClearPassState();
            previousPass = new List<GUIControlRecord>();
            lastScreen = new List<GUIControlRecord>();
            inPass = false;
            repaintPass = false;
            passEvent = null;
            depthByOwner.Clear();
            pendingClick = null;
            clickTarget = null;
            pendingType = null;
            pendingSliders.Clear();
            focusedName = null;
            focusedIndex = -1;
            keyboardControlId = 0;
            scrollLimits = new Dictionary<int, Vector2>();
            previousTooltip = string.Empty;
            MousePosition = new Vector2(-1f, -1f);
            LastClickResult = null;
            defaultSkin = null;
            GUIUtility.hotControl = 0;
            Event.current = null;
        }

        // ------------------------------------------------------------------------------------------
        // Passes
        // ------------------------------------------------------------------------------------------

        private static void RunPass(Event e, Action callAllOnGUI) {
            BeginPass(e);
            try {
                if (callAllOnGUI != null) callAllOnGUI();
            } finally {
                EndPass();
            }
        }

        /// What each pass starts without: its record, frames, counters, GUI state and click answer.
        private static void ClearPassState() {
            records = new List<GUIControlRecord>();
            frames.Clear();
            frames.Add(screenFrame);
            roots.Clear();
            scrolls.Clear();
            currentWindow = null;
            controlIdCounter = textFieldCounter = sliderCounter = scrollCounter = 0;
            clickOccurrences.Clear();
            pendingControlName = null;
            currentOwner = null;
            ownerKnown = false;
            segmentStart = 0;
            GUI.ResetState();
            GUI.depthValue = 0;
            scriptTooltip = null;
            clickDoneThisPass = false;
            clickedRecord = null;
        }

        private static void BeginPass(Event e) {
            ClearPassState();
            clickTarget = pendingClick != null ? FindClickTarget(previousPass, pendingClick) : null;
            ChooseTypeTarget();
            passEvent = e;
            repaintPass = e.type == EventType.Repaint;
            e.mousePosition = MousePosition;
            Event.current = e;
            inPass = true;
        }

        private static void EndPass() {
            try {
                CloseAllRoots();
                foreach (GUIControlRecord r in records) Resolve(r);
                if (clickedRecord != null) {
                    Rect c = clickedRecord.Rect;
                    MousePosition = new Vector2(c.x + c.width * 0.5f, c.y + c.height * 0.5f);
                    LastClickResult = (clickedEnabled ? "clicked " : "disabled ") + clickedRecord;
                }
                var limits = new Dictionary<int, Vector2>();
                foreach (LayoutScroll s in scrolls)
                    if (s.arranged) limits[s.ordinal] = new Vector2(s.maxScrollX, s.maxScrollY);
                scrollLimits = limits;
                List<GUIControlRecord> sorted = Sorted(records);
                previousTooltip = TooltipAt(sorted, MousePosition, false);
                previousPass = records;
                if (repaintPass) lastScreen = sorted;
            } finally {
                inPass = false;
                passEvent = null;
                frames.Clear();
                frames.Add(screenFrame);
                roots.Clear();
                currentWindow = null;
                Event.current = null;
            }
        }

        private static List<GUIControlRecord> Sorted(List<GUIControlRecord> list) {
            var sorted = new List<GUIControlRecord>(list);
            sorted.Sort((a, b) => a.Depth != b.Depth ? b.Depth.CompareTo(a.Depth) : a.Sequence.CompareTo(b.Sequence));
            return sorted;
        }

        private static string TooltipAt(List<GUIControlRecord> list, Vector2 mouse, bool onlyResolvable) {
            string tip = null;
            foreach (GUIControlRecord r in list) {
                if (string.IsNullOrEmpty(r.Tooltip)) continue;
                if (onlyResolvable && !TryResolveNow(r)) continue;
                if (r.Clipped) continue;
                Rect rect = r.Rect;
                if (mouse.x >= rect.x && mouse.x < rect.x + rect.width && mouse.y >= rect.y && mouse.y < rect.y + rect.height)
                    tip = r.Tooltip;
            }
            return tip;
        }

        /// <summary>GUI.tooltip: set by a script in this pass, else a control drawn so far under the mouse, else the previous pass's.</summary>
        internal static string Tooltip {
            get {
                if (scriptTooltip != null) return scriptTooltip;
                if (inPass) {
                    string tip = TooltipAt(records, MousePosition, true);
                    if (tip != null) return tip;
                }
                return previousTooltip ?? string.Empty;
            }
            set { scriptTooltip = value ?? string.Empty; }
        }

        // ------------------------------------------------------------------------------------------
        // Placement
        // ------------------------------------------------------------------------------------------

        internal static GUIFrame CurrentFrame { get { return frames[frames.Count - 1]; } }

        private static GUIControlRecord NewRecord(string kind, GUIContent content) {
            var r = new GUIControlRecord {
                Kind = kind,
                Window = currentWindow,
                Depth = GUI.depthValue,
                Enabled = GUI.enabled,
                Alpha = GUI.color.a,
                Sequence = records.Count,
                ControlId = ++controlIdCounter,
                Name = pendingControlName,
                matrix = GUI.matrix,
            };
            pendingControlName = null;
            if (content != null) {
                r.Text = content.text;
                r.Tooltip = content.tooltip;
                if (content.image != null)
                    r.Image = string.IsNullOrEmpty(content.image.name) ? "(texture)" : content.image.name;
            }
            records.Add(r);
            return r;
        }

        /// <summary>Records a control at a rect of the current group, area, window or scroll view.</summary>
        internal static GUIControlRecord Place(string kind, GUIContent content, Rect rect) {
            GUIControlRecord r = NewRecord(kind, content);
            r.frame = CurrentFrame;
            r.local = rect;
            return r;
        }

        /// <summary>Records a control placed by the layout of the current group.</summary>
        internal static GUIControlRecord PlaceLayout(string kind, GUIContent content, GUIStyle style, GUILayoutOption[] options) {
            var leaf = new LayoutLeaf {
                kind = LayoutLeaf.Kind.Control,
                style = style ?? GUIStyle.none,
                content = content ?? GUIContent.none,
                options = options,
                margin = (style ?? GUIStyle.none).margin ?? LayoutEntry.NoOffset,
            };
            LayoutRoot root = CurrentRoot();
            root.Top.Add(leaf);
            GUIControlRecord r = NewRecord(kind, content);
            r.frame = CurrentFrame;
            r.entry = leaf;
            r.root = root;
            return r;
        }

        internal static void AddSpace(float pixels) {
            CurrentRoot().Top.Add(new LayoutLeaf { kind = LayoutLeaf.Kind.Space, space = pixels });
        }

        internal static void AddFlexibleSpace() {
            CurrentRoot().Top.Add(new LayoutLeaf { kind = LayoutLeaf.Kind.Flexible });
        }

        private static LayoutRoot CurrentRoot() {
            if (roots.Count == 0) {
                var root = new LayoutRoot(LayoutRoot.Kind.Screen, screenFrame,
                                          new Rect(0f, 0f, Screen.width, Screen.height), null);
                root.framesBefore = frames.Count;
                roots.Add(root);
            }
            return roots[roots.Count - 1];
        }

        internal static void BeginLayoutGroup(bool vertical, GUIContent content, GUIStyle style, GUILayoutOption[] options) {
            if (style == null) style = GUIStyle.none;
            var group = new LayoutGroup(vertical) {
                padding = style.padding ?? LayoutEntry.NoOffset,
                margin = style.margin ?? LayoutEntry.NoOffset,
                options = options,
            };
            LayoutRoot root = CurrentRoot();
            root.Top.Add(group);
            root.open.Add(group);
            if (content != null && (content.text.Length > 0 || content.image != null)) {
                GUIControlRecord r = NewRecord("Box", content);
                r.frame = CurrentFrame;
                r.entry = group;
                r.root = root;
            }
        }

        internal static void EndLayoutGroup() {
            if (roots.Count == 0) return;
            LayoutRoot root = roots[roots.Count - 1];
            LayoutGroup top = root.Top;
            // An end with no open group of its own is ignored here without a message, unlike
            // Unity, which reports an error for an unmatched end of a layout group.
            if (top.isRoot || top.ownerScroll != null) return;
            root.open.RemoveAt(root.open.Count - 1);
        }

        internal static Vector2 BeginLayoutScroll(Vector2 position, GUIStyle background, GUILayoutOption[] options) {
            LayoutRoot root = CurrentRoot();
            var scroll = new LayoutScroll {
                options = options,
                ordinal = scrollCounter++,
                margin = background != null && background.margin != null ? background.margin : LayoutEntry.NoOffset,
            };
            Vector2 limit;
            if (scrollLimits.TryGetValue(scroll.ordinal, out limit)) {
                position.x = Math.Max(0f, Math.Min(position.x, limit.x));
                position.y = Math.Max(0f, Math.Min(position.y, limit.y));
            } else {
                position.x = Math.Max(0f, position.x);
                position.y = Math.Max(0f, position.y);
            }
            scroll.scrollX = position.x;
            scroll.scrollY = position.y;
            if (background != null && background.padding != null) scroll.content.padding = background.padding;
            root.Top.Add(scroll);
            root.open.Add(scroll.content);
            scrolls.Add(scroll);
            frames.Add(new GUIFrame(CurrentFrame, scroll));
            UpdateMouse();
            return position;
        }

        internal static void EndLayoutScroll() {
            if (roots.Count == 0) return;
            LayoutRoot root = roots[roots.Count - 1];
            int at = -1;
            for (int i = root.open.Count - 1; i > 0; i--) {
                if (root.open[i].ownerScroll != null) {
                    at = i;
                    break;
                }
            }
            if (at < 0) return;
            LayoutScroll scroll = root.open[at].ownerScroll;
            root.open.RemoveRange(at, root.open.Count - at);
            for (int i = frames.Count - 1; i > 0; i--) {
                if (frames[i].anchor == scroll) {
                    frames.RemoveRange(i, frames.Count - i);
                    break;
                }
            }
            UpdateMouse();
        }

        internal static void BeginArea(Rect rect, GUIContent content, GUIStyle style) {
            if (content != null && (content.text.Length > 0 || content.image != null)) Place("Box", content, rect);
            int before = frames.Count;
            var frame = new GUIFrame(GUIFrame.Kind.Area, CurrentFrame, rect.x, rect.y);
            frames.Add(frame);
            var root = new LayoutRoot(LayoutRoot.Kind.Area, frame, new Rect(0f, 0f, rect.width, rect.height),
                                      style != null ? style.padding : null);
            root.framesBefore = before;
            roots.Add(root);
            UpdateMouse();
        }

        internal static void EndArea() {
            for (int i = roots.Count - 1; i >= 0; i--) {
                LayoutRoot root = roots[i];
                if (root.kind == LayoutRoot.Kind.Area) {
                    while (roots.Count > i) CloseRoot(roots[roots.Count - 1]);
                    break;
                }
                if (root.kind == LayoutRoot.Kind.Window) break;
            }
            UpdateMouse();
        }

        private static void CloseRoot(LayoutRoot root) {
            roots.Remove(root);
            if (!root.arranged) root.Arrange();
            if (root.kind != LayoutRoot.Kind.Screen && frames.Count > root.framesBefore && root.framesBefore >= 1)
                frames.RemoveRange(root.framesBefore, frames.Count - root.framesBefore);
        }

        private static void CloseAllRoots() {
            while (roots.Count > 0) CloseRoot(roots[roots.Count - 1]);
        }

        internal static void BeginGroup(Rect rect, GUIContent content, GUIStyle style, GUIFrame.Kind kind, float ox, float oy) {
            if (content != null && (content.text.Length > 0 || content.image != null)) Place("Box", content, rect);
            var frame = new GUIFrame(kind, CurrentFrame, ox, oy);
            frames.Add(frame);
            UpdateMouse();
        }

        internal static void EndGroup(GUIFrame.Kind kind) {
            // An end whose top frame is not of the given kind, or with only the screen frame open,
            // is ignored here, unlike Unity, which reports an error when more clips are popped
            // than pushed.
            if (frames.Count > 1 && CurrentFrame.kind == kind) frames.RemoveAt(frames.Count - 1);
            UpdateMouse();
        }

        /// <summary>Runs a window function inside its window; a layout window grows to its content.</summary>
        internal static Rect RunWindow(int id, Rect rect, GUI.WindowFunction func, GUIContent title, GUIStyle style,
                                       bool layout, GUILayoutOption[] options) {
            GUIControlRecord record = NewRecord("Window", title);
            record.frame = screenFrame;
            record.local = rect;
            record.WindowId = id;

            int framesBefore = frames.Count;
            int rootsBefore = roots.Count;
            int? savedWindow = currentWindow;
            var frame = new GUIFrame(GUIFrame.Kind.Window, screenFrame, rect.x, rect.y);
            frames.Add(frame);
            var root = new LayoutRoot(LayoutRoot.Kind.Window, frame, new Rect(0f, 0f, rect.width, rect.height),
                                      style != null ? style.padding : null);
            root.framesBefore = framesBefore;
            roots.Add(root);
            currentWindow = id;
            UpdateMouse();
            Rect result = rect;
            try {
                // The window function runs at once, inside the call that draws the window, unlike
                // Unity, which runs window functions after the behaviour's OnGUI code.
                if (func != null) func(id);
            } finally {
                while (roots.Count > rootsBefore + 1) CloseRoot(roots[roots.Count - 1]);
                roots.Remove(root);
                if (layout) {
                    Vector2 size = root.ArrangeToFit(rect.width, rect.height, options);
                    result = new Rect(rect.x, rect.y, size.x, size.y);
                    record.local = result;
                } else {
                    root.Arrange();
                }
                if (frames.Count > framesBefore) frames.RemoveRange(framesBefore, frames.Count - framesBefore);
                currentWindow = savedWindow;
                UpdateMouse();
            }
            return result;
        }

        /// <summary>Keeps Event.current.mousePosition relative to the current group, area or window.</summary>
        private static void UpdateMouse() {
            if (!inPass || passEvent == null || !ReferenceEquals(Event.current, passEvent)) return;
            float ox, oy;
            CurrentFrame.Origin(out ox, out oy);
            passEvent.mousePosition = new Vector2(MousePosition.x - ox, MousePosition.y - oy);
        }

        /// <summary>A point of the current frame in screen coordinates (GUI.matrix applied).</summary>
        internal static Vector2 ToScreen(Vector2 p) {
            float ox, oy;
            CurrentFrame.Origin(out ox, out oy);
            Vector3 s = GUI.matrix.MultiplyPoint3x4(new Vector3(p.x + ox, p.y + oy, 0f));
            return new Vector2(s.x, s.y);
        }

        // ------------------------------------------------------------------------------------------
        // Rects
        // ------------------------------------------------------------------------------------------

        private static bool TryResolveNow(GUIControlRecord r) {
            if (r.resolved) return true;
            if (r.entry != null && (r.root == null || !r.root.arranged)) return false;
            if (!r.frame.Resolvable) return false;
            Resolve(r);
            return true;
        }

        private static void Resolve(GUIControlRecord r) {
            Rect local = r.entry != null ? new Rect(r.entry.x, r.entry.y, r.entry.w, r.entry.h) : r.local;
            float ox = 0f, oy = 0f;
            if (r.frame != null) r.frame.Origin(out ox, out oy);
            float x = local.x + ox, y = local.y + oy;
            r.Clipped = local.width > 0f && local.height > 0f && r.frame != null
                        && !r.frame.Shows(x, y, local.width, local.height);
            Matrix4x4 m = r.matrix;
            if (m.isIdentity) {
                r.Rect = new Rect(x, y, local.width, local.height);
            } else {
                Vector3 p0 = m.MultiplyPoint3x4(new Vector3(x, y, 0f));
                Vector3 p1 = m.MultiplyPoint3x4(new Vector3(x + local.width, y, 0f));
                Vector3 p2 = m.MultiplyPoint3x4(new Vector3(x, y + local.height, 0f));
                Vector3 p3 = m.MultiplyPoint3x4(new Vector3(x + local.width, y + local.height, 0f));
                float minX = Math.Min(Math.Min(p0.x, p1.x), Math.Min(p2.x, p3.x));
                float maxX = Math.Max(Math.Max(p0.x, p1.x), Math.Max(p2.x, p3.x));
                float minY = Math.Min(Math.Min(p0.y, p1.y), Math.Min(p2.y, p3.y));
                float maxY = Math.Max(Math.Max(p0.y, p1.y), Math.Max(p2.y, p3.y));
                r.Rect = new Rect(minX, minY, maxX - minX, maxY - minY);
            }
            r.resolved = r.entry == null || (r.root != null && r.root.arranged);
        }

        // ------------------------------------------------------------------------------------------
        // Input answered by controls
        // ------------------------------------------------------------------------------------------

        /// <summary>Marks a control clickable; true when the pending click is meant for it and it is enabled.</summary>
        internal static bool Clicked(GUIControlRecord r) {
            r.Clickable = true;
            string key = r.ClickText;
            int occurrence;
            clickOccurrences.TryGetValue(key, out occurrence);
            clickOccurrences[key] = occurrence + 1;
            r.occurrence = occurrence;
            if (pendingClick == null || clickDoneThisPass) return false;
            bool match = clickTarget != null
                ? key == clickTarget.text && occurrence == clickTarget.occurrence
                : key == pendingClick && (pendingNth < 0 || occurrence == pendingNth);
            if (!match) return false;
            pendingClick = null;
            clickDoneThisPass = true;
            clickedRecord = r;
            clickedEnabled = r.Enabled;
            if (!r.Enabled) return false;
            GUI.changed = true;
            return true;
        }

        private static ClickTarget FindClickTarget(List<GUIControlRecord> list, string text) {
            GUIControlRecord best = null;
            int bestRank = int.MaxValue;
            string plainText = NoBrackets(text);
            foreach (GUIControlRecord r in list) {
                if (!r.Clickable) continue;
                string key = r.ClickText;
                int rank = MatchRank(key, text);
                if (rank < 0) {
                    rank = MatchRank(NoBrackets(key), plainText);
                    if (rank >= 0) rank += 3;
                }
                if (rank < 0) continue;
                if (!r.Enabled || r.Clipped) rank += 10;
                if (rank < bestRank) {
                    bestRank = rank;
                    best = r;
                }
            }
            return best == null ? null : new ClickTarget { text = best.ClickText, occurrence = pendingNth >= 0 ? pendingNth : best.occurrence };
        }

        private static int MatchRank(string key, string text) {
            if (key == text) return 0;
            if (string.Equals(key, text, StringComparison.OrdinalIgnoreCase)) return 1;
            if (text.Length > 0 && key.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0) return 2;
            return -1;
        }

        private static string NoBrackets(string s) {
            return s.Replace("[", string.Empty).Replace("]", string.Empty);
        }

        private static void ChooseTypeTarget() {
            typeTargetName = null;
            typeTargetIndex = 0;
            if (pendingType == null) return;
            bool byName = false, byIndex = false;
            foreach (GUIControlRecord r in previousPass) {
                if (r.textFieldIndex < 0) continue;
                if (focusedName != null && r.Name == focusedName) byName = true;
                if (focusedIndex >= 0 && r.textFieldIndex == focusedIndex) byIndex = true;
            }
            if (pendingTypeIndex >= 0) typeTargetIndex = pendingTypeIndex;
            else if (byName) typeTargetName = focusedName;
            else if (byIndex) typeTargetIndex = focusedIndex;
        }

        /// <summary>Marks a text field; answers queued typing when the field is the target.</summary>
        internal static string TextInput(GUIControlRecord r, string value, int maxLength) {
            if (value == null) value = string.Empty;
            r.textFieldIndex = textFieldCounter++;
            r.Focused = focusedName != null ? r.Name == focusedName : focusedIndex >= 0 && r.textFieldIndex == focusedIndex;
            if (pendingType == null || !r.Enabled) return value;
            bool target = typeTargetName != null ? r.Name == typeTargetName : r.textFieldIndex == typeTargetIndex;
            if (!target) return value;
            string typed = pendingType;
            if (maxLength > 0 && typed.Length > maxLength) typed = typed.Substring(0, maxLength);
            pendingType = null;
            if (typed != value) GUI.changed = true;
            if (!string.IsNullOrEmpty(r.Name)) {
                focusedName = r.Name;
                focusedIndex = -1;
            } else {
                focusedName = null;
                focusedIndex = r.textFieldIndex;
            }
            keyboardControlId = r.ControlId;
            r.Focused = true;
            return typed;
        }

        /// <summary>Marks a slider; answers a queued value for its number.</summary>
        internal static float SliderInput(GUIControlRecord r, float value, float start, float end) {
            r.SliderIndex = sliderCounter++;
            float lo = Math.Min(start, end), hi = Math.Max(start, end);
            float v = value;
            float queued;
            if (r.Enabled && pendingSliders.TryGetValue(r.SliderIndex, out queued)) {
                pendingSliders.Remove(r.SliderIndex);
                v = Math.Max(lo, Math.Min(hi, queued));
                if (v != value) GUI.changed = true;
            }
            r.Text = FormatNumber(v);
            r.Detail = "(" + FormatNumber(start) + ".." + FormatNumber(end) + ")";
            return v;
        }

        internal static string FormatNumber(float v) {
            return v.ToString("0.###", CultureInfo.InvariantCulture);
        }

        // ------------------------------------------------------------------------------------------
        // State used by GUI and GUIUtility
        // ------------------------------------------------------------------------------------------

        internal static int NextControlId() { return ++controlIdCounter; }

        internal static void SetNextControlName(string name) { pendingControlName = name; }

        internal static void FocusControl(string name) {
            focusedName = string.IsNullOrEmpty(name) ? null : name;
            focusedIndex = -1;
            keyboardControlId = focusedName == null ? 0 : -1;
        }

        internal static int KeyboardControl {
            get { return keyboardControlId; }
            set {
                keyboardControlId = value;
                if (value == 0) {
                    focusedName = null;
                    focusedIndex = -1;
                }
            }
        }

        internal static void ClearFocus() { KeyboardControl = 0; }

        /// <summary>GUI.depth changed: it applies to the whole behaviour when the driver marks behaviours.</summary>
        internal static void DepthChanged(int depth) {
            if (!ownerKnown) return;
            depthByOwner[currentOwner] = depth;
            for (int i = segmentStart; i < records.Count; i++) records[i].Depth = depth;
        }
    }
}
