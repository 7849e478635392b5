/*
 * Loads, converts, saves and checks the shared macro list All. Load reads the JSON file if it
 * exists, fills in missing fields and re-splits commands, and saves back only when something
 * changed. Without the JSON file it builds macros from the older tab-separated file and writes
 * them out as JSON. Check uses the same NextCommand pattern that Split cuts on, so it rejects any
 * command that still holds such a break. Save logs write errors instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine.InputSystem;

namespace CommandBinds;

/// <summary>Macros live in a JSON file in the BepInEx config folder;
/// the old 0.1 file (key per line, TAB, commands through ';') is converted when the JSON file is absent.</summary>
public static class Macros
{
    private static readonly JsonSerializerOptions Options =
        new() { WriteIndented = true, PropertyNameCaseInsensitive = true };
    /// <summary>
    /// Splits on whitespace followed by a dot and a letter or digit, so ".heal 5 .tp home" becomes
    /// ".heal 5" and ".tp home". A dot followed by a space does not split.
    /// </summary>
    private static readonly Regex NextCommand = new(@"\s+(?=\.[\p{L}\d])");

    public const int MaxName = 4;
    private static string FilePath => Path.Combine(BepInEx.Paths.ConfigPath, "CommandBinds.macros.json");
    private static string OldFilePath => Path.Combine(BepInEx.Paths.ConfigPath, "vrisingmod.commandbinds.txt");

    public static List<Macro> All = new();

    public static void Load()
    {
        if (File.Exists(FilePath))
        {
            All = JsonSerializer.Deserialize<List<Macro>>(File.ReadAllText(FilePath), Options) ?? new List<Macro>();
            // A JSON array can hold null entries; removing them keeps the loop below from
            // dereferencing null.
            All.RemoveAll(m => m == null);
            bool changed = false;

            foreach (var m in All)
            {
                m.Commands ??= new List<string>(); // older config without some fields
                m.Keys ??= new List<string>();
                m.Button ??= "";
                m.Name ??= "?";
                m.Color ??= Palette.Default;

                // one command per entry, at most 6
                var split = m.Commands.SelectMany(Split).Take(Plugin.MaxCommands).ToList();
                // Only a real difference from splitting or truncation sets changed, so an
                // unchanged file is not rewritten on every load.
                if (!split.SequenceEqual(m.Commands)) { m.Commands = split; changed = true; }
            }
            if (changed) Save();
            return;
        }

        All = new List<Macro>();
        if (!File.Exists(OldFilePath)) return;

        foreach (var line in File.ReadAllLines(OldFilePath))
        {
            var parts = line.Split('\t');
            // A line needs exactly one tab. The key name is parsed ignoring case, and unknown
            // names or None skip the line.
            if (parts.Length != 2 || !Enum.TryParse(parts[0].Trim(), true, out Key key) || key == Key.None) continue;
            // Each ';' part is split further, anything that is not a command is dropped, and the
            // result is capped at Plugin.MaxCommands.
            var cmds = parts[1].Split(';').SelectMany(Split).Where(Plugin.IsCommand).Take(Plugin.MaxCommands).ToList();
            if (cmds.Count == 0) continue;
            // Names follow list position, so the third kept line becomes "M3" and skipped lines
            // take no number. key.ToString() stores the canonical name, so "f9" becomes "F9".
            All.Add(new Macro { Name = "M" + (All.Count + 1), Commands = cmds, Keys = new List<string> { key.ToString() }});
        }
        if (All.Count > 0)
        {
            Save();
            Plugin.L.LogInfo($"{All.Count} bind(s) from 0.1 turned into macros");
        }
    }

    /// <summary>Save error goes to the log instead of stopping the rest from running.</summary>
    public static void Save()
    {
        try
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(All, Options));
        }
        catch (Exception e) { Plugin.L.LogError($"macros not saved: {e.Message}"); }
    }

    public static Macro OnButton(string id) => All.FirstOrDefault(m => m.Button == id);

    private static IEnumerable<string> Split(string line)
        => NextCommand.Split(line.Trim()).Select(c => c.Trim()).Where(c => c.Length > 0);

    /// <summary>The reason the macro is invalid, or null if it is fine.</summary>
    public static string Check(Macro m)
    {
        if (string.IsNullOrWhiteSpace(m.Name)) return Text.T("Нужно имя", "A name is required");
        if (m.Name.Length > MaxName) return Text.T($"Имя до {MaxName} символов", $"Name: up to {MaxName} characters");
        if (m.Commands.Count == 0) return Text.T("Нужна хотя бы одна команда", "At least one command is required");
        var bad = m.Commands.FirstOrDefault(c => !Plugin.IsCommand(c));
        if (bad != null) return Text.T($"«{bad}» - не команда (должна начинаться с точки)", $"'{bad}' is not a command (must start with '.')");
        var joined = m.Commands.FirstOrDefault(c => NextCommand.IsMatch(c));
        if (joined != null) return Text.T($"«{joined}» - одна строка, одна команда", $"'{joined}': one command per line");
        return null;
    }
}
