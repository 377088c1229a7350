// Unity engine stand-in: TextMesh, data only: the 3D label's text and colour are kept; nothing is drawn.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text = "";
        public Color color = new Color(1f, 1f, 1f, 1f);
        public float characterSize = 1f;
        public float lineSpacing = 1f;
        public float tabSize = 4f;
    }
}
