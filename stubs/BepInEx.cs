// Stand-in for BepInEx and its IL2CPP loader: the plug-in attribute, the config folder, the log
// and the base class that the loader constructs and calls Load() on.
using System;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string guid, string name, string version) => Name = name;

        public string Name { get; }
    }

    public static class Paths
    {
        /// <summary>BepInEx/config: set by the host before any plug-in loads.</summary>
        public static string ConfigPath { get; set; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        readonly string _source;

        public ManualLogSource(string sourceName) => _source = sourceName;

        public void LogInfo(object data) => Console.WriteLine($"[Info : {_source}] {data}");

        public void LogError(object data) => Console.WriteLine($"[Error : {_source}] {data}");
    }
}

namespace BepInEx.Unity.IL2CPP
{
    public abstract class BasePlugin
    {
        protected BasePlugin() => Log = new Logging.ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>()?.Name ?? GetType().Name);

        public Logging.ManualLogSource Log { get; }

        public abstract void Load();

        /// <summary>Puts a new behaviour of type T on an object of its own, as an injected IL2CPP class.</summary>
        public T AddComponent<T>() where T : MonoBehaviour
        {
            var behaviour = (T)Activator.CreateInstance(typeof(T), IntPtr.Zero);
            new GameObject(typeof(T).FullName).Attach(behaviour);
            return behaviour;
        }
    }
}
