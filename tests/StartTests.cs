/*
 * Checks how settings load: the defaults file written on first start, the fallback when the file
 * won't parse, repair and clamping of out-of-range values, and reading theme colours.
 */
using System.IO;
using System.Text.Json;
using BepInEx;
using UnityEngine;
using Xunit;

namespace CommandBinds.Tests;

public class StartTests
{
    [Fact]
    public void FirstStartWritesTheSettingsFileWhichReadsBackAsTheDefaults()
    {
        string dir = Game.NewFolder();
        Assert.Contains("CommandBinds 1.0.1 loaded", Game.Play(dir, "wait 0.1"));

        Paths.ConfigPath = dir;
        Assert.True(File.Exists(Settings.FilePath));
        // Comparing the JSON of both objects checks every field without needing equality on
        // Settings.
        Assert.Equal(JsonSerializer.Serialize(new Settings()), JsonSerializer.Serialize(Settings.Load()));
    }

    [Fact]
    public void MalformedSettingsFileFallsBackToTheDefaults()
    {
        string dir = Game.NewFolder();
        Game.Write(dir, "CommandBinds.json", "{ \"Menu\": ");
        string output = Game.Play(dir, "wait 0.1", "screen");

        Assert.Contains("CommandBinds.json could not be read, using defaults", output);
        Assert.Contains("Bind_B5 [1414,115 44x44]", Game.Screens(output)[0]);
    }

    [Fact]
    public void LoadFillsMissingSectionsClampsNumbersAndDropsButtonsWithoutId()
    {
        Paths.ConfigPath = Game.NewFolder();
        File.WriteAllText(Settings.FilePath, @"{ ""Theme"": null, ""MenuButton"": null,
            ""Window"": { ""Scale"": 5, ""EditorWidth"": 10, ""MenuTitle"": null },
            ""Menu"": { ""Columns"": 0, ""Rows"": 99, ""TileSize"": 1, ""Gap"": -5 },
            ""Buttons"": [ null, { ""Id"": "" "" }, { ""Id"": "" B1 "", ""Width"": 1, ""Height"": 100 } ] }");
        // Null sections take defaults; Scale 5 drops to 2, EditorWidth becomes 360, TileSize 24,
        // Columns 0 becomes 1, Rows 99 becomes 12, Gap -5 becomes 0; null and blank-id buttons are
        // dropped, B1 is trimmed and its width raised to 16.
        Settings s = Settings.Load();

        Assert.Equal(new Settings().Theme.Accent, s.Theme.Accent);
        Assert.Equal((20f, 150f), (s.MenuButton.X, s.MenuButton.Width));
        Assert.Equal((2f, 360f, ""), (s.Window.Scale, s.Window.EditorWidth, s.Window.MenuTitle));
        Assert.Equal((1, 12, 24f, 0f), (s.Menu.Columns, s.Menu.Rows, s.Menu.TileSize, s.Menu.Gap));
        Settings.Place b = Assert.Single(s.Buttons);
        Assert.Equal(("B1", 16f, 100f), (b.Id, b.Width, b.Height));
    }

    [Fact]
    public void ThemeColorFallsBackOnAnUnreadableColourAndClampsTheOpacity()
    {
        // An unreadable colour falls back to the second argument; opacity is clamped, 150 to 1 and
        // -5 to 0, and short hex like #0f0 reads as green.
        Color c = Ui.ThemeColor("purple", "#ff0000", 150);
        Assert.Equal((1f, 0f, 1f), (c.r, c.g, c.a));
        Assert.Equal(0f, Ui.ThemeColor("#0f0", "#ff0000", -5).a);
        Assert.Equal(1f, Ui.ThemeColor("#0f0", "#ff0000", -5).g);
    }
}
