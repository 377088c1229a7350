// Unity engine stand-in: EventType, the kinds of GUI events an OnGUI pass can see.
namespace UnityEngine
{
    /// <summary>The kind of a GUI event (Event.type).</summary>
    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        MouseMove = 2,
        MouseDrag = 3,
        KeyDown = 4,

        /// <summary>The old lowercase name of KeyDown (TutorialStateManager uses it). It stays right after
        /// KeyDown and the values stay in rising order, so that ToString() gives "KeyDown".</summary>
        keyDown = 4,

        KeyUp = 5,
        ScrollWheel = 6,
        Repaint = 7,
        Layout = 8,
        DragUpdated = 9,
        DragPerform = 10,
        Ignore = 11,
        Used = 12,
        ValidateCommand = 13,
        ExecuteCommand = 14,
        DragExited = 15,
        ContextClick = 16,
    }
}
