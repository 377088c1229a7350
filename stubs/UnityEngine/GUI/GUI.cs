// Unity engine stand-in: GUI, the immediate-mode controls at fixed rects; each call is recorded by GUIRecorder and answers the host's input.
namespace UnityEngine
{
    /// <summary>
    /// Controls at given rects. Nothing is drawn: every control is recorded (kind, text, tooltip, rect, window)
    /// for the screen print. Buttons and toggles answer the host's clicks, text fields its typing, sliders the
    /// values it sets. GUI.enabled false makes a control unclickable.
    /// </summary>
    public static class GUI
    {
        /// <summary>The body of a window; gets the window's id.</summary>
        public delegate void WindowFunction(int id);

        private static GUISkin skinValue;
        private static bool enabledValue = true;
        private static Color colorValue = new Color(1f, 1f, 1f, 1f);
        private static Color backgroundColorValue = new Color(1f, 1f, 1f, 1f);
        private static Matrix4x4 matrixValue = Matrix4x4.identity;
        internal static int depthValue;

        /// <summary>The skin controls use; setting null restores the default skin.</summary>
        public static GUISkin skin {
            get { return skinValue == null ? GUIRecorder.DefaultSkin : skinValue; }
            set { skinValue = value == null ? null : value; }
        }

        /// <summary>False draws controls disabled: they cannot be clicked, typed into or slid.</summary>
        public static bool enabled {
            get { return enabledValue; }
            set { enabledValue = value; }
        }

        /// <summary>Set when a control's value changed (click, toggle flip, typing, slider).</summary>
        public static bool changed { get; set; }

        public static Color color {
            get { return colorValue; }
            set { colorValue = value; }
        }

        public static Color backgroundColor {
            get { return backgroundColorValue; }
            set { backgroundColorValue = value; }
        }

        /// <summary>Transform of the GUI (applied to the recorded rects).</summary>
        public static Matrix4x4 matrix {
            get { return matrixValue; }
            set { matrixValue = value; }
        }

        /// <summary>Sorting depth of the current behaviour's GUI (higher is behind).</summary>
        public static int depth {
            get { return depthValue; }
            set {
                depthValue = value;
                GUIRecorder.DepthChanged(value);
            }
        }

        /// <summary>The tooltip of the control under the mouse.</summary>
        public static string tooltip {
            get { return GUIRecorder.Tooltip; }
            set { GUIRecorder.Tooltip = value; }
        }

        internal static void ResetState() {
            skinValue = null;
            enabledValue = true;
            changed = false;
            colorValue = new Color(1f, 1f, 1f, 1f);
            backgroundColorValue = new Color(1f, 1f, 1f, 1f);
            matrixValue = Matrix4x4.identity;
        }

        internal static GUIContent Content(string text) { return new GUIContent(text); }
        internal static GUIContent Content(Texture image) { return new GUIContent(image); }

        // ---- Label, Box --------------------------------------------------------------------------

        public static void Label(Rect position, string text) { Label(position, Content(text), skin.label); }
        public static void Label(Rect position, Texture image) { Label(position, Content(image), skin.label); }
        public static void Label(Rect position, GUIContent content) { Label(position, content, skin.label); }
        public static void Label(Rect position, string text, GUIStyle style) { Label(position, Content(text), style); }
        public static void Label(Rect position, Texture image, GUIStyle style) { Label(position, Content(image), style); }

        /// <summary>
        /// The style is ignored: only the kind, content and rect go to the recorder, while Unity
        /// draws the label with the style.
        /// </summary>
        public static void Label(Rect position, GUIContent content, GUIStyle style) {
            GUIRecorder.Place("Label", content, position);
        }

        public static void Box(Rect position, string text) { Box(position, Content(text), skin.box); }
        public static void Box(Rect position, Texture image) { Box(position, Content(image), skin.box); }
        public static void Box(Rect position, GUIContent content) { Box(position, content, skin.box); }
        public static void Box(Rect position, string text, GUIStyle style) { Box(position, Content(text), style); }
        public static void Box(Rect position, Texture image, GUIStyle style) { Box(position, Content(image), style); }

        public static void Box(Rect position, GUIContent content, GUIStyle style) {
            GUIRecorder.Place("Box", content, position);
        }

        // ---- Button, Toggle ------------------------------------------------------------------------

        public static bool Button(Rect position, string text) { return Button(position, Content(text), skin.button); }
        public static bool Button(Rect position, Texture image) { return Button(position, Content(image), skin.button); }
        public static bool Button(Rect position, GUIContent content) { return Button(position, content, skin.button); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, Content(text), style); }
        public static bool Button(Rect position, Texture image, GUIStyle style) { return Button(position, Content(image), style); }

        /// <summary>
        /// Unity answers mouse events inside the rect and styles the button; here the style is
        /// ignored and the result comes only from the recorder's click matching on the placed
        /// record.
        /// </summary>
        public static bool Button(Rect position, GUIContent content, GUIStyle style) {
            return GUIRecorder.Clicked(GUIRecorder.Place("Button", content, position));
        }

