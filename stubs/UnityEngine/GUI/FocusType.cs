// Unity engine stand-in: FocusType, how a control takes keyboard focus (GUIUtility.GetControlID).
namespace UnityEngine
{
    /// <summary>Whether a control can take keyboard focus.</summary>
    public enum FocusType
    {
        Native = 0,
        Keyboard = 1,
        Passive = 2,
    }
}
