// Stand-in for Unity's UnityEngine.Input, Touch, TouchPhase (engine stand-in; not the real engine), written for this project's callers.
using System.Collections.Generic;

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
        static readonly bool[] s_Buttons = new bool[3];
        static readonly bool[] s_Down = new bool[3];
        static readonly bool[] s_Up = new bool[3];
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        /// <summary>Pointer position in pixels (settable).</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>Device acceleration (settable).</summary>
        public static Vector3 acceleration { get; set; }

        /// <summary>Current touches (settable).</summary>
        public static Touch[] touches { get; set; } = new Touch[0];

        public static int touchCount => touches?.Length ?? 0;
        public static Touch GetTouch(int index) => touches[index];

        public static bool GetMouseButton(int button) => s_Buttons[button];
        public static bool GetMouseButtonDown(int button) => s_Down[button];
        public static bool GetMouseButtonUp(int button) => s_Up[button];

        /// <summary>Axis value ("Mouse X", "Mouse Y", "Mouse ScrollWheel"); 0 unless set.</summary>
        public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out float v) ? v : 0f;

        /// <summary>Presses or releases a mouse button; the Down/Up flags last for one frame.</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            if (s_Buttons[button] == pressed) return;
            s_Buttons[button] = pressed;
            if (pressed) s_Down[button] = true; else s_Up[button] = true;
        }

        /// <summary>Sets an axis value for the next frame; it goes back to 0 after that frame.</summary>
        public static void SetAxis(string axisName, float value) => s_Axes[axisName] = value;

        /// <summary>Ends a frame: Down/Up flags and axes are cleared.</summary>
        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++) s_Down[i] = s_Up[i] = false;
            s_Axes.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            for (int i = 0; i < 3; i++) s_Buttons[i] = false;
            mousePosition = Vector3.zero;
            acceleration = Vector3.zero;
            touches = new Touch[0];
        }
    }
}
