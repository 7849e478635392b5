using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CommandBinds.Tests;

/// <summary>Starts the example, the game's stand-in, on a config folder and plays it the commands.</summary>
static class Game
{
    public static string NewFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "commandbinds-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>What the game printed while it ran the commands, one a line.</summary>
    public static string Play(string dir, params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            Environment = { ["LC_ALL"] = "C.UTF-8" },   // the English captions, whatever this machine's language
        };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Example.dll"));
        start.ArgumentList.Add(dir);
        using Process game = Process.Start(start);
        game.StandardInput.Write(string.Join("\n", commands) + "\n");
        game.StandardInput.Close();
        string output = game.StandardOutput.ReadToEnd();
        game.WaitForExit();
        return output;
    }

    /// <summary>Puts a file into the config folder before the game starts.</summary>
    public static void Write(string dir, string file, string text) => File.WriteAllText(Path.Combine(dir, file), text);

    /// <summary>The macros saved in the config folder.</summary>
    public static Macro[] Saved(string dir)
        => JsonSerializer.Deserialize<Macro[]>(File.ReadAllText(Path.Combine(dir, "CommandBinds.macros.json")));

    /// <summary>The lines that went to the game's chat, in order.</summary>
    public static string[] Chat(string output)
        => output.Split('\n').Where(l => l.StartsWith("[chat Local] ")).Select(l => l.Substring(13).Trim()).ToArray();

    /// <summary>What each `screen` printed, up to the next command.</summary>
    public static string[] Screens(string output)
        => output.Split("> screen\n").Skip(1).Select(s => s.Split("\n> ")[0]).ToArray();
}
