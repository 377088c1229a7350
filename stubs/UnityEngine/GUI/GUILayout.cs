// Unity engine stand-in: GUILayout, a simple real layout (areas, groups, scroll views, spaces, size options) over the GUI recorder.
namespace UnityEngine
{
    /// <summary>
    /// Controls placed by a layout: vertical and horizontal groups, areas, scroll views, Space and
    /// FlexibleSpace, Width/Height options. The rects are worked out when the area, window or
    /// pass ends, so the recorded rects are plausible; the controls answer input as the GUI ones do.
    /// </summary>
    public static class GUILayout
    {
        private static GUIContent C(string text) { return new GUIContent(text); }
        private static GUIContent C(Texture image) { return new GUIContent(image); }

        // ---- Label, Box ---------------------------------------------------------------------------

        public static void Label(string text, params GUILayoutOption[] options) { Label(C(text), GUI.skin.label, options); }
        public static void Label(Texture image, params GUILayoutOption[] options) { Label(C(image), GUI.skin.label, options); }
        public static void Label(GUIContent content, params GUILayoutOption[] options) { Label(content, GUI.skin.label, options); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { Label(C(text), style, options); }
        public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) { Label(C(image), style, options); }

        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) {
            GUIRecorder.PlaceLayout("Label", content, style ?? GUI.skin.label, options);
        }

        public static void Box(string text, params GUILayoutOption[] options) { Box(C(text), GUI.skin.box, options); }
        public static void Box(Texture image, params GUILayoutOption[] options) { Box(C(image), GUI.skin.box, options); }
        public static void Box(GUIContent content, params GUILayoutOption[] options) { Box(content, GUI.skin.box, options); }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { Box(C(text), style, options); }
        public static void Box(Texture image, GUIStyle style, params GUILayoutOption[] options) { Box(C(image), style, options); }

