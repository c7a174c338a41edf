// Stand-in for the Unity engine (UnityEngine): Input, Touch, TouchPhase, KeyCode, Cursor, CursorLockMode
// and Resolution. There is no device here: no touch is ever down, a key only when the host delivers
// its press (PressKey) or holds it (HoldKey), a mouse button only while the host holds it, a named
// button while the host holds the key the project's input settings give it, an axis while the host
// holds it (HoldAxis) or, one given a key in those settings, reading 1 while the key is held, and the
// mouse stays at the screen's centre until the host moves it.
namespace UnityEngine
{
    public static class Input
    {
        static readonly Touch[] NoTouches = new Touch[0];

        public static bool simulateMouseWithTouches { get; set; }
        public static bool multiTouchEnabled { get; set; }
        public static bool mousePresent { get { return false; } }
        public static Vector3 mousePosition
        {
            get
            {
                if (_mouseFrame < 0)
                    return new Vector3(Screen.width / 2, Screen.height / 2, 0f);
                return Time.frameCount >= _mouseFrame ? _mouseTo : _mouseFrom;
            }
        }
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

        // A held key or mouse button: down from its first frame, up at the frame it is released.
        private struct Hold
        {
            public int Down;
            public int Up;
        }

        static readonly System.Collections.Generic.Dictionary<KeyCode, Hold> _keys = new System.Collections.Generic.Dictionary<KeyCode, Hold>();
        static readonly System.Collections.Generic.Dictionary<int, Hold> _mouseButtons = new System.Collections.Generic.Dictionary<int, Hold>();
        static System.Collections.Generic.IDictionary<string, KeyCode> _buttons = new System.Collections.Generic.Dictionary<string, KeyCode>();
        static System.Collections.Generic.IDictionary<string, KeyCode> _keyAxes = new System.Collections.Generic.Dictionary<string, KeyCode>();
        static System.Collections.Generic.IDictionary<string, float> _mouseAxes = new System.Collections.Generic.Dictionary<string, float>();
        static Vector3 _mouseFrom;
        static Vector3 _mouseTo;
        static int _mouseFrame = -1;

        /// <summary>The project's input settings: the key of each named button, the key of each axis read from a key, and the sensitivity of each axis that reads the mouse's X movement.</summary>
        public static void SetProjectInput(System.Collections.Generic.IDictionary<string, KeyCode> buttons, System.Collections.Generic.IDictionary<string, KeyCode> keyAxes, System.Collections.Generic.IDictionary<string, float> mouseXAxes)
        {
            _buttons = buttons;
            _keyAxes = keyAxes;
            _mouseAxes = mouseXAxes;
        }

        /// <summary>The host's hold of a key: down from the next frame until the host releases it.</summary>
        public static void HoldKey(KeyCode key) { HoldDown(_keys, key); }

        /// <summary>The host's release of a held key: up in the next frame.</summary>
        public static void ReleaseKey(KeyCode key) { Release(_keys, key); }

        /// <summary>The host's hold of a mouse button (0 left, 1 right, 2 middle): down from the next frame until released.</summary>
        public static void HoldMouseButton(int button) { HoldDown(_mouseButtons, button); }

        public static void ReleaseMouseButton(int button) { Release(_mouseButtons, button); }

        /// <summary>The host's move of the mouse: there from the next frame, whose mouse axes read the move.</summary>
        public static void MoveMouse(Vector2 position)
        {
            _mouseFrom = mousePosition;
            _mouseTo = position;
            _mouseFrame = Time.frameCount + 1;
        }

        static void HoldDown<T>(System.Collections.Generic.Dictionary<T, Hold> holds, T what)
        {
            holds[what] = new Hold { Down = Time.frameCount + 1, Up = int.MaxValue };
        }

        static void Release<T>(System.Collections.Generic.Dictionary<T, Hold> holds, T what)
        {
            Hold hold;
            if (holds.TryGetValue(what, out hold) && hold.Up == int.MaxValue)
                holds[what] = new Hold { Down = hold.Down, Up = System.Math.Max(hold.Down + 1, Time.frameCount + 1) };
        }

        static bool Held<T>(System.Collections.Generic.Dictionary<T, Hold> holds, T what)
        {
            Hold hold;
            return holds.TryGetValue(what, out hold) && Time.frameCount >= hold.Down && Time.frameCount < hold.Up;
        }

        static bool Went<T>(System.Collections.Generic.Dictionary<T, Hold> holds, T what, bool down)
        {
            Hold hold;
            return holds.TryGetValue(what, out hold) && Time.frameCount == (down ? hold.Down : hold.Up);
        }

        public static bool GetKey(KeyCode key) { return Held(_keys, key); }
        public static bool GetKeyDown(KeyCode key) { return key == _pressed && Time.frameCount == _pressedFrame || Went(_keys, key, true); }
        public static bool GetKeyUp(KeyCode key) { return Went(_keys, key, false); }
        public static bool GetMouseButton(int button) { return Held(_mouseButtons, button); }
        public static bool GetMouseButtonDown(int button) { return Went(_mouseButtons, button, true); }
        public static bool GetMouseButtonUp(int button) { return Went(_mouseButtons, button, false); }

        public static bool GetButton(string buttonName)
        {
            KeyCode key;
            return _buttons.TryGetValue(buttonName, out key) && GetKey(key);
        }

        public static bool GetButtonDown(string buttonName)
        {
            KeyCode key;
            return _buttons.TryGetValue(buttonName, out key) && GetKeyDown(key);
        }
        /// <summary>The host's hold of an axis (as of a keyboard's keys): it reads the value until the host sets another.</summary>
        public static void HoldAxis(string axisName, float value)
        {
            _axes[axisName] = value;
        }

        public static float GetAxis(string axisName)
        {
            float value;
            if (_axes.TryGetValue(axisName, out value))
                return value;
            KeyCode key;
            if (_keyAxes.TryGetValue(axisName, out key))
                return GetKey(key) ? 1f : 0f;
            if (_mouseAxes.TryGetValue(axisName, out value) && Time.frameCount == _mouseFrame)
                return (_mouseTo.x - _mouseFrom.x) * value;
            return 0f;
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
        Tab = 9,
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
