// Unity engine stand-in: GUISkin, the set of styles GUI controls use; FindStyle/GetStyle make any asked-for style on demand.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A set of styles. The built-in styles have plausible default sizes. FindStyle and GetStyle answer every
    /// name: a style the skin does not have yet is made from the closest built-in style (by its name: toggle,
    /// button, textfield, box, window, else label), keeps the name asked for and is kept in the skin.
    /// </summary>
    public class GUISkin : Object
    {
        private readonly Dictionary<string, GUIStyle> styleCache =
            new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

        public GUIStyle box;
        public GUIStyle label;
        public GUIStyle textField;
        public GUIStyle textArea;
        public GUIStyle button;
        public GUIStyle toggle;
        public GUIStyle window;
        public GUIStyle horizontalSlider;
        public GUIStyle horizontalSliderThumb;
        public GUIStyle verticalSlider;
        public GUIStyle verticalSliderThumb;
        public GUIStyle horizontalScrollbar;
        public GUIStyle horizontalScrollbarThumb;
        public GUIStyle horizontalScrollbarLeftButton;
        public GUIStyle horizontalScrollbarRightButton;
        public GUIStyle verticalScrollbar;
        public GUIStyle verticalScrollbarThumb;
        public GUIStyle verticalScrollbarUpButton;
        public GUIStyle verticalScrollbarDownButton;
        public GUIStyle scrollView;

        /// <summary>A skin with the default styles.</summary>
        public GUISkin() {
            name = "GUISkin";
            box = Make("box", 4, 4, 4, 4, 4, 4, 4, 4);
            box.alignment = TextAnchor.UpperCenter;
            label = Make("label", 2, 2, 2, 2, 4, 4, 2, 2);
            textField = Make("textfield", 3, 3, 3, 3, 4, 4, 2, 2);
            textField.clipping = TextClipping.Clip;
            textArea = Make("textarea", 3, 3, 3, 3, 4, 4, 2, 2);
            textArea.wordWrap = true;
            textArea.clipping = TextClipping.Clip;
            button = Make("button", 6, 6, 3, 3, 4, 4, 2, 2);
            button.alignment = TextAnchor.MiddleCenter;
            toggle = Make("toggle", 15, 0, 3, 0, 4, 4, 2, 2);
            window = Make("window", 8, 8, 20, 8, 0, 0, 0, 0);
            window.alignment = TextAnchor.UpperCenter;
            horizontalSlider = Make("horizontalslider", 0, 0, 0, 0, 4, 4, 4, 4);
            horizontalSlider.fixedHeight = 12f;
            horizontalSliderThumb = Make("horizontalsliderthumb", 0, 0, 0, 0, 0, 0, 0, 0);
            horizontalSliderThumb.fixedWidth = 10f;
            horizontalSliderThumb.fixedHeight = 12f;
            verticalSlider = Make("verticalslider", 0, 0, 0, 0, 4, 4, 4, 4);
            verticalSlider.fixedWidth = 12f;
            verticalSlider.stretchWidth = false;
            verticalSlider.stretchHeight = true;
            verticalSliderThumb = Make("verticalsliderthumb", 0, 0, 0, 0, 0, 0, 0, 0);
            verticalSliderThumb.fixedWidth = 12f;
            verticalSliderThumb.fixedHeight = 10f;
            horizontalScrollbar = Make("horizontalscrollbar", 0, 0, 0, 0, 4, 4, 1, 4);
            horizontalScrollbar.fixedHeight = 15f;
            horizontalScrollbarThumb = Make("horizontalscrollbarthumb", 0, 0, 0, 0, 0, 0, 0, 0);
            horizontalScrollbarThumb.fixedHeight = 15f;
            horizontalScrollbarLeftButton = Make("horizontalscrollbarleftbutton", 0, 0, 0, 0, 0, 0, 0, 0);
            horizontalScrollbarRightButton = Make("horizontalscrollbarrightbutton", 0, 0, 0, 0, 0, 0, 0, 0);
            verticalScrollbar = Make("verticalscrollbar", 0, 0, 0, 0, 1, 4, 4, 4);
            verticalScrollbar.fixedWidth = 15f;
            verticalScrollbar.stretchWidth = false;
            verticalScrollbar.stretchHeight = true;
            verticalScrollbarThumb = Make("verticalscrollbarthumb", 0, 0, 0, 0, 0, 0, 0, 0);
            verticalScrollbarThumb.fixedWidth = 15f;
            verticalScrollbarUpButton = Make("verticalscrollbarupbutton", 0, 0, 0, 0, 0, 0, 0, 0);
            verticalScrollbarDownButton = Make("verticalscrollbardownbutton", 0, 0, 0, 0, 0, 0, 0, 0);
            scrollView = Make("scrollview", 0, 0, 0, 0, 0, 0, 0, 0);
        }

        /// <summary>The style with that name (any case); made from a default if the skin lacks it.</summary>
        public GUIStyle FindStyle(string styleName) {
            if (styleName == null) styleName = string.Empty;
            GUIStyle style = BuiltIn(styleName);
            if (style != null) return style;
            if (styleCache.TryGetValue(styleName, out style)) return style;
            if (style == null) {
                // A name the skin lacks gets a new copy of the closest built-in style, renamed and
                // cached, so FindStyle never gives null here, unlike Unity, whose FindStyle gives
                // null for a style the skin does not have.
                style = new GUIStyle(Closest(styleName));
                style.name = styleName;
                // Names containing "title" get font size 20, a rule of this stub alone, not of
                // Unity; a lookup of "MyTitle" gives a copy of label with fontSize 20.
                if (styleName.IndexOf("title", StringComparison.OrdinalIgnoreCase) >= 0) style.fontSize = 20;
            }
            styleCache[styleName] = style;
            return style;
        }

        /// <summary>Like FindStyle: every name is answered.</summary>
        public GUIStyle GetStyle(string styleName) {
            // Unity's GetStyle reports an error for a name the skin lacks; this stub instead makes
            // and caches the style just as FindStyle does.
            return FindStyle(styleName);
        }

        private GUIStyle BuiltIn(string styleName) {
            switch (styleName.ToLowerInvariant()) {
                case "box": return box;
                case "label": return label;
                case "textfield": return textField;
                case "textarea": return textArea;
                case "button": return button;
                case "toggle": return toggle;
                case "window": return window;
                case "horizontalslider": return horizontalSlider;
                case "horizontalsliderthumb": return horizontalSliderThumb;
                case "verticalslider": return verticalSlider;
                case "verticalsliderthumb": return verticalSliderThumb;
                case "horizontalscrollbar": return horizontalScrollbar;
                case "horizontalscrollbarthumb": return horizontalScrollbarThumb;
                case "horizontalscrollbarleftbutton": return horizontalScrollbarLeftButton;
                case "horizontalscrollbarrightbutton": return horizontalScrollbarRightButton;
                case "verticalscrollbar": return verticalScrollbar;
                case "verticalscrollbarthumb": return verticalScrollbarThumb;
                case "verticalscrollbarupbutton": return verticalScrollbarUpButton;
                case "verticalscrollbardownbutton": return verticalScrollbarDownButton;
                case "scrollview": return scrollView;
                default: return null;
            }
        }

        private GUIStyle Closest(string styleName) {
            string n = styleName.ToLowerInvariant();
            if (n.Contains("toggle")) return toggle ?? label;
            if (n.Contains("button")) return button ?? label;
            if (n.Contains("textfield")) return textField ?? label;
            if (n.Contains("textarea")) return textArea ?? label;
            if (n.Contains("box")) return box ?? label;
            if (n.Contains("window")) return window ?? label;
            return label ?? GUIStyle.none;
        }

        private static GUIStyle Make(string styleName, int padL, int padR, int padT, int padB,
                                     int marL, int marR, int marT, int marB) {
            return new GUIStyle {
                name = styleName,
                padding = new RectOffset(padL, padR, padT, padB),
                margin = new RectOffset(marL, marR, marT, marB),
            };
        }
    }
}
