// Unity engine stand-in: FontStyle, the font face of a GUIStyle.
namespace UnityEngine
{
    /// <summary>Font face: normal, bold, italic.</summary>
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3,
    }
}
