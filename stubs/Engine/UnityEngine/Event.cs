// Stand-in for Unity's UnityEngine.Event and EventType (engine stand-in; not the real engine), written for this project's callers.
namespace UnityEngine
{
    /// <summary>Kind of a GUI event.</summary>
    public enum EventType { MouseDown = 0, MouseUp = 1, MouseDrag = 3 }

    /// <summary>A GUI event delivered to OnGUI; queue one with <see cref="EngineHost.QueueEvent"/>.</summary>
    public class Event
    {
        /// <summary>The event being handled in OnGUI (null outside OnGUI).</summary>
        public static Event current { get; set; }

        public EventType type { get; set; }

        /// <summary>Pointer position in GUI coordinates (y down from the top).</summary>
        public Vector2 mousePosition { get; set; }

        public Event(EventType type, Vector2 mousePosition) { this.type = type; this.mousePosition = mousePosition; }
    }
}
