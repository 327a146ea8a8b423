// Stand-in for the Unity engine's Input (UnityEngine): keyboard, mouse, axis and touch state that the host
// (EngineHost.KeyDown/PressKey/MouseDown/SetAxis/SetTouch/EndTouch...) sets for the next frame. Mouse buttons
// are the keys Mouse0..Mouse6 and the buttons are those of Unity's default Input Manager, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        internal static readonly HashSet<KeyCode> s_PendingDown = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_PendingUp = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> s_Taps = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_ReleaseNext = new HashSet<KeyCode>();
        // Finger id to its new position, or null when the finger lifts.
        internal static readonly Dictionary<int, Vector2?> s_PendingTouches = new Dictionary<int, Vector2?>();
        static readonly List<Touch> s_Touches = new List<Touch>();

        static readonly Dictionary<string, KeyCode[]> s_Buttons = new Dictionary<string, KeyCode[]>
        {
            { "Fire1", new[] { KeyCode.LeftControl, KeyCode.Mouse0 } },
            { "Fire2", new[] { KeyCode.LeftAlt, KeyCode.Mouse1 } },
            { "Fire3", new[] { KeyCode.LeftShift, KeyCode.Mouse2 } },
            { "Jump", new[] { KeyCode.Space } },
            { "Submit", new[] { KeyCode.Return, KeyCode.KeypadEnter } },
            { "Cancel", new[] { KeyCode.Escape } }
        };

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return s_Down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return s_Up.Contains(KeyCode.Mouse0 + button); }
        public static bool GetButtonDown(string buttonName)
        {
            if (!s_Buttons.TryGetValue(buttonName, out KeyCode[] keys)) throw new ArgumentException("Input Button " + buttonName + " is not setup.");
            return Array.Exists(keys, k => s_Down.Contains(k));
        }

        /// <summary>
        /// An axis name that was never set gives 0 in this stub. Unity instead throws an
        /// ArgumentException for an axis that is not set up in its Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) { return s_Axes.TryGetValue(axisName, out float v) ? v : 0f; }

        public static int touchCount { get { return s_Touches.Count; } }

        public static Touch GetTouch(int index) { return s_Touches[index]; }

        // Applies what the host set since the last frame; a tapped key goes up one frame after it went down.
        internal static void Reset()
        {
            foreach (HashSet<KeyCode> keys in new[] { s_PendingDown, s_PendingUp, s_Taps, s_Held, s_Down, s_Up, s_ReleaseNext }) keys.Clear();
            s_Axes.Clear();
            s_PendingTouches.Clear();
            s_Touches.Clear();
        }

        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            s_Up.UnionWith(s_ReleaseNext);
            s_Up.UnionWith(s_PendingUp);
            s_Held.ExceptWith(s_Up);
            s_ReleaseNext.Clear();
            s_Down.UnionWith(s_PendingDown);
            s_Held.UnionWith(s_Down);
            s_ReleaseNext.UnionWith(s_Taps);
            s_PendingDown.Clear();
            s_PendingUp.Clear();
            s_Taps.Clear();
            UpdateTouches();
        }

        // A finger first set begins, then moves when set elsewhere or stays; an ended touch is gone the frame after.
        static void UpdateTouches()
        {
            s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < s_Touches.Count; i++)
            {
                Touch touch = s_Touches[i];
                Vector2 position = touch.position;
                if (s_PendingTouches.TryGetValue(touch.fingerId, out Vector2? next))
                {
                    s_PendingTouches.Remove(touch.fingerId);
                    if (next.HasValue) position = next.Value;
                    touch.phase = !next.HasValue ? TouchPhase.Ended : position != touch.position ? TouchPhase.Moved : TouchPhase.Stationary;
                }
                else
                {
                    touch.phase = TouchPhase.Stationary;
                }
                touch.deltaPosition = position - touch.position;
                touch.position = position;
                touch.rawPosition = position;
                s_Touches[i] = touch;
            }
            foreach (KeyValuePair<int, Vector2?> pending in s_PendingTouches)
            {
                if (!pending.Value.HasValue) continue;
                s_Touches.Add(new Touch { fingerId = pending.Key, phase = TouchPhase.Began, position = pending.Value.Value, rawPosition = pending.Value.Value });
            }
            s_PendingTouches.Clear();
        }
    }
}