        public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options) {
            GUIRecorder.PlaceLayout("Box", content, style ?? GUI.skin.box, options);
        }

        // ---- Button, Toggle -----------------------------------------------------------------------

        public static bool Button(string text, params GUILayoutOption[] options) { return Button(C(text), GUI.skin.button, options); }
        public static bool Button(Texture image, params GUILayoutOption[] options) { return Button(C(image), GUI.skin.button, options); }
        public static bool Button(GUIContent content, params GUILayoutOption[] options) { return Button(content, GUI.skin.button, options); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return Button(C(text), style, options); }
        public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) { return Button(C(image), style, options); }

        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) {
            return GUIRecorder.Clicked(GUIRecorder.PlaceLayout("Button", content, style ?? GUI.skin.button, options));
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return Toggle(value, C(text), GUI.skin.toggle, options); }
        public static bool Toggle(bool value, Texture image, params GUILayoutOption[] options) { return Toggle(value, C(image), GUI.skin.toggle, options); }
        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) { return Toggle(value, content, GUI.skin.toggle, options); }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return Toggle(value, C(text), style, options); }
        public static bool Toggle(bool value, Texture image, GUIStyle style, params GUILayoutOption[] options) { return Toggle(value, C(image), style, options); }

        public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options) {
            return GUI.DoToggle(GUIRecorder.PlaceLayout("Toggle", content, style ?? GUI.skin.toggle, options), value);
        }

        // ---- Text fields --------------------------------------------------------------------------

        public static string TextField(string text, params GUILayoutOption[] options) { return TextField(text, -1, GUI.skin.textField, options); }
        public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return TextField(text, maxLength, GUI.skin.textField, options); }
        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return TextField(text, -1, style, options); }

        public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) {
            GUIControlRecord r = GUIRecorder.PlaceLayout("TextField", C(text ?? string.Empty), style ?? GUI.skin.textField, options);
            return GUI.DoTextField(r, text, maxLength);
        }

        // ---- Sliders and scrollbars ---------------------------------------------------------------

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) {
            return HorizontalSlider(value, leftValue, rightValue, GUI.skin.horizontalSlider, GUI.skin.horizontalSliderThumb, options);
        }

        /// <summary>
        /// The thumb style is ignored here, because only the slider style reaches the recorder;
        /// Unity draws the slider's thumb with it.
        /// </summary>
        public static float HorizontalSlider(float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb, params GUILayoutOption[] options) {
            GUIControlRecord r = GUIRecorder.PlaceLayout("HorizontalSlider", null, slider ?? GUI.skin.horizontalSlider, options);
            return GUIRecorder.SliderInput(r, value, leftValue, rightValue);
        }

        public static float VerticalSlider(float value, float topValue, float bottomValue, params GUILayoutOption[] options) {
            return VerticalSlider(value, topValue, bottomValue, GUI.skin.verticalSlider, GUI.skin.verticalSliderThumb, options);
        }

        /// <summary>
        /// As with the horizontal slider, the thumb style is dropped here, unlike Unity, which
        /// draws the thumb with it.
        /// </summary>
        public static float VerticalSlider(float value, float topValue, float bottomValue, GUIStyle slider, GUIStyle thumb, params GUILayoutOption[] options) {
            GUIControlRecord r = GUIRecorder.PlaceLayout("VerticalSlider", null, slider ?? GUI.skin.verticalSlider, options);
            return GUIRecorder.SliderInput(r, value, topValue, bottomValue);
        }

        public static float HorizontalScrollbar(float value, float size, float leftValue, float rightValue, params GUILayoutOption[] options) {
            return HorizontalScrollbar(value, size, leftValue, rightValue, GUI.skin.horizontalScrollbar, options);
        }

        public static float HorizontalScrollbar(float value, float size, float leftValue, float rightValue, GUIStyle style, params GUILayoutOption[] options) {
            GUIControlRecord r = GUIRecorder.PlaceLayout("HorizontalScrollbar", null, style ?? GUI.skin.horizontalScrollbar, options);
            return GUI.DoScrollbar(r, value, size, leftValue, rightValue);
        }

        // ---- Spaces -------------------------------------------------------------------------------

        /// <summary>A fixed gap along the current group's direction.</summary>
        public static void Space(float pixels) {
            GUIRecorder.AddSpace(pixels);
        }

        /// <summary>A gap that takes all the room left in the current group.</summary>
        public static void FlexibleSpace() {
            GUIRecorder.AddFlexibleSpace();
        }

        // ---- Groups -------------------------------------------------------------------------------

        public static void BeginHorizontal(params GUILayoutOption[] options) { BeginHorizontal(GUIContent.none, GUIStyle.none, options); }

        public static void BeginHorizontal(GUIContent content, GUIStyle style, params GUILayoutOption[] options) {
            GUIRecorder.BeginLayoutGroup(false, content, style, options);
        }

        public static void EndHorizontal() {
            GUIRecorder.EndLayoutGroup();
        }

        public static void BeginVertical(params GUILayoutOption[] options) { BeginVertical(GUIContent.none, GUIStyle.none, options); }

        public static void BeginVertical(GUIContent content, GUIStyle style, params GUILayoutOption[] options) {
            GUIRecorder.BeginLayoutGroup(true, content, style, options);
        }

        public static void EndVertical() {
            GUIRecorder.EndLayoutGroup();
        }

        // ---- Areas --------------------------------------------------------------------------------

        public static void BeginArea(Rect screenRect) { BeginArea(screenRect, GUIContent.none, GUIStyle.none); }

        /// <summary>Starts a layout at a fixed rect (relative to the current group).</summary>
        public static void BeginArea(Rect screenRect, GUIContent content, GUIStyle style) {
            GUIRecorder.BeginArea(screenRect, content, style);
        }

        public static void EndArea() {
            GUIRecorder.EndArea();
        }

        // ---- Scroll views -------------------------------------------------------------------------

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) {
            return BeginScrollView(scrollPosition, false, false, GUI.skin.horizontalScrollbar, GUI.skin.verticalScrollbar, GUI.skin.scrollView, options);
        }

        /// <summary>Starts a scroll view in the layout; returns the scroll position, kept within the content of the last pass.</summary>
        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical,
                                              GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, GUIStyle background,
                                              params GUILayoutOption[] options) {
            // Both always-show flags and both scrollbar styles are ignored, since only the
            // background style and options are passed on; in Unity the flags keep the scrollbars
            // visible even when the content fits, and the two styles draw those bars.
            return GUIRecorder.BeginLayoutScroll(scrollPosition, background, options);
        }

        public static void EndScrollView() {
            GUIRecorder.EndLayoutScroll();
        }

        // ---- Windows ------------------------------------------------------------------------------

        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) { return Window(id, screenRect, func, C(text), GUI.skin.window, options); }
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, Texture image, params GUILayoutOption[] options) { return Window(id, screenRect, func, C(image), GUI.skin.window, options); }
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, GUIContent content, params GUILayoutOption[] options) { return Window(id, screenRect, func, content, GUI.skin.window, options); }
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] options) { return Window(id, screenRect, func, C(text), style, options); }
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, Texture image, GUIStyle style, params GUILayoutOption[] options) { return Window(id, screenRect, func, C(image), style, options); }

        /// <summary>Runs the window function inside the window and returns its rect grown to fit the content.</summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, GUIContent content, GUIStyle style, params GUILayoutOption[] options) {
            return GUIRecorder.RunWindow(id, screenRect, func, content, style ?? GUI.skin.window, true, options);
        }

        // ---- Options ------------------------------------------------------------------------------

        public static GUILayoutOption Width(float width) { return new GUILayoutOption(GUILayoutOption.Kind.FixedWidth, width); }
        /// <summary>
        /// Only fixed Width and Height options exist in this stub, while Unity's GUILayout also
        /// offers MinWidth, MaxWidth, MinHeight, MaxHeight, ExpandWidth and ExpandHeight.
        /// </summary>
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(GUILayoutOption.Kind.FixedHeight, height); }
    }
}
