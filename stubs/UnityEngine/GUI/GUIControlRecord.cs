// Unity engine stand-in: GUIControlRecord, one control drawn in an OnGUI pass as the GUI recorder keeps it for the screen print.
using System.Globalization;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// One control drawn in an OnGUI pass: what it is, what it shows and where (screen pixels, top-left
    /// origin, after groups, areas, windows, scroll views and GUI.matrix).
    /// </summary>
    public class GUIControlRecord
    {
        /// <summary>Button, Toggle, Label, Box, TextField, HorizontalSlider, VerticalSlider, HorizontalScrollbar,
        /// Window. A group or area with a text is recorded as a Box.</summary>
        public string Kind;
        /// <summary>The text shown (a field's value, a slider's value).</summary>
        public string Text = string.Empty;
        public string Tooltip = string.Empty;
        /// <summary>The name of the content's image, if any.</summary>
        public string Image;
        /// <summary>Screen rect in GUI pixels.</summary>
        public Rect Rect;
        /// <summary>The id of the window the control is drawn in, or null outside windows.</summary>
        public int? Window;
        /// <summary>The window's own id, for a Window record.</summary>
        public int? WindowId;
        /// <summary>GUI.depth of the behaviour that drew it (higher is behind).</summary>
        public int Depth;
        /// <summary>False when drawn with GUI.enabled false.</summary>
        public bool Enabled = true;
        /// <summary>True for controls a click can answer (buttons, toggles).</summary>
        public bool Clickable;
        /// <summary>Toggle state; null for other controls.</summary>
        public bool? On;
        /// <summary>The name given by GUI.SetNextControlName.</summary>
        public string Name;
        /// <summary>True for the text field that has keyboard focus.</summary>
        public bool Focused;
        /// <summary>The slider's number in its pass (for QueueSlider), else -1.</summary>
        public int SliderIndex = -1;
        /// <summary>Extra facts: slider range, scrollbar size.</summary>
        public string Detail;
        /// <summary>GUI.color alpha when drawn.</summary>
        public float Alpha = 1f;
        /// <summary>True when the control lies wholly outside its group, area, window or scroll view (not seen, not clickable first).</summary>
        public bool Clipped;
        /// <summary>Drawing order in its pass.</summary>
        public int Sequence;
        public int ControlId;

        // Placement, resolved at the end of the pass.
        internal GUIFrame frame;
        internal Rect local;
        internal LayoutEntry entry;
        internal LayoutRoot root;
        internal Matrix4x4 matrix;
        internal int textFieldIndex = -1;
        internal int occurrence;
        internal bool resolved;

        /// <summary>The text a click matches: the text, else the image name.</summary>
        public string ClickText {
            get { return string.IsNullOrEmpty(Text) && Image != null ? Image : Text; }
        }

        /// <summary>One readable line: [Kind] "text" (x,y,w,h) tip:"..." win:3 disabled.</summary>
        public override string ToString() {
            var sb = new StringBuilder();
            sb.Append('[').Append(Kind);
            if (SliderIndex >= 0) sb.Append(" #").Append(SliderIndex);
            sb.Append(']');
            if (!string.IsNullOrEmpty(Text)) sb.Append(" \"").Append(Escape(Text)).Append('"');
            if (!string.IsNullOrEmpty(Image)) sb.Append(" image:\"").Append(Escape(Image)).Append('"');
            if (On.HasValue) sb.Append(On.Value ? " on" : " off");
            if (!string.IsNullOrEmpty(Detail)) sb.Append(' ').Append(Detail);
            sb.Append(" (").Append(N(Rect.x)).Append(',').Append(N(Rect.y)).Append(',')
              .Append(N(Rect.width)).Append(',').Append(N(Rect.height)).Append(')');
            if (!string.IsNullOrEmpty(Tooltip)) sb.Append(" tip:\"").Append(Escape(Tooltip)).Append('"');
            if (WindowId.HasValue) sb.Append(" id:").Append(WindowId.Value);
            if (Window.HasValue) sb.Append(" win:").Append(Window.Value);
            if (!string.IsNullOrEmpty(Name)) sb.Append(" name:").Append(Name);
            if (Focused) sb.Append(" focused");
            if (Depth != 0) sb.Append(" depth:").Append(Depth);
            if (Alpha < 0.999f) sb.Append(" alpha:").Append(Alpha.ToString("0.##", CultureInfo.InvariantCulture));
            if (!Enabled) sb.Append(" disabled");
            if (Clipped) sb.Append(" clipped");
            return sb.ToString();
        }

        private static string N(float v) {
            return ((int)System.Math.Round(v)).ToString(CultureInfo.InvariantCulture);
        }

        private static string Escape(string s) {
            return s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", string.Empty).Replace("\n", "\\n").Replace("\t", " ");
        }
    }
}
