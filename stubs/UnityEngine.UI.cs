// Stand-in for Unity's UI parts: graphics, buttons and their click events, and the event system's
// selected object. Nothing is drawn or raycast; the host clicks a button by invoking onClick.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> _listeners = new();

        public void AddListener(UnityAction call) => _listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in _listeners.ToArray()) call();
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; set; }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = new(1f, 1f, 1f, 1f);
        public bool raycastTarget { get; set; } = true;
    }

    public class Image : Graphic { }

    public class Outline : MonoBehaviour
    {
        public Color effectColor { get; set; }
        public Vector2 effectDistance { get; set; }
    }

    public class RectMask2D : MonoBehaviour { }

    public class GraphicRaycaster : MonoBehaviour { }

    public class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode { ScaleWithScreenSize }

        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; }
        public float matchWidthOrHeight { get; set; }
    }

    public struct ColorBlock
    {
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
    }

    /// <summary>
    /// Derives straight from MonoBehaviour here, with no interactable flag; Unity's Button is a
    /// Selectable, whose interactable can be set false.
    /// </summary>
    public class Button : MonoBehaviour
    {
        public Graphic targetGraphic { get; set; }
        public ColorBlock colors { get; set; }
        public UnityEvent onClick { get; } = new();
    }

    public class InputField : MonoBehaviour { }
}
