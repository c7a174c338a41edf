// Stand-in for the Unity engine (UnityEngine): Input, Touch, TouchPhase, KeyCode, Cursor, CursorLockMode
// and Resolution. There is no device here: no button or touch is ever down, a key only when the
// host delivers its press (PressKey), and an axis only while the host holds it (HoldAxis).
namespace UnityEngine
{
    public static class Input
    {
        static readonly Touch[] NoTouches = new Touch[0];

        public static bool simulateMouseWithTouches { get; set; }
        public static bool multiTouchEnabled { get; set; }
        public static bool mousePresent { get { return false; } }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return NoTouches; } }

        public static Touch GetTouch(int index)
        {
            throw new System.ArgumentException("Index out of bounds.");
        }

        static KeyCode _pressed;
        static int _pressedFrame = -1;
        static readonly System.Collections.Generic.Dictionary<string, float> _axes = new System.Collections.Generic.Dictionary<string, float>();

        /// <summary>The host's key press: the key goes down in the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            _pressed = key;
            _pressedFrame = Time.frameCount + 1;
        }

        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return key == _pressed && Time.frameCount == _pressedFrame; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
        public static bool GetButton(string buttonName) { return false; }
        public static bool GetButtonDown(string buttonName) { return false; }
        /// <summary>The host's hold of an axis (as of a keyboard's keys): it reads the value until the host sets another.</summary>
        public static void HoldAxis(string axisName, float value)
        {
            _axes[axisName] = value;
        }

        public static float GetAxis(string axisName)
        {
            float value;
            return _axes.TryGetValue(axisName, out value) ? value : 0f;
        }
        public static string[] GetJoystickNames() { return new string[0]; }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        BackQuote = 96,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        A = 97,
        D = 100,
        R = 114,
        S = 115,
        W = 119,
        RightArrow = 275,
        LeftArrow = 276,
        RightShift = 303,
        LeftShift = 304
    }

    public static class Cursor
    {
        static bool _visible = true;

        public static bool visible { get { return _visible; } set { _visible = value; } }
        public static CursorLockMode lockState { get; set; }
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return string.Format("{0} x {1} @ {2}Hz", width, height, refreshRate);
        }
    }
}
