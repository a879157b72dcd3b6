// Stand-in for the Unity engine (UnityEngine, UnityEngine.InputSystem): legacy key input and input actions pressed by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Legacy input: keys the host pressed for this frame.</summary>
    public class Input
    {
        public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
    }

    /// <summary>Keyboard keys.</summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
    }
}

namespace UnityEngine.InputSystem
{
    /// <summary>How an action reacts.</summary>
    public enum InputActionType { Value, Button, PassThrough }

    /// <summary>An input device.</summary>
    public class InputDevice
    {
        internal InputDevice(string name) { this.name = name; }
        public string name { get; }
    }

    /// <summary>The gamepad.</summary>
    public class Gamepad : InputDevice
    {
        internal Gamepad() : base("Gamepad") { }
        public static Gamepad current { get; } = new Gamepad();
    }

    /// <summary>The keyboard.</summary>
    public class Keyboard : InputDevice
    {
        internal Keyboard() : base("Keyboard") { }
        public static Keyboard current { get; } = new Keyboard();
    }

    /// <summary>The mouse.</summary>
    public class Mouse : InputDevice
    {
        internal Mouse() : base("Mouse") { }
        public static Mouse current { get; } = new Mouse();
    }

    /// <summary>The control that triggered an action.</summary>
    public class InputControl
    {
        internal InputControl(InputDevice device) { this.device = device; }
        public InputDevice device { get; }
    }

    /// <summary>An action with one binding; while enabled, the host's presses of that binding raise its events.</summary>
    public sealed class InputAction
    {
        private static readonly List<InputAction> enabledActions = new List<InputAction>();
        private readonly string binding;

        public InputAction(string name = null, InputActionType type = default(InputActionType), string binding = null)
        {
            this.name = name;
            this.binding = binding;
        }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;
        public string name { get; }
        public bool enabled { get; private set; }

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            enabledActions.Add(this);
        }

        public void Disable()
        {
            enabled = false;
            enabledActions.Remove(this);
        }

        internal static void DisableAll()
        {
            foreach (InputAction action in enabledActions) action.enabled = false;
            enabledActions.Clear();
        }

        /// <summary>Press: started then performed; release: canceled; on every enabled action with that binding.</summary>
        internal static void Deliver(string binding, InputDevice device, Vector2 value, bool press)
        {
            foreach (InputAction action in enabledActions.ToArray())
            {
                if (!action.enabled || action.binding != binding) continue;
                var context = new CallbackContext(action, device, value);
                if (press)
                {
                    Raise(action.started, context);
                    Raise(action.performed, context);
                }
                else
                {
                    Raise(action.canceled, context);
                }
            }
        }

        private static void Raise(Action<CallbackContext> handlers, CallbackContext context) { if (handlers != null) Engine.Guard(() => handlers(context)); }

        /// <summary>What a callback receives.</summary>
        public struct CallbackContext
        {
            private readonly Vector2 value;

            internal CallbackContext(InputAction action, InputDevice device, Vector2 value)
            {
                this.action = action;
                control = new InputControl(device);
                this.value = value;
            }

            public InputAction action { get; }
            public InputControl control { get; }

            /// <summary>The pressed value as Vector2, or as float (x, else y).</summary>
            public TValue ReadValue<TValue>() where TValue : struct
            {
                object result = typeof(TValue) == typeof(float) ? (object)(value.x != 0f ? value.x : value.y) : value;
                return result is TValue typed ? typed : default(TValue);
            }
        }
    }
}
