// Stand-in for UnityEngine.Input, Touch, TouchPhase, KeyCode and DeviceOrientation (Unity cannot be had here): touches and key presses come from the host or a test, are seen during one frame and cleared when it ends.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Ended, Canceled }

    // Unity's numbers, since a KeyCode may be serialized in an asset.
    public enum KeyCode { Return = 13, Escape = 27 }

    public enum DeviceOrientation { Portrait, LandscapeLeft }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly List<Touch> _touches = new List<Touch>();
        static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();

        static Input()
        {
            EngineLoop.FrameEnded += EndFrame;
        }

        public static int touchCount { get { return _touches.Count; } }

        public static Touch[] touches { get { return _touches.ToArray(); } }

        public static Touch GetTouch(int index) { return _touches[index]; }

        public static bool GetKeyDown(KeyCode key) { return _keys.Contains(key); }

        // A touch counts as the mouse button a phone simulates: down when it begins, held until it ends.
        public static bool anyKeyDown { get { return _keys.Count > 0 || _touches.Exists(t => t.phase == TouchPhase.Began); } }

        public static bool anyKey
        {
            get { return _keys.Count > 0 || _touches.Exists(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled); }
        }

        // The device is held the way the screen is shaped.
        public static DeviceOrientation deviceOrientation
        {
            get { return Screen.height >= Screen.width ? DeviceOrientation.Portrait : DeviceOrientation.LandscapeLeft; }
        }

        // For the host and the tests: a touch seen during the current (or next) frame; one touch per finger and frame
        // (a later one replaces an earlier one).
        public static void AddTouch(int fingerId, Vector2 position, TouchPhase phase)
        {
            _touches.RemoveAll(t => t.fingerId == fingerId);
            _touches.Add(new Touch { fingerId = fingerId, position = position, phase = phase });
        }

        // For the host and the tests: a key pressed during the current (or next) frame (down and held for that frame).
        public static void PressKey(KeyCode key) { _keys.Add(key); }

        static void EndFrame()
        {
            _touches.Clear();
            _keys.Clear();
        }
    }
}
