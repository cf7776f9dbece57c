// Stand-in for Unity's Input: one finger (which Unity also reports as the mouse) and keys, set by the host between frames.
namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None = 0, Escape = 27 }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public static class Input
    {
        enum Pending { None, Down, Move, Up }

        static Pending _pending;
        static Vector2 _pendingPos;
        static bool _touching;
        static Touch _touch;
        static bool _down;
        static bool _up;
        static KeyCode _keyPending;
        static KeyCode _keyDown;

        public static bool multiTouchEnabled { get; set; } = true;
        public static int touchCount => _touching ? 1 : 0;
        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// The index is ignored and the single finger's touch is returned, unlike Unity, which
        /// throws for an index at or beyond touchCount.
        /// </summary>
        public static Touch GetTouch(int index) => _touch;
        /// <summary>
        /// Only button 0 is ever reported, so buttons 1 and 2 give false here, where Unity reports
        /// the right and middle mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && _down;
        public static bool GetMouseButton(int button) => button == 0 && _touching && _touch.phase != TouchPhase.Ended;
        public static bool GetMouseButtonUp(int button) => button == 0 && _up;
        public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && _keyDown == key;

        #region host-facing

        /// <summary>A finger goes down at screen pixels (origin bottom-left); seen by the game from the next frame.</summary>
        public static void PressAt(Vector2 screenPos) { _pending = Pending.Down; _pendingPos = screenPos; }
        public static void MoveTo(Vector2 screenPos) { if (_pending != Pending.Down) _pending = Pending.Move; _pendingPos = screenPos; }
        public static void Release() { _pending = Pending.Up; }
        /// <summary>
        /// Only one key is kept until the next BeginFrame, so a second PressKey in the same gap
        /// replaces the first, unlike Unity, which reports every key pressed in a frame.
        /// </summary>
        public static void PressKey(KeyCode key) { _keyPending = key; }

        #endregion

        internal static void BeginFrame()
        {
            _keyDown = _keyPending;
            _keyPending = KeyCode.None;
            switch (_pending)
            {
                case Pending.Down:
                    _touching = true;
                    _down = true;
                    _touch = new Touch { position = _pendingPos, phase = TouchPhase.Began };
                    break;
                case Pending.Move when _touching:
                    _touch = new Touch { position = _pendingPos, phase = TouchPhase.Moved };
                    break;
                case Pending.Up when _touching:
                    _up = true;
                    _touch = new Touch { position = _touch.position, phase = TouchPhase.Ended };
                    break;
                default:
                    if (_touching) _touch = new Touch { position = _touch.position, phase = TouchPhase.Stationary };
                    break;
            }
            _pending = Pending.None;
            if (_touching) mousePosition = _touch.position;
        }

        internal static void EndFrame()
        {
            if (_touch.phase == TouchPhase.Ended) _touching = false;
            _down = _up = false;
            _keyDown = KeyCode.None;
        }

        internal static void Reset()
        {
            _pending = Pending.None;
            _touching = _down = _up = false;
            _touch = default;
            _keyPending = _keyDown = KeyCode.None;
            mousePosition = Vector3.zero;
            multiTouchEnabled = true;
        }
    }
}
