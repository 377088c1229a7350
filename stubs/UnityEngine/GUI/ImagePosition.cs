// Unity engine stand-in: ImagePosition, how a GUIStyle places image and text of a GUIContent.
namespace UnityEngine
{
    /// <summary>Placement of a content's image relative to its text.</summary>
    public enum ImagePosition
    {
        ImageLeft = 0,
        ImageAbove = 1,
        ImageOnly = 2,
        TextOnly = 3,
    }
}
