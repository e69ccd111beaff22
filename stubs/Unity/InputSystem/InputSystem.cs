// Stand-in for the Input System package (UnityEngine.InputSystem): actions, action references and
// the keyboard, mouse and pointer as plain state. The host (the Player, tests) feeds them through
// stand-in-only setters: InputAction.SetValue, ButtonControl.SetPressed, Vector2Control.SetValue.
// A button change shows from the next loop frame, and its pressed/released edge lasts that frame.
// EngineLoop.Reset gives fresh, idle devices.
using System;
using StandIn;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>An action whose value the host sets; disabled actions read as default and not pressed.</summary>
    [Serializable]
    public class InputAction
    {
        /// <summary>The default button press point of the package's settings.</summary>
        private const float PressPoint = 0.5f;

        private object value;

        public bool enabled { get; private set; }

        public void Enable() => this.enabled = true;

        public void Disable() => this.enabled = false;

        public TValue ReadValue<TValue>() where TValue : struct => this.enabled && this.value is TValue v ? v : default;

        /// <summary>True while the value's magnitude is at or above the press point.</summary>
        public bool IsPressed()
        {
            var magnitude = this.value is bool b ? (b ? 1f : 0f) : this.value is float f ? Mathf.Abs(f) : this.value is Vector2 v ? v.magnitude : 0f;
            return this.enabled && magnitude >= PressPoint;
        }

        /// <summary>Stand-in only: what the bound controls give now (bool or float for a button, Vector2 for a stick or pointer).</summary>
        public void SetValue(object value) => this.value = value;
    }

    /// <summary>An asset naming one action; each reference asset here holds its own action.</summary>
    public class InputActionReference : ScriptableObject
    {
        [SerializeField] private InputAction m_Action = new InputAction();

        public InputAction action => this.m_Action;
    }

    public class Keyboard
    {
        static Keyboard() => EngineLoop.OnReset += () => current = new Keyboard();

        public static Keyboard current { get; private set; } = new Keyboard();

        public KeyControl aKey { get; } = new KeyControl();
        public KeyControl dKey { get; } = new KeyControl();
        public KeyControl eKey { get; } = new KeyControl();
        public KeyControl sKey { get; } = new KeyControl();
        public KeyControl wKey { get; } = new KeyControl();
        public KeyControl leftArrowKey { get; } = new KeyControl();
        public KeyControl rightArrowKey { get; } = new KeyControl();
        public KeyControl upArrowKey { get; } = new KeyControl();
        public KeyControl downArrowKey { get; } = new KeyControl();
        public KeyControl enterKey { get; } = new KeyControl();
        public KeyControl escapeKey { get; } = new KeyControl();
    }

    /// <summary>The last used pointer; here always the mouse.</summary>
    public class Pointer
    {
        public static Pointer current => Mouse.current;

        public Vector2Control position { get; } = new Vector2Control();

        public ButtonControl press { get; } = new ButtonControl();
    }

    public class Mouse : Pointer
    {
        static Mouse() => EngineLoop.OnReset += () => current = new Mouse();

        public static new Mouse current { get; private set; } = new Mouse();

        public ButtonControl leftButton => this.press;

        public ButtonControl rightButton { get; } = new ButtonControl();
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        private bool down;
        private int changedFrame = -1;

        public bool isPressed => Time.frameCount >= this.changedFrame ? this.down : !this.down;

        /// <summary>Stand-in only: presses or releases the button from the next frame on.</summary>
        public void SetPressed(bool pressed)
        {
            if (pressed != this.down)
            {
                this.down = pressed;
                this.changedFrame = Time.frameCount + 1;
            }
        }
    }

    public class KeyControl : ButtonControl
    {
    }

    public class Vector2Control
    {
        private Vector2 value;

        public Vector2 ReadValue() => this.value;

        /// <summary>Stand-in only: moves the control (a pointer position in screen pixels).</summary>
        public void SetValue(Vector2 value) => this.value = value;
    }
}
