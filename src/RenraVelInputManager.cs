using UnityEngine;

/// <summary>
/// The modifier keys the menus and shortcuts ask for, left or right.
/// </summary>
public static class RenraVelInputManager {
    /// <summary>
    /// True while a Ctrl key (or the Command key of a Mac) is held.
    /// </summary>
    public static bool InputCtrlKey {
        get {
            return Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)
                || Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand);
        }
    }

    /// <summary>
    /// True while a Shift key is held.
    /// </summary>
    public static bool InputShiftKey {
        get {
            return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        }
    }
}
