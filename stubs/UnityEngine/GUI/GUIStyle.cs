// Unity engine stand-in: GUIStyle, how a control looks; CalcSize/CalcHeight estimate text size (7 px a character, 20 px a line).
using System;

namespace UnityEngine
{
    /// <summary>
    /// The look of a control: states, offsets, font, alignment and sizing flags. Nothing is drawn; the sizes
    /// that CalcSize and CalcHeight answer are estimates from the text: 7 px a character and 20 px a line at
    /// the default font size (scaled by fontSize when set), plus the padding.
    /// </summary>
    public class GUIStyle
    {
        internal const float DefaultCharWidth = 6f;
        internal const float DefaultLineHeight = 20f;

        private static GUIStyle noneStyle;

        private string styleName = string.Empty;

        public GUIStyleState normal = new GUIStyleState();
        public GUIStyleState hover = new GUIStyleState();
        public GUIStyleState active = new GUIStyleState();
        public GUIStyleState focused = new GUIStyleState();
        public GUIStyleState onNormal = new GUIStyleState();
        public GUIStyleState onHover = new GUIStyleState();
        public GUIStyleState onActive = new GUIStyleState();
        public GUIStyleState onFocused = new GUIStyleState();

        public RectOffset border = new RectOffset();
        public RectOffset margin = new RectOffset();
        public RectOffset padding = new RectOffset();
        public RectOffset overflow = new RectOffset();

        public Font font;
        public int fontSize;
        public FontStyle fontStyle = FontStyle.Normal;
        public TextAnchor alignment = TextAnchor.UpperLeft;
        public bool wordWrap;
        public bool richText;
        public TextClipping clipping = TextClipping.Overflow;
        public ImagePosition imagePosition = ImagePosition.ImageLeft;
        public Vector2 contentOffset;
        public float fixedWidth;
        public float fixedHeight;
        public bool stretchWidth = true;
        public bool stretchHeight;

        /// <summary>An empty style.</summary>
        public GUIStyle() { }

        /// <summary>A copy of another style (states and offsets are copied, not shared).</summary>
        public GUIStyle(GUIStyle other) {
            if (other == null) return;
            styleName = other.styleName;
            normal = other.normal.Copy();
            hover = other.hover.Copy();
            active = other.active.Copy();
            focused = other.focused.Copy();
            onNormal = other.onNormal.Copy();
            onHover = other.onHover.Copy();
            onActive = other.onActive.Copy();
            onFocused = other.onFocused.Copy();
            border = other.border.Copy();
            margin = other.margin.Copy();
            padding = other.padding.Copy();
            overflow = other.overflow.Copy();
            font = other.font;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            richText = other.richText;
            clipping = other.clipping;
            imagePosition = other.imagePosition;
            contentOffset = other.contentOffset;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
            stretchWidth = other.stretchWidth;
            stretchHeight = other.stretchHeight;
        }

        /// <summary>The style with no margins, paddings or background.</summary>
        public static GUIStyle none {
            get {
                if (noneStyle == null)
                    noneStyle = new GUIStyle { name = "none", stretchWidth = false };
                return noneStyle;
            }
        }

        /// <summary>The style's name (what GUISkin.FindStyle looks for).</summary>
        public string name {
            get { return styleName; }
            set { styleName = value ?? string.Empty; }
        }

        /// <summary>True when the height depends on the width (word wrap).</summary>
        public bool isHeightDependantOnWidth {
            get { return fixedHeight == 0f && wordWrap && imagePosition != ImagePosition.ImageOnly; }
        }

        /// <summary>A style by name from the current skin (GUI.skin.GetStyle); made on demand.</summary>
        public static implicit operator GUIStyle(string str) {
            return GUI.skin.GetStyle(str);
        }

        internal float CharWidth {
            get {
                // Widths are estimates: half of fontSize per character, or 6 px when fontSize is
                // 0, times 1.1 for bold, so fontSize 14 gives 7 px and bold 7.7 px; Unity measures
                // the glyphs of the actual font instead.
                float w = fontSize > 0 ? fontSize * 0.5f : DefaultCharWidth;
                if (fontStyle == FontStyle.Bold || fontStyle == FontStyle.BoldAndItalic) w *= 1.1f;
                return w;
            }
        }

        internal float LineHeight {
            // Line height is fontSize times 1.43, rounded, or 20 px when fontSize is 0; fontSize
            // 14 gives 20.02, rounded to 20, whereas Unity takes the line height from the font.
            get { return fontSize > 0 ? (float)Math.Round(fontSize * 1.43f) : DefaultLineHeight; }
        }

