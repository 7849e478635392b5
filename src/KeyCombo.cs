using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

namespace CommandBinds;

/// <summary>A key or a combination: modifiers first ("Ctrl+F9"), the rest in press order. One key - no '+' at all.</summary>
public static class KeyCombo
{
    /// <summary>
    /// A non-null callback is the recording flag; every path that finishes clears it before
    /// invoking, so a callback that starts a new recording is not overwritten.
    /// </summary>
    private static Action<List<Key>> _done;
    public static bool Recording => _done != null;

    private static readonly List<Key> _recorded = new List<Key>();
    public static List<Key> Recorded => _recorded;

    /// <summary>Starts recording; Esc before any other key cancels (done(null)). Cancel() also cancels.</summary>
    public static void Record(Action<List<Key>> done)
    {
        _recorded.Clear();
        _done = done;
    }

    /// <summary>Cancel recording: done(null).</summary>
    public static void Cancel()
    {
        var done = _done;
        if (done != null) { _done = null; done(null); }
    }

    /// <summary>Record a key or a combination (modifiers + keys, in press order).</summary>
    public static void RecordFrame(Keyboard kb)
    {
        if (_done == null || kb == null) return;

        // Esc only cancels while nothing is recorded yet; after that it is recorded like any other
        // key.
        if (_recorded.Count == 0 && kb.escapeKey.wasPressedThisFrame) { Cancel(); return; }

        bool any = false;
        foreach (var k in kb.allKeys)
        {
            if (k == null || k.keyCode == Key.None) continue;
            // A key pressed twice during one recording is kept once, at its first position.
            if (k.wasPressedThisFrame && !_recorded.Contains(k.keyCode)) _recorded.Add(k.keyCode);
            if (k.isPressed) any = true;
        }
        // The combination completes when every key is released, so "Ctrl+F9" needs both keys let
        // go before done runs.
        if (_recorded.Count > 0 && !any)
        {
            var done = _done;
            _done = null;
            // The list passed to done is a copy, so clearing _recorded later does not change it.
            done(Ordered(_recorded)); // cleared on the next start
        }
    }

    /// <summary>
    /// Relies on the Key enum placing both Shifts, Alts, Ctrls and Metas in one contiguous range.
    /// </summary>
    private static bool IsModifier(Key k) => k >= Key.LeftShift && k <= Key.RightMeta;

    /// <summary>Modifiers first, then the rest, each group in press order: "Ctrl+F9", not "F9+Ctrl".</summary>
    private static List<Key> Ordered(List<Key> keys) =>
        keys.Where(IsModifier).Concat(keys.Where(k => !IsModifier(k))).ToList();

    /// <summary>The macro whose keys are ALL down and at least one of them went down this frame, preferring the one with the most keys.
    /// A macro fires once when its combination is pressed, not on every frame while it is held.</summary>
    public static Macro Pressed(Keyboard kb, List<Macro> macros)
    {
        Macro best = null;
        foreach (var m in macros)
        {
            var keys = m.KeyCodes;
            if (keys.Length == 0) continue;
            // Only macros with more keys than the current best are tested; with equal lengths the
            // earlier one in the list wins.
            if (best == null || keys.Length > best.KeyCodes.Length)
            {
                bool allDown = true, fresh = false;
                foreach (var k in keys)
                {
                    var ctl = kb[k]; // the right Ctrl is its own key, not 'Ctrl'
                    if (!ctl.isPressed) { allDown = false; break; }
                    if (ctl.wasPressedThisFrame) fresh = true;
                }
                // Requiring one fresh key keeps a held combination from firing every frame, and
                // releasing then re-pressing any one key fires it again.
                if (allDown && fresh) best = m;
            }
        }
        return best;
    }

    /// <summary>Combination name for display: "Ctrl + F9".</summary>
    public static string Describe(IEnumerable<string> keys)
    {
        var names = keys.Select(Name).ToList();
        return names.Count == 0 ? "" : string.Join(" + ", names);
    }

    private static string Name(string key)
    {
        // Names that are not Key values, e.g. hand-edited text, are shown unchanged.
        if (!Enum.TryParse(key, out Key k)) return key;
        switch (k)
        {
            case Key.LeftCtrl: case Key.RightCtrl: return "Ctrl";
            case Key.LeftShift: case Key.RightShift: return "Shift";
            case Key.LeftAlt: case Key.RightAlt: return "Alt";
            default:
                var s = k.ToString(); // NumpadDivide -> NumDivide, Digit5 -> 5
                // "Numpad" has 6 letters, so NumpadDivide becomes "Num" + "Divide".
                if (s.StartsWith("Numpad")) return "Num" + s.Substring(6);
                // "Digit" has 5 letters, so Digit5 becomes "5".
                if (s.StartsWith("Digit")) return s.Substring(5);
                return s;
        }
    }
}
