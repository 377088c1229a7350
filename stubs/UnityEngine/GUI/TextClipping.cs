// Unity engine stand-in: TextClipping, what a GUIStyle does with text wider than its control.
namespace UnityEngine
{
    /// <summary>Overflowing text: drawn past the edge or clipped.</summary>
    public enum TextClipping
    {
        Overflow = 0,
        Clip = 1,
    }
}
