// Stand-in for Unity's Input System: a keyboard and a mouse whose keys and buttons the host
// presses and releases, each remembering whether it went down in the current frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.InputSystem
{
    /// <summary>The keys by their Unity names; the modifiers stand together, LeftShift to RightMeta.</summary>
    public enum Key
    {
        None,
        Space, Enter, Tab, Backquote, Quote, Semicolon, Comma, Period, Slash, Backslash,
        LeftBracket, RightBracket, Minus, Equals,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Digit1, Digit2, Digit3, Digit4, Digit5, Digit6, Digit7, Digit8, Digit9, Digit0,
        /// <summary>
        /// F1 to F12 sit after the digits here; Unity puts them after the numpad keys, so numeric
        /// values from F1 on differ.
        /// </summary>
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift, RightShift, LeftAlt, RightAlt, LeftCtrl, RightCtrl, LeftMeta, RightMeta,
        ContextMenu, Escape, LeftArrow, RightArrow, UpArrow, DownArrow, Backspace,
        PageDown, PageUp, Home, End, Insert, Delete, CapsLock, NumLock, PrintScreen, ScrollLock, Pause,
        NumpadEnter, NumpadDivide, NumpadMultiply, NumpadPlus, NumpadMinus, NumpadPeriod, NumpadEquals,
        Numpad0, Numpad1, Numpad2, Numpad3, Numpad4, Numpad5, Numpad6, Numpad7, Numpad8, Numpad9,
        IMESelected,
    }

    public class Keyboard
    {
        public static Keyboard current { get; set; }

        readonly Dictionary<Key, KeyControl> _keys = Enum.GetValues<Key>()
            .Where(k => k != Key.None && k != Key.IMESelected)
            .ToDictionary(k => k, k => new KeyControl(k));

        public KeyControl[] allKeys => _keys.Values.ToArray();

        public KeyControl this[Key key] => _keys[key];

        public KeyControl escapeKey => this[Key.Escape];
    }

    public class Mouse
    {
        public static Mouse current { get; set; }

        public Vector2Control position { get; } = new();
        public ButtonControl leftButton { get; } = new();
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        int _pressedIn = -1;

        public bool isPressed { get; private set; }

        public bool wasPressedThisFrame => isPressed && _pressedIn == Time.frameCount;

        /// <summary>
        /// Press and Release, like Vector2Control.Set, exist only in this stub; Unity's controls
        /// get their state from processed input events.
        /// </summary>
        public void Press()
        {
            if (!isPressed) _pressedIn = Time.frameCount;
            isPressed = true;
        }

        public void Release() => isPressed = false;
    }

    public class KeyControl : ButtonControl
    {
        public KeyControl(Key key) => keyCode = key;

        public Key keyCode { get; }
    }

    public class Vector2Control
    {
        Vector2 _value;

        public Vector2 ReadValue() => _value;

        public void Set(Vector2 value) => _value = value;
    }
}
