// Unity engine stand-in: EventModifiers, the modifier keys held during a GUI event.
using System;

namespace UnityEngine
{
    /// <summary>Modifier keys of an Event (flags).</summary>
    [Flags]
    public enum EventModifiers
    {
        None = 0,
        Shift = 1,
        Control = 2,
        Alt = 4,
        Command = 8,
        Numeric = 16,
        CapsLock = 32,
        FunctionKey = 64,
    }
}
