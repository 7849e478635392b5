/*
 * Loads the settings file at startup, chooses the interface language, loads macros and binds,
 * applies the theme and sets up the overlay, then attaches the per-frame Runner and applies every
 * Harmony patch in the assembly. Run puts a macro's command lines into one shared static queue.
 * Runner.Update sends one command from that queue every CommandInterval through Chat.Send. A
 * failed send or any exception in Update clears the queue, and Busy blocks new macros until the
 * queue is empty.
 */
using BepInEx;
using BepInEx.Unity.IL2CPP;
using HarmonyLib;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CommandBinds;

[BepInPlugin(Guid, Name, Version)]
public class Plugin : BasePlugin
{
    public const string Guid = "vrisingmod.commandbinds";
    public const string Name = "CommandBinds";
    public const string Version = "1.0.1";

    public const int MaxCommands = 6;
    public const float CommandInterval = 0.2f;

    internal static BepInEx.Logging.ManualLogSource L;

    static readonly Queue<string> _queue = new();
    static float _nextSend;

    public override void Load()
    {
        L = Log;
        Settings s;
        try { s = Settings.Load(); }
        catch (Exception e) { Log.LogError($"{Settings.FilePath} could not be read, using defaults: {e.Message}"); s = new(); }

        // "ru" or "en" in any case forces the language; anything else, including "auto" or a
        // missing value, follows the system language, so Belarusian, Russian and Ukrainian systems
        // get Russian.
        Text.Ru = s.Language?.ToLowerInvariant() switch
        {
            "ru" => true,
            "en" => false,
            _ => Application.systemLanguage is SystemLanguage.Belarusian or SystemLanguage.Russian or SystemLanguage.Ukrainian,
        };
        // A macro file that can't be read is only logged, so the plugin still loads without
        // macros.
        try { Macros.Load(); }
        catch (Exception e) { Log.LogError($"macros could not be read: {e.Message}"); }
        Binds.Load();

        Ui.ApplyTheme(s.Theme);
        Overlay.Init(s);
        AddComponent<Runner>();
        new Harmony(Guid).PatchAll(typeof(Plugin).Assembly);
        Log.LogInfo($"{Name} {Version} loaded, {Macros.All.Count} macro(s), {s.Buttons.Count} screen button(s)");
    }

    /// <summary>
    /// At least two characters, a dot, then a letter or digit: ".home" passes, while ".", ". x" and
    /// "..x" do not.
    /// </summary>
    internal static bool IsCommand(string s) => s.Length > 1 && s[0] == '.' && char.IsLetterOrDigit(s[1]);

    public static bool Busy => _queue.Count > 0;

    /// <summary>Plays the macro: its commands go into the queue, one every <see cref="CommandInterval"/>.</summary>
    public static void Run(Macro m)
    {
        // A macro pressed while another is still draining is dropped, not queued behind it.
        if (Busy || m == null || !Chat.InGame()) return;
        foreach (string c in m.Commands)
            if (IsCommand(c)) _queue.Enqueue(c);
        // Setting the time to now lets the first command go out on the very next Update.
        _nextSend = Time.realtimeSinceStartup;
    }

    public class Runner : MonoBehaviour
    {
        float _nextSecond;

        public Runner(IntPtr ptr) : base(ptr) { }

        void Update()
        {
            // Any exception clears the queue, so a faulty macro doesn't keep throwing every frame.
            try
            {
                float now = Time.realtimeSinceStartup;
                if (now >= _nextSecond)
                {
                    _nextSecond = now + 1f;
                    Overlay.Second(Chat.InGame());
                }

                // dripping the macro into the chat
                if (_queue.Count > 0 && now >= _nextSend)
                {
                    // False means no client world or not in game, so the rest of the macro is
                    // dropped instead of retried; three commands take about 0.4 s after the first.
                    if (!Chat.Send(_queue.Dequeue())) _queue.Clear();
                    _nextSend = now + CommandInterval;
                }

                // keys: the overlay always gets them, the macros only outside the chat
                var kb = UnityEngine.InputSystem.Keyboard.current;
                Overlay.Frame(kb);
                // Macros and binds fire only while nothing is draining, no combo is being
                // recorded, the overlay is visible and no text field has the keys.
                if (kb == null || Busy || KeyCombo.Recording || !Overlay.Visible || Chat.IsTyping()) return;
                Macro hit = KeyCombo.Pressed(kb, Macros.All);
                if (hit != null) Run(hit);
                // a key bound with .bind runs its commands the same way
                foreach (var b in Binds.All)
                    if (kb[b.Key].wasPressedThisFrame) Run(new Macro { Commands = new(b.Value) });
            }
            catch (Exception e) { L.LogError(e); _queue.Clear(); }
        }
    }
}
