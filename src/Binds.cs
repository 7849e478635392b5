/*
 * Keeps a map from keyboard keys to ordered lists of chat commands and stores it in a
 * tab-separated text file in the BepInEx config folder. Load rebuilds the map from that file using
 * the same key and command checks that Handle applies to chat input. Handle turns .binds, .bind
 * and .unbind text into a reply string. Each successful change goes through Saved, which rewrites
 * the whole file from the shared static map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.InputSystem;

namespace CommandBinds;

// The file is plain text, one bind per line:  <key> TAB <command> [; <command> ...]
// Up to 6 commands per key. Saved on every change. Lines
// that don't parse are skipped when the file is read.
internal static class Binds
{
    // key -> the commands it runs, in order
    public static readonly Dictionary<Key, string[]> All = new();

    private static string FilePath => Path.Combine(BepInEx.Paths.ConfigPath, "vrisingmod.commandbinds.txt");

    public static void Load()
    {
        All.Clear();
        if (!File.Exists(FilePath)) return;
        foreach (var line in File.ReadAllLines(FilePath))
        {
            var p = line.Split('\t');
            // A line whose commands contain a tab splits into more than two parts and is dropped.
            if (p.Length == 2 && TryKey(p[0], out var k) && TryCommands(p[1], out var cmds, out _))
                All[k] = cmds;
        }
    }

    public static string Handle(string text)
    {
        // Splitting into at most three parts keeps the whole command list in w[2], spaces
        // included: ".bind k .a; .b x" gives [".bind", "k", ".a; .b x"].
        var w  = text.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        var op = w[0].ToLowerInvariant();

        if (op == ".binds")
            return All.Count > 0
                ? "Binds:\n" + string.Join("\n", All.Select(b => $"{b.Key}: {string.Join("; ", b.Value)}"))
                : "No binds. Usage: .bind K .command1; .command2";

        if (w.Length < 2)
            return op == ".bind" ? "Usage: .bind K .command1; .command2 (up to 6)" : "Usage: .unbind K";

        if (!TryKey(w[1], out var key))
            return $"Unknown key '{w[1]}' (examples: K, F5, Digit1, Numpad3)";

        if (op == ".unbind")
            return All.Remove(key) ? Saved($"{key} unbound") : $"{key} is not bound";

        if (w.Length < 3)
            return "Usage: .bind K .command1; .command2 (up to 6)";

        if (!TryCommands(w[2], out var cmds, out var error))
            return "Not bound: " + error;

        All[key] = cmds;
        return Saved($"{key}: {string.Join("; ", cmds)}");
    }

    public static bool TryKey(string s, out Key key)
    {
        s = s.Trim();
        // Enum.TryParse also accepts numeric strings as raw enum values, so a single digit becomes
        // its Digit key and any other all-digit text is rejected below; "42" fails, and "5"
        // becomes Digit5.
        if (s.Length == 1 && char.IsDigit(s[0])) s = "Digit" + s; // "1" -> Digit1
        key = Key.None;
        return !s.All(char.IsDigit)
               && Enum.TryParse(s, ignoreCase: true, out key)
               && key != Key.None
               && key != Key.IMESelected
               && Enum.IsDefined(typeof(Key), key);
    }

    public static bool TryCommands(string s, out string[] cmds, out string error)
    {
        // Empty pieces are dropped, so ".a;;.b;" yields two commands.
        cmds = s.Split(';').Select(c => c.Trim()).Where(c => c.Length > 0).ToArray();
        error = null;
        if (cmds.Length == 0)           error = "no commands";
        else if (cmds.Length > Plugin.MaxCommands) error = $"{cmds.Length} commands, max {Plugin.MaxCommands}";
        else
        {
            var bad = cmds.FirstOrDefault(c => !Plugin.IsCommand(c));
            if (bad != null)            error = "'" + bad + "' is not a command (must start with '.')";
            else
            {
                // This stops the bind commands themselves from being bound to a key.
                var ours = cmds.FirstOrDefault(ChatInputPatch.IsOurs);
                if (ours != null) error = $"'{ours}' can't be bound";
            }
        }
        return error == null;
    }

    private static string Saved(string reply)
    {
        // If saving throws, the change stays in memory, and the reply says it was not saved.
        try { Save(); }
        catch (Exception e) { Plugin.L.LogError(e); return reply + " (not saved: " + e.Message + ")"; }
        return reply;
    }

    private static void Save() =>
        File.WriteAllLines(FilePath, All.Select(b => $"{b.Key}\t{string.Join("; ", b.Value)}"));
}