        /// <summary>The size the content needs without wrapping, padding included.</summary>
        public Vector2 CalcSize(GUIContent content) {
            Texture image = content == null ? null : content.image;
            string text = content == null ? string.Empty : content.text;
            float w, h;
            if (imagePosition == ImagePosition.ImageOnly && image != null) {
                w = image.width;
                h = image.height;
            } else {
                int lines;
                // Text is sized by the character count of its longest line, with no font involved,
                // unlike Unity: a 10-character single line in a style with left and right padding
                // of 2 at fontSize 0 is 10*6+4 = 64 px wide and 1*20+4 = 24 px high if top and
                // bottom padding are also 2.
                int longest = LongestLine(text, out lines);
                float tw = longest * CharWidth;
                float th = lines * LineHeight;
                if (image != null && imagePosition != ImagePosition.TextOnly) {
                    if (imagePosition == ImagePosition.ImageAbove) {
                        w = Math.Max(tw, image.width);
                        h = th + image.height;
                    } else {
                        w = tw + image.width;
                        h = Math.Max(th, image.height);
                    }
                } else {
                    w = tw;
                    h = th;
                }
            }
            w += padding.horizontal;
            h += padding.vertical;
            if (fixedWidth > 0f) w = fixedWidth;
            if (fixedHeight > 0f) h = fixedHeight;
            return new Vector2(w, h);
        }

        /// <summary>The height the content needs at the given width (wrapped when wordWrap is on).</summary>
        public float CalcHeight(GUIContent content, float width) {
            if (fixedHeight > 0f) return fixedHeight;
            if (!wordWrap) return CalcSize(content).y;
            Texture image = content == null ? null : content.image;
            string text = content == null ? string.Empty : content.text;
            if (image != null && imagePosition == ImagePosition.ImageOnly)
                return image.height + padding.vertical;
            float textWidth = width - padding.horizontal;
            if (image != null && imagePosition == ImagePosition.ImageLeft) textWidth -= image.width;
            // Wrapping is simulated by packing space-separated words into floor(textWidth /
            // CharWidth) characters a line rather than by Unity's font-based layout; width 100
            // with 4 px horizontal padding and 6 px characters allows 16 characters a line.
            int lines = WrappedLineCount(text, textWidth);
            float h = lines * LineHeight;
            if (image != null && imagePosition != ImagePosition.TextOnly) {
                h = imagePosition == ImagePosition.ImageAbove ? h + image.height : Math.Max(h, image.height);
            }
            return h + padding.vertical;
        }

        /// <summary>The narrowest (longest word, when wrapping) and widest (unwrapped) widths.</summary>
        public void CalcMinMaxWidth(GUIContent content, out float minWidth, out float maxWidth) {
            Vector2 size = CalcSize(content);
            maxWidth = size.x;
            minWidth = size.x;
            if (fixedWidth > 0f) return;
            if (wordWrap && content != null) {
                int longestWord = 0;
                foreach (string word in content.text.Split(new[] { ' ', '\n', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                    longestWord = Math.Max(longestWord, word.Length);
                float w = Math.Min(longestWord, 12) * CharWidth + padding.horizontal;
                if (content.image != null && imagePosition == ImagePosition.ImageLeft) w += content.image.width;
                minWidth = Math.Min(maxWidth, w);
            }
        }

        public override string ToString() {
            return string.Format("GUIStyle '{0}'", styleName);
        }

        private static int LongestLine(string text, out int lines) {
            lines = 1;
            if (string.IsNullOrEmpty(text)) return 0;
            int longest = 0, current = 0;
            foreach (char c in text) {
                if (c == '\n') {
                    lines++;
                    current = 0;
                } else if (c != '\r') {
                    current++;
                    if (current > longest) longest = current;
                }
            }
            return longest;
        }

        private int WrappedLineCount(string text, float textWidth) {
            if (string.IsNullOrEmpty(text)) return 1;
            int perLine = Math.Max(1, (int)Math.Floor(textWidth / CharWidth));
            int lines = 0;
            foreach (string paragraph in text.Replace("\r", string.Empty).Split('\n')) {
                lines++;
                int used = 0;
                foreach (string word in paragraph.Split(' ')) {
                    int len = word.Length;
                    if (used == 0) {
                        used = len;
                    } else if (used + 1 + len <= perLine) {
                        used += 1 + len;
                    } else {
                        lines++;
                        used = len;
                    }
                    while (used > perLine) {
                        lines++;
                        used -= perLine;
                    }
                }
            }
            return Math.Max(1, lines);
        }
    }
}
