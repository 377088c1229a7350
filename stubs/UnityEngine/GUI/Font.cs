// Unity engine stand-in: Font, a font asset (name only; text is measured by GUIStyle's estimate).
namespace UnityEngine
{
    /// <summary>A font asset; only its name is kept.</summary>
    public class Font : Object
    {
    }
}
