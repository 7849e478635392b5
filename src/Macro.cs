using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using UnityEngine.InputSystem;

namespace CommandBinds;

/// <summary>
/// A macro - several commands on a single key or combination.
///
/// Keys are stored by their Unity key NAME ("F9", "LeftCtrl").
/// </summary>
public class Macro
{
    public string Name { get; set; } = "";
    public string Color { get; set; } = Palette.Default;
    public List<string> Commands { get; set; } = new();
    public List<string> Keys { get; set; } = new();
    public string Button { get; set; } = ""; // panel button id

    /// <summary>
    /// Cached parse of Keys; built on first use of KeyCodes.
    /// </summary>
    private Key[] _codes;

    /// <summary>Keys for pressed/released checks; components are deduplicated (a bind can list 'Ctrl' twice - that shouldn't break it).</summary>
    [JsonIgnore] public Key[] KeyCodes => _codes ??= Keys.Select(k => Enum.TryParse(k, out Key key) ? key : Key.None)
                                                          .Where(k => k != Key.None).Distinct().ToArray();

    /// <summary>
    /// Must be called after Keys is edited, or KeyCodes keeps the old cached array.
    /// </summary>
    public void KeysChanged() => _codes = null;
}
