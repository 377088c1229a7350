// Unity engine stand-in: GUIContent, the text, image and tooltip a control shows.
namespace UnityEngine
{
    /// <summary>What a control shows: text, image and tooltip.</summary>
    public class GUIContent
    {
        private string contentText = string.Empty;
        private string contentTooltip = string.Empty;

        /// <summary>An empty content (shared; do not change).</summary>
        public static GUIContent none = new GUIContent(string.Empty);

        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }

        /// <summary>The text; never null.</summary>
        public string text {
            get { return contentText; }
            set { contentText = value ?? string.Empty; }
        }

        /// <summary>The image, or null.</summary>
        public Texture image { get; set; }

        /// <summary>The tooltip; never null.</summary>
        public string tooltip {
            get { return contentTooltip; }
            set { contentTooltip = value ?? string.Empty; }
        }

        public override string ToString() { return text; }
    }
}
