// Unity engine stand-in: GUIStyleState, the background and text colour of one state of a GUIStyle.
namespace UnityEngine
{
    /// <summary>Background image and text colour of a style in one state (normal, hover, ...).</summary>
    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = new Color(1f, 1f, 1f, 1f);

        public GUIStyleState() { }

        internal GUIStyleState Copy() {
            return new GUIStyleState { background = background, textColor = textColor };
        }
    }
}
