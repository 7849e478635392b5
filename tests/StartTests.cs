using System.IO;
using System.Text.Json;
using BepInEx;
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
        Assert.Equal(JsonSerializer.Serialize(new Settings()), JsonSerializer.Serialize(Settings.Load()));
    }
}
