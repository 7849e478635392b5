/*
 * Checks macros end to end through Game.Play, which reads the example program's chat lines, and
 * directly through Macros, KeyCombo and Macros.Check, with static state such as Paths.ConfigPath,
 * Text.Ru and Time.frameCount set by each test itself.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace CommandBinds.Tests;

public class MacroTests
{
    [Fact]
    public void MacroRunsFromButtonTileAndHotkeyOneCommandEveryFifthOfASecondButNotWhileTyping()
    {
        string dir = Game.NewFolder();
        Game.Write(dir, "CommandBinds.macros.json",
            "[{ \"Name\": \"M1\", \"Commands\": [\".a\", \".b\", \".c\"], \"Keys\": [\"F9\"], \"Button\": \"B1\" }, { \"Name\": \"M2\", \"Commands\": [\".z\"] }]");
        string output = Game.Play(dir, "wait 0.1", "click Bind_B1", "wait 0.1", "click Macros", "click M2", "wait 0.6",
            "click M2", "wait 0.3", "key F9", "wait 0.6", "click +", "field 1 x", "key F9", "wait 0.5");

        // Commands go out one per fifth of a second, so after clicking Bind_B1 and waiting 0.1 s
        // only .a has gone out before the menu opens.
        Assert.Equal(new[] { ".a" }, Game.Chat(output.Split("> click Macros")[0]));
        // M2 is clicked twice, yet only one .z is expected, queued behind M1's .c; the F9 pressed
        // after typing x into the editor adds nothing.
        Assert.Equal(new[] { ".a", ".b", ".c", ".z", ".a", ".b", ".c" }, Game.Chat(output));
    }

    [Fact]
    public void OldBindsFileBecomesMacrosWhenThereIsNoMacrosFile()
    {
        string dir = Game.NewFolder();
        // The line without a tab is skipped, k comes out as K, and hello, lacking a leading dot,
        // does not reach M2.
        Game.Write(dir, "vrisingmod.commandbinds.txt", "F5\t.a; .b\nnot a bind\nk\t.c .d; hello\n");
        Assert.Contains("2 bind(s) from 0.1 turned into macros", Game.Play(dir, "wait 0.1"));

        Assert.Equal(new[] { "M1: F5 .a .b", "M2: K .c .d" },
            Game.Saved(dir).Select(m => $"{m.Name}: {string.Join(" ", m.Keys.Concat(m.Commands))}"));
    }

    [Fact]
    public void LoadRepairsNullFieldsAndSplitsCommandsUpToSix()
    {
        // Paths.ConfigPath is static; the assembly disables parallel tests, so one test's folder
        // cannot switch under another's.
        Paths.ConfigPath = Game.NewFolder();
        string file = Path.Combine(Paths.ConfigPath, "CommandBinds.macros.json");
        // The null entry is dropped and null fields get defaults; commands split before each word
        // starting with a dot, kept up to six, so .g is lost.
        File.WriteAllText(file, "[null, { \"Name\": null, \"Color\": null, \"Commands\": [\".a x .b\", \".c\", \".d .e .f .g\"], \"Keys\": null, \"Button\": null }]");
        Macros.Load();

        Macro m = Assert.Single(Macros.All);
        Assert.Equal(("?", Palette.Default, "", 0), (m.Name, m.Color, m.Button, m.Keys.Count));
        Assert.Equal(new[] { ".a x", ".b", ".c", ".d", ".e", ".f" }, m.Commands);
        // Load writes the repaired list back to the file.
        Assert.Contains("\".f\"", File.ReadAllText(file));
    }

    [Theory]
    [InlineData(" ", ".a", "A name is required")]
    [InlineData("ABCDE", ".a", "Name: up to 4 characters")]
    [InlineData("A", null, "At least one command is required")]
    [InlineData("A", "a", "'a' is not a command (must start with '.')")]
    [InlineData("A", ".a .b", "'.a .b': one command per line")]
    [InlineData("A", ".a x.5", null)]
    public void CheckSaysWhyAMacroIsRefused(string name, string command, string error)
    {
        // Text.Ru is static, so it is set here for the English messages.
        Text.Ru = false;
        var m = new Macro { Name = name, Commands = command == null ? new() : new() { command } };
        Assert.Equal(error, Macros.Check(m));
    }

    [Fact]
    public void PressedPicksTheLongestCombinationOnceWhenAKeyGoesDown()
    {
        var kb = new Keyboard();
        var f9 = new Macro { Keys = new() { "F9" } };
        var ctrlF9 = new Macro { Keys = new() { "LeftCtrl", "F9" } };
        var alsoF9 = new Macro { Keys = new() { "F9" } };
        var macros = new List<Macro> { f9, ctrlF9, alsoF9 };

        // Each step is a new frame: F9 alone gives f9, the first of two equal matches; LeftCtrl
        // added while F9 is held gives the longer ctrlF9; a frame with no new press gives null.
        Time.frameCount = 1;
        kb[Key.F9].Press();
        Assert.Same(f9, KeyCombo.Pressed(kb, macros));
        Time.frameCount = 2;
        kb[Key.LeftCtrl].Press();
        Assert.Same(ctrlF9, KeyCombo.Pressed(kb, macros));
        Time.frameCount = 3;
        Assert.Null(KeyCombo.Pressed(kb, macros));
    }

    [Fact]
    public void DescribeNamesModifiersNumpadAndDigitKeysShortly()
    {
        Assert.Equal("Ctrl + Shift + Alt + NumDivide + 5 + F9 + Mouse4",
            KeyCombo.Describe(new[] { "RightCtrl", "LeftShift", "RightAlt", "NumpadDivide", "Digit5", "F9", "Mouse4" }));
    }
}
