using System;
using System.Diagnostics;
using System.IO;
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
}
