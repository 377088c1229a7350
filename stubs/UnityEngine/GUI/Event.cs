// Unity engine stand-in: Event, the GUI event an OnGUI pass handles (Event.current), built by the GUI recorder.
namespace UnityEngine
{
    /// <summary>
    /// A GUI event. The recorder sets <see cref="current"/> for each OnGUI pass: one pass per key press
    /// the host queued (KeyDown), then a Repaint pass. Outside the passes it is an idle Layout event.
    /// </summary>
    public class Event
    {
        private static Event idle = new Event(EventType.Layout);
        private static Event currentEvent;

        private EventType eventType;
        private EventType rawEventType;

        /// <summary>A Layout event.</summary>
        public Event() : this(EventType.Layout) { }

        /// <summary>An event of the given type (the driver builds KeyDown events with it).</summary>
        public Event(EventType type) {
            eventType = type;
            rawEventType = type;
            keyCode = KeyCode.None;
        }

        /// <summary>The event being handled now; never null.</summary>
        public static Event current {
            get {
                if (currentEvent != null) return currentEvent;
                if (idle.type != EventType.Layout || idle.keyCode != KeyCode.None) idle = new Event(EventType.Layout);
                return idle;
            }
            set { currentEvent = value; }
        }

        /// <summary>The kind of event; Used after <see cref="Use"/>.</summary>
        public EventType type {
            get { return eventType; }
            set { eventType = value; rawEventType = value; }
        }

        public KeyCode keyCode { get; set; }
        public char character { get; set; }
        public EventModifiers modifiers { get; set; }
        public Vector2 mousePosition { get; set; }
        public Vector2 delta { get; set; }
        public int clickCount { get; set; }

        public bool shift {
            get { return (modifiers & EventModifiers.Shift) != 0; }
            set { Set(EventModifiers.Shift, value); }
        }

        public bool control {
            get { return (modifiers & EventModifiers.Control) != 0; }
            set { Set(EventModifiers.Control, value); }
        }

        public bool alt {
            get { return (modifiers & EventModifiers.Alt) != 0; }
            set { Set(EventModifiers.Alt, value); }
        }

        public bool isKey {
            get { return rawEventType == EventType.KeyDown || rawEventType == EventType.KeyUp; }
        }

        /// <summary>Marks the event as handled: its type becomes Used.</summary>
        public void Use() {
            eventType = EventType.Used;
        }

        /// <summary>The type as a given control sees it (here simply <see cref="type"/>).</summary>
        public EventType GetTypeForControl(int controlID) {
            return eventType;
        }

        private void Set(EventModifiers m, bool on) {
            modifiers = on ? (modifiers | m) : (modifiers & ~m);
        }

        public override string ToString() {
            if (isKey)
                return string.Format("Event:{0} Character:{1} Modifiers:{2} KeyCode:{3}",
                    eventType, character == '\0' ? "\\0" : character.ToString(), modifiers, keyCode);
            return string.Format("Event:{0} Position:{1} Modifiers:{2}", eventType, mousePosition, modifiers);
        }
    }
}
