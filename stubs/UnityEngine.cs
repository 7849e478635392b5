// Stand-in for the Unity engine's core: objects, the scene tree, rect transforms on a 1920x1080
// screen, colours, time and the system language. Nothing is drawn; the host calls Update itself.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>There are no scenes to unload here.</summary>
        public static void DontDestroyOnLoad(Object target) { }

        /// <summary>Takes a game object, with its children, out of its parent and out of the scene.</summary>
        public static void Destroy(Object obj)
        {
            // Components passed in are ignored, and a game object goes at once; Unity destroys
            // components too, and only after the current Update loop.
            if (obj is not GameObject go) return;
            go.transform.SetParent(null, false);
            go.Forget();
        }

        /// <summary>The components of that type on the live, active game objects, in creation order.</summary>
        public static Object[] FindObjectsOfType(Type type)
            => GameObject.Live.Where(g => g.activeInHierarchy).SelectMany(g => g.Components).Where(type.IsInstanceOfType).ToArray();

        public T TryCast<T>() where T : class => this as T;
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> Live = new();
        internal readonly List<Component> Components = new();

        public GameObject(string name)
        {
            this.name = name;
            Live.Add(this);
        }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes: no OnEnable or OnDisable runs, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        /// <summary>
        /// The Transform is added on first use of this property, not when the game object is made
        /// as in Unity, so FindObjectsOfType(typeof(Transform)) misses objects whose transform was
        /// never read.
        /// </summary>
        public Transform transform => GetComponent<Transform>() ?? AddComponent<Transform>();

        /// <summary>
        /// Neither Awake nor OnEnable runs on the new component here, unlike Unity.
        /// </summary>
        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());

        public T GetComponent<T>() where T : class => Components.OfType<T>().FirstOrDefault();

        internal Component Attach(Component component)
        {
            component.gameObject = this;
            Components.Add(component);
            return component;
        }

        internal void Forget()
        {
            Live.Remove(this);
            for (int i = 0; i < transform.childCount; i++) transform.GetChild(i).gameObject.Forget();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public MonoBehaviour() { }

        /// <summary>IL2CPP classes injected by a plug-in are built from a native pointer; there is none here.</summary>
        public MonoBehaviour(IntPtr pointer) { }
    }

    public class Transform : Component
    {
        readonly List<Transform> _children = new();

        public Transform parent { get; private set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public int childCount => _children.Count;

        public Transform GetChild(int index) => _children[index];

        /// <summary>
        /// worldPositionStays is ignored and local placement is kept; Unity, given true, changes
        /// the local position so the world position stays.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            parent?._children.Remove(this);
            parent = newParent;
            newParent?._children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>The root canvas covers the screen, with scaleFactor 1.</summary>
        static readonly Vector2 Screen = new(1920f, 1080f);

        public Vector2 anchorMin { get; set; } = new(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new(0.5f, 0.5f);
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; } = new(100f, 100f);

        /// <summary>The lower left corner from the lower left anchor; setting it keeps the upper right corner.</summary>
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                Vector2 by = value - offsetMin;
                sizeDelta -= by;
                anchoredPosition += Vector2.Scale(by, Vector2.one - pivot);
            }
        }

        /// <summary>The upper right corner from the upper right anchor; setting it keeps the lower left corner.</summary>
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                Vector2 by = value - offsetMax;
                sizeDelta += by;
                anchoredPosition += Vector2.Scale(by, pivot);
            }
        }

        /// <summary>The rectangle around the pivot, in the element's own units.</summary>
        public Rect rect
        {
            get
            {
                // Any RectTransform without a RectTransform parent gets 1920x1080 here, canvas or
                // not, and Canvas.scaleFactor is ignored; Unity sizes a root canvas from the real
                // screen divided by its scale factor.
                Vector2 size = parent is RectTransform p ? Vector2.Scale(p.rect.size, anchorMax - anchorMin) + sizeDelta : Screen;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>Lower left, upper left, upper right, lower right, in screen pixels from the lower left.</summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            var (at, scale) = Placed();
            Rect r = rect;
            Vector2 min = at + Vector2.Scale(r.position, scale), max = at + Vector2.Scale(r.position + r.size, scale);
            corners[0] = new Vector3(min.x, min.y);
            corners[1] = new Vector3(min.x, max.y);
            corners[2] = new Vector3(max.x, max.y);
            corners[3] = new Vector3(max.x, min.y);
        }

        /// <summary>Where the pivot is on screen, and how much one unit of this element measures there.</summary>
        (Vector2 at, Vector2 scale) Placed()
        {
            var own = new Vector2(localScale.x, localScale.y);
            if (parent is not RectTransform p) return (Vector2.Scale(pivot, Screen), own);
            var (parentAt, parentScale) = p.Placed();
            Rect pr = p.rect;
            Vector2 anchor = pr.position + Vector2.Scale(pr.size, anchorMin + Vector2.Scale(anchorMax - anchorMin, pivot));
            return (parentAt + Vector2.Scale(anchor + anchoredPosition, parentScale), Vector2.Scale(parentScale, own));
        }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            var corners = new Vector3[4];
            rect.GetWorldCorners(corners);
            return screenPoint.x >= corners[0].x && screenPoint.x <= corners[2].x
                && screenPoint.y >= corners[0].y && screenPoint.y <= corners[2].y;
        }
    }

    public enum RenderMode { ScreenSpaceOverlay }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
        public float scaleFactor { get; set; } = 1f;
    }

    public struct Rect
    {
        public Vector2 position, size;

        public Rect(float x, float y, float width, float height)
        {
            position = new Vector2(x, y);
            size = new Vector2(width, height);
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new(0f, 0f);
        public static Vector2 one => new(1f, 1f);

        public static Vector2 Scale(Vector2 a, Vector2 b) => new(a.x * b.x, a.y * b.y);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new(a.x / d, a.y / d);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0f)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 one => new(1f, 1f, 1f);

        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    }

    public struct Vector4
    {
        public float x, y, z, w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp(t, 0f, 1f);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
    }

    public static class ColorUtility
    {
        /// <summary>#RGB, #RRGGBB or #RRGGBBAA; anything else is refused.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = default;
            // Named colours such as red and the #RGBA form are refused here; Unity accepts both.
            if (htmlString == null || htmlString.Length < 2 || htmlString[0] != '#') return false;
            string hex = htmlString.Substring(1);
            if (hex.Length == 3) hex = string.Concat(hex.Select(c => new string(c, 2)));
            if (hex.Length == 6) hex += "ff";
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint v)) return false;
            color = new Color((v >> 24) / 255f, (v >> 16 & 0xff) / 255f, (v >> 8 & 0xff) / 255f, (v & 0xff) / 255f);
            return true;
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public static class Time
    {
        static readonly Stopwatch Clock = Stopwatch.StartNew();

        /// <summary>
        /// Counts from when Time is first initialized, not from process start as in Unity.
        /// </summary>
        public static float realtimeSinceStartup => (float)Clock.Elapsed.TotalSeconds;

        /// <summary>Counted up by the host at the start of each frame.</summary>
        public static int frameCount { get; set; }
    }

    /// <summary>
    /// Languages other than these four give Unknown in Application.systemLanguage here; Unity's
    /// enum names many more.
    /// </summary>
    public enum SystemLanguage { Belarusian, English, Russian, Ukrainian, Unknown }

    public static class Application
    {
        /// <summary>The machine's language, from its culture.</summary>
        public static SystemLanguage systemLanguage => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName switch
        {
            "be" => SystemLanguage.Belarusian,
            "en" => SystemLanguage.English,
            "ru" => SystemLanguage.Russian,
            "uk" => SystemLanguage.Ukrainian,
            _ => SystemLanguage.Unknown,
        };
    }
}
