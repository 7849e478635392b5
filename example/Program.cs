// The game's part, and no more: makes the client world with the player in it, a game text with a
// font and the input devices, loads the plug-in as BepInEx does, then runs frames while it reads
// commands from standard input, one a line (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BepInEx;
using ProjectM;
using ProjectM.Network;
using ProjectM.UI;
using TMPro;
using Unity.Entities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace CommandBinds.Example;

static class Program
{
    static World _world;
    static Entity _character;

    static void Main(string[] args)
    {
        Paths.ConfigPath = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine("BepInEx", "config"));
        Directory.CreateDirectory(Paths.ConfigPath);

        _world = new World("Client_0");
        _world.CreateSystemManaged<ClientChatSystem>();
        _world.EntityManager.CreateEntity(typeof(LocalUser));
        _character = _world.EntityManager.CreateEntity(typeof(LocalCharacter));
        var hud = new GameObject("HUD").AddComponent<TextMeshProUGUI>();
        hud.font = new TMP_FontAsset { name = "GameFont" };
        hud.text = "HUD";
        EventSystem.current = new GameObject("EventSystem").AddComponent<EventSystem>();
        Keyboard.current = new Keyboard();
        Mouse.current = new Mouse();

        new Plugin().Load();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] w = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            string rest = w.Length > 1 ? w[1].Trim() : "";
            string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (w[0])
            {
                case "wait": Wait(Number(rest)); break;
                case "key": Key(words.Select(Enum.Parse<Key>).ToList()); break;
                case "click": Click(rest); break;
                case "field": Field((int)Number(words[0]), rest.Substring(words[0].Length).Trim()); break;
                case "chat": _world.GetExistingSystemManaged<ClientChatSystem>().ParseCommand(rest); break;
                case "drag": Drag(words.Select(Number).ToArray()); break;
                case "leave": _world.EntityManager.DestroyEntity(_character); break;
                case "enter": _character = _world.EntityManager.CreateEntity(typeof(LocalCharacter)); break;
                case "screen": Screen(); break;
                default: Console.WriteLine($"unknown command '{w[0]}'"); break;
            }
        }
    }

    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>One frame, about 1/60 s: input first, then Update of each live behaviour.</summary>
    static void Frame(Action input = null)
    {
        Time.frameCount++;
        input?.Invoke();
        foreach (MonoBehaviour b in Object.FindObjectsOfType(typeof(MonoBehaviour)).Cast<MonoBehaviour>().Where(b => b.enabled))
            b.GetType().GetMethod("Update", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);
        Thread.Sleep(16);
    }

    static void Wait(float seconds)
    {
        float end = Time.realtimeSinceStartup + seconds;
        do Frame(); while (Time.realtimeSinceStartup < end);
    }

    /// <summary>The keys go down together in one frame and up in the next.</summary>
    static void Key(List<Key> keys)
    {
        Frame(() => keys.ForEach(k => Keyboard.current[k].Press()));
        Frame(() => keys.ForEach(k => Keyboard.current[k].Release()));
    }

    /// <summary>"T" or "T N": the N-th active button whose name or label is T; it becomes the selected object.</summary>
    static void Click(string rest)
    {
        int n = 1, space = rest.LastIndexOf(' ');
        if (space > 0 && int.TryParse(rest.Substring(space + 1), out n)) rest = rest.Substring(0, space);
        else n = 1;
        Button button = Object.FindObjectsOfType(typeof(Button)).Cast<Button>()
            .Where(b => b.enabled && (b.gameObject.name == rest || TextOf(b.gameObject) == rest)).ElementAtOrDefault(n - 1);
        if (button == null) { Console.WriteLine($"no button '{rest}' ({n})"); return; }
        EventSystem.current.currentSelectedGameObject = button.gameObject;
        button.onClick.Invoke();
    }

    /// <summary>Selects the N-th active input field and types the text into it, as far as its limit lets.</summary>
    static void Field(int n, string text)
    {
        var field = Object.FindObjectsOfType(typeof(TMP_InputField)).Cast<TMP_InputField>().ElementAtOrDefault(n - 1);
        if (field == null) { Console.WriteLine($"no field {n}"); return; }
        EventSystem.current.currentSelectedGameObject = field.gameObject;
        field.text = field.characterLimit > 0 && text.Length > field.characterLimit ? text.Substring(0, field.characterLimit) : text;
    }

    /// <summary>The left button goes down at the first point, moves to the second over a few frames, and up.</summary>
    static void Drag(float[] p)
    {
        Mouse mouse = Mouse.current;
        Frame(() => { mouse.position.Set(new Vector2(p[0], p[1])); mouse.leftButton.Press(); });
        for (int i = 1; i <= 5; i++)
            Frame(() => mouse.position.Set(new Vector2(p[0] + (p[2] - p[0]) * i / 5f, p[1] + (p[3] - p[1]) * i / 5f)));
        Frame(() => mouse.leftButton.Release());
    }

    /// <summary>The shown text of an element's own label, if it has one.</summary>
    static string TextOf(GameObject go)
    {
        for (int i = 0; i < go.transform.childCount; i++)
            if (go.transform.GetChild(i).GetComponent<TextMeshProUGUI>() is { enabled: true } t && t.text.Length > 0) return t.text;
        return null;
    }

    /// <summary>A window or a button: an element of its own on the canvas, or one that can be clicked.</summary>
    static bool Boxed(GameObject go) => go.GetComponent<Button>() != null || go.transform.parent?.GetComponent<Canvas>() != null;

    /// <summary>
    /// Each window and button with its rectangle on screen (x, y of the lower left corner, from the
    /// screen's lower left) and its label, then each other text that shows, in the order made.
    /// </summary>
    static void Screen()
    {
        var corners = new Vector3[4];
        foreach (GameObject go in Object.FindObjectsOfType(typeof(Transform)).Select(t => ((Transform)t).gameObject))
        {
            GameObject parent = go.transform.parent?.gameObject;
            if (Boxed(go))
            {
                ((RectTransform)go.transform).GetWorldCorners(corners);
                string label = TextOf(go);
                Console.WriteLine($"{go.name} [{corners[0].x:0},{corners[0].y:0} {corners[2].x - corners[0].x:0}x{corners[2].y - corners[0].y:0}]"
                    + (label == null ? "" : $" \"{label}\""));
            }
            else if (go.GetComponent<TextMeshProUGUI>() is { enabled: true } t && t.text.Length > 0
                && !(parent != null && Boxed(parent) && TextOf(parent) == t.text))
                Console.WriteLine($"  {(parent == null ? "" : parent.name + "/")}{go.name}: \"{t.text}\"");
        }
    }
}
