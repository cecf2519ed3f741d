// Stand-in for Unity's UnityEngine.Input, Touch, TouchPhase (engine stand-in; not the real engine), written for this project's callers.
namespace UnityEngine
{
    /// <summary>Phase of a touch.</summary>
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    /// <summary>One finger on the screen.</summary>
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Input state, set from outside by whoever drives the frames.</summary>
    public static class Input
    {
        /// <summary>Pointer position in pixels (settable).</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>Device acceleration (settable).</summary>
        public static Vector3 acceleration { get; set; }

        /// <summary>Current touches (settable).</summary>
        public static Touch[] touches { get; set; } = new Touch[0];

        public static int touchCount => touches?.Length ?? 0;
        public static Touch GetTouch(int index) => touches[index];

        /// <summary>No mouse here: the host drives touches and GUI events, so no button is held.</summary>
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;

        /// <summary>No mouse axes here: always 0.</summary>
        public static float GetAxis(string axisName) => 0f;

        internal static void Clear()
        {
            mousePosition = Vector3.zero;
            acceleration = Vector3.zero;
            touches = new Touch[0];
        }
    }
}