        public static bool Toggle(Rect position, bool value, string text) { return Toggle(position, value, Content(text), skin.toggle); }
        public static bool Toggle(Rect position, bool value, Texture image) { return Toggle(position, value, Content(image), skin.toggle); }
        public static bool Toggle(Rect position, bool value, GUIContent content) { return Toggle(position, value, content, skin.toggle); }
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Toggle(position, value, Content(text), style); }
        public static bool Toggle(Rect position, bool value, Texture image, GUIStyle style) { return Toggle(position, value, Content(image), style); }

        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) {
            return DoToggle(GUIRecorder.Place("Toggle", content, position), value);
        }

        internal static bool DoToggle(GUIControlRecord record, bool value) {
            bool result = GUIRecorder.Clicked(record) ? !value : value;
            record.On = result;
            return result;
        }

        // ---- Text fields --------------------------------------------------------------------------

        public static string TextField(Rect position, string text) { return TextField(position, text, -1, skin.textField); }
        public static string TextField(Rect position, string text, int maxLength) { return TextField(position, text, maxLength, skin.textField); }
        public static string TextField(Rect position, string text, GUIStyle style) { return TextField(position, text, -1, style); }

        /// <summary>
        /// The style is ignored; maxLength is passed on to the recorder's text input, and the
        /// shorter overloads pass -1, which in Unity means no limit.
        /// </summary>
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style) {
            return DoTextField(GUIRecorder.Place("TextField", Content(text), position), text, maxLength);
        }

        internal static string DoTextField(GUIControlRecord record, string value, int maxLength) {
            string result = GUIRecorder.TextInput(record, value, maxLength);
            record.Text = result;
            return result;
        }

        // ---- Sliders and scrollbars ---------------------------------------------------------------

        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) {
            return HorizontalSlider(position, value, leftValue, rightValue, skin.horizontalSlider, skin.horizontalSliderThumb);
        }

        /// <summary>
        /// The slider and thumb styles are ignored, while Unity draws and hit-tests the slider with
        /// them.
        /// </summary>
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb) {
            return GUIRecorder.SliderInput(GUIRecorder.Place("HorizontalSlider", null, position), value, leftValue, rightValue);
        }

        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) {
            return VerticalSlider(position, value, topValue, bottomValue, skin.verticalSlider, skin.verticalSliderThumb);
        }

        public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue, GUIStyle slider, GUIStyle thumb) {
            return GUIRecorder.SliderInput(GUIRecorder.Place("VerticalSlider", null, position), value, topValue, bottomValue);
        }

        public static float HorizontalScrollbar(Rect position, float value, float size, float leftValue, float rightValue) {
            return HorizontalScrollbar(position, value, size, leftValue, rightValue, skin.horizontalScrollbar);
        }

        public static float HorizontalScrollbar(Rect position, float value, float size, float leftValue, float rightValue, GUIStyle style) {
            return DoScrollbar(GUIRecorder.Place("HorizontalScrollbar", null, position), value, size, leftValue, rightValue);
        }

        /// <summary>
        /// The scrollbar never moves: the value is returned as passed and only recorded with its
        /// size and range, whereas a Unity scrollbar returns the dragged value and sizes its thumb
        /// from size.
        /// </summary>
        internal static float DoScrollbar(GUIControlRecord record, float value, float size, float start, float end) {
            record.Text = GUIRecorder.FormatNumber(value);
            record.Detail = "size:" + GUIRecorder.FormatNumber(size) + " (" + GUIRecorder.FormatNumber(start) + ".." + GUIRecorder.FormatNumber(end) + ")";
            return value;
        }

        // ---- Groups -------------------------------------------------------------------------------

        public static void BeginGroup(Rect position) { BeginGroup(position, GUIContent.none, GUIStyle.none); }

        /// <summary>Starts a group: controls inside use coordinates relative to its corner.</summary>
        public static void BeginGroup(Rect position, GUIContent content, GUIStyle style) {
            GUIRecorder.BeginGroup(position, content, style, GUIFrame.Kind.Group, position.x, position.y);
        }

        public static void EndGroup() {
            GUIRecorder.EndGroup(GUIFrame.Kind.Group);
        }

        // ---- Windows ------------------------------------------------------------------------------

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return Window(id, clientRect, func, Content(text), skin.window); }
        public static Rect Window(int id, Rect clientRect, WindowFunction func, Texture image) { return Window(id, clientRect, func, Content(image), skin.window); }
        public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content) { return Window(id, clientRect, func, content, skin.window); }
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) { return Window(id, clientRect, func, Content(text), style); }
        public static Rect Window(int id, Rect clientRect, WindowFunction func, Texture image, GUIStyle style) { return Window(id, clientRect, func, Content(image), style); }

        /// <summary>Records the window and runs its function inside it; returns the rect unchanged.</summary>
        public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content, GUIStyle style) {
            return GUIRecorder.RunWindow(id, clientRect, func, content, style ?? skin.window, false, null);
        }

        /// <summary>
        /// The body is empty, so window order never changes; in Unity this raises the window above
        /// the others.
        /// </summary>
        public static void BringWindowToFront(int windowID) { }

        /// <summary>
        /// The body is empty; in Unity this sends the window behind the others.
        /// </summary>
        public static void BringWindowToBack(int windowID) { }

        /// <summary>
        /// The body is empty, so no window takes focus through it; in Unity this gives the window
        /// keyboard focus.
        /// </summary>
        public static void FocusWindow(int windowID) { }

        /// <summary>Takes keyboard focus away from windows.</summary>
        public static void UnfocusWindow() {
            GUIRecorder.ClearFocus();
        }

        // ---- Focus --------------------------------------------------------------------------------

        /// <summary>Names the next control drawn (for FocusControl).</summary>
        public static void SetNextControlName(string name) {
            GUIRecorder.SetNextControlName(name);
        }

        /// <summary>Gives keyboard focus to the named control: queued typing goes to it.</summary>
        public static void FocusControl(string name) {
            GUIRecorder.FocusControl(name);
        }
    }
}
