/*
 * Builds interface elements at runtime from static helpers that share a theme and a font.
 * ApplyTheme turns the settings' hex colors and opacities into the static colors. FindFont takes a
 * font from text already present in the game's scene and caches it. Rect creates a child object;
 * At, Anchored or Fill then position it, and Box, Label, Button, TextButton and Input add visuals
 * and behaviour. Label and Input read Font and the colors at the moment they run, so anything
 * built before ApplyTheme or a successful FindFont gets the values held then.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace CommandBinds;

/// <summary>
/// Builds the interface at runtime from Unity UI and TextMeshPro parts, drawn with the game's own font.
/// The colors are filled from the settings file when it loads.
/// </summary>
public static class Ui
{
    /// <summary>
    /// Until ApplyTheme runs, these hold default(Color), which is fully transparent black.
    /// </summary>
    public static Color Back;
    public static Color Field;
    public static Color Border;
    public static Color Accent;
    public static Color TextColor;
    public static Color Dim;
    public static Color Error;

    public static TMP_FontAsset Font;

    public static void ApplyTheme(Settings.ThemeColors t)
    {
        // A fresh ThemeColors supplies the built-in hex value whenever a setting can't be parsed.
        Settings.ThemeColors d = new();
        Back = ThemeColor(t.Background, d.Background, t.BackgroundOpacity);
        Field = ThemeColor(t.Field, d.Field, t.FieldOpacity);
        Border = ThemeColor(t.Border, d.Border, t.BorderOpacity);
        // Only Background, Field and Border take an opacity; the other colors are always fully
        // opaque.
        Accent = ThemeColor(t.Accent, d.Accent, 100);
        TextColor = ThemeColor(t.Text, d.Text, 100);
        Dim = ThemeColor(t.TextDim, d.TextDim, 100);
        Error = ThemeColor(t.Error, d.Error, 100);
    }

    /// <summary>HTML color (#RRGGBB) with an opacity 0..100 (0 is a see-through color).</summary>
    internal static Color ThemeColor(string html, string fallback, int opacity = 100)
    {
        // Example: "#zzz" with opacity 45 gives the default color at alpha 0.45; opacity 150
        // clamps to alpha 1.
        if (!ColorUtility.TryParseHtmlString(html, out Color c)) ColorUtility.TryParseHtmlString(fallback, out c);
        // This overwrites any alpha that a #RRGGBBAA value carried.
        c.a = Math.Clamp(opacity, 0, 100) / 100f;
        return c;
    }

    public static bool FindFont()
    {
        // Once a font is cached, every later call returns at once without searching the scene.
        if (Font != null) return true;
        // Takes the first TextMeshProUGUI object that has a font; it returns false while the scene
        // has none, so callers can try again later.
        foreach (var o in UnityEngine.Object.FindObjectsOfType(Il2CppInterop.Runtime.Il2CppType.Of<TextMeshProUGUI>()))
        {
            var cast = o.TryCast<TextMeshProUGUI>();
            if (cast != null && cast.font != null) { Font = cast.font; return true; }
        }
        return false;
    }

    /// <summary>
    /// An unparsable color falls back to the current TextColor, and a parsed value keeps its own
    /// alpha.
    /// </summary>
    public static Color ParseColor(string html)
        => ColorUtility.TryParseHtmlString(html, out Color c) ? c : TextColor;

    public static RectTransform Rect(Transform parent, string name)
    {
        var go = new GameObject(name);
        var rt = go.AddComponent<RectTransform>();
        // With false, the new rect keeps its local values and sits relative to the parent instead
        // of keeping a world position.
        rt.SetParent(parent, false);
        return rt;
    }

    /// <summary>Anchored to the parent's top-left corner: pixels right and down from it, exact size.</summary>
    public static RectTransform At(this RectTransform rt, float x, float y, float w, float h)
    {
        rt.pivot = new Vector2(0, 1);
        rt.anchorMin = rt.anchorMax = new Vector2(0, 1);
        // Unity's anchored y grows upward, so y is negated: At(10, 20, …) puts the top-left corner
        // 10 right of and 20 below the parent's top-left.
        rt.anchoredPosition = new Vector2(x, -y);
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    /// <summary><see cref="At"/> with a choice of corner ("TopLeft", "BottomRight", "Center"...): x and y count from it, inwards from the right and top edges.</summary>
    public static RectTransform Anchored(this RectTransform rt, string anchor, float x, float y, float w, float h)
    {
        // A substring test on the lowercased name: a null or unknown anchor such as "Middle" falls
        // to the centre on both axes.
        string a = (anchor ?? "").ToLowerInvariant();
        float px = a.Contains("left") ? 0f : a.Contains("right") ? 1f : 0.5f;
        float py = a.Contains("top") ? 1f : a.Contains("bottom") ? 0f : 0.5f;
        rt.pivot = rt.anchorMin = rt.anchorMax = new Vector2(px, py);
        // Pivot and anchor coincide, so the rect's own matching corner lands at the offset.
        // Example: "Bottom", X 236, Y 115 puts the bottom-centre 236 px right of the screen centre
        // and 115 px up. "TopRight", X 20 becomes -20, which moves it inward.
        rt.anchoredPosition = new Vector2(px == 1 ? -x : x, py == 1 ? -y : y);
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }

    public static RectTransform Fill(this RectTransform rt, float pad = 0)
    {
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.offsetMin = new Vector2(pad, pad);
        // The rect stretches over the whole parent, inset by pad on every side.
        rt.offsetMax = new Vector2(-pad, -pad);
        return rt;
    }

    public static Image Box(RectTransform rt, Color fill, Color? border = null, float width = 2f)
    {
        var img = rt.gameObject.AddComponent<Image>();
        img.color = fill;
        if (border != null)
        {
            var o = rt.gameObject.AddComponent<Outline>();
            o.effectColor = border.Value;
            // The border is an Outline effect offset by width, not a separate frame object.
            o.effectDistance = new Vector2(width, -width);
        }
        return img;
    }

    public static TextMeshProUGUI Label(Transform parent, string text, float size, Color color,
        TextAlignmentOptions align = TextAlignmentOptions.Center)
    {
        var t = Fill(Rect(parent, "Label")).gameObject.AddComponent<TextMeshProUGUI>();
        t.font = Font;
        t.fontSize = size;
        t.enableAutoSizing = true;
        t.fontSizeMax = size;
        // Auto-size shrinks text down to 45% of size, never below 8: size 15 gives a minimum of 8
        // (6.75 is raised), size 30 gives 13.5.
        t.fontSizeMin = Math.Max(8, size * 0.45f);
        t.color = color;
        t.alignment = align;
        t.enableWordWrapping = false;
        t.overflowMode = TextOverflowModes.Ellipsis;
        // Labels don't catch raycasts, so a click reaches the button or field under them.
        t.raycastTarget = false;
        t.text = text;
        return t;
    }

    public static Button Button(RectTransform rt, Action onClick)
    {
        var b = rt.gameObject.AddComponent<Button>();
        var img = rt.GetComponent<Image>();
        if (img != null) b.targetGraphic = img;

        ColorBlock cb = b.colors;
        // A tint above 1 brightens the target image on hover, and 0.8 darkens it while pressed.
        cb.highlightedColor = new Color(1.25f, 1.25f, 1.25f, 1f);
        cb.pressedColor = new Color(0.8f, 0.8f, 0.8f, 1f);
        b.colors = cb;

        // Under IL2CPP the managed Action must be converted to a UnityAction. The wrapper logs any
        // exception from the handler so it doesn't escape into Unity's click dispatch.
        b.onClick.AddListener(Il2CppInterop.Runtime.DelegateSupport.ConvertDelegate<UnityEngine.Events.UnityAction>(new Action(() =>
        {
            try { onClick(); }
            catch (Exception e) { Plugin.L.LogError(e); }
        })));
        return b;
    }

    public static (Button, TextMeshProUGUI) TextButton(Transform parent, string text,
        float x, float y, float w, float h, Color border, Action onClick, float size = 15f)
    {
        var rt = Rect(parent, "Button").At(x, y, w, h);
        Box(rt, Field, border);
        var label = Label(rt, text, size, TextColor);
        return (Button(rt, onClick), label);
    }

    /// <summary>A single line input, built inactive and switched on once it is wired.</summary>
    public static TMP_InputField Input(Transform parent, float x, float y, float w, float h,
        int limit, string placeholder = "", float size = 15f)
    {
        var rt = Rect(parent, "Input").At(x, y, w, h);
        rt.gameObject.SetActive(false);
        Box(rt, Field, Border);

        var viewport = Rect(rt, "Text Area").Fill(4);
        // The mask clips text scrolled past the padded area, keeping 4 px inside the box.
        viewport.gameObject.AddComponent<RectMask2D>();

        TextMeshProUGUI ph = Label(viewport, placeholder, size, Dim, TextAlignmentOptions.Left);
        ph.overflowMode = TextOverflowModes.Overflow;
        // The field scrolls its own text, so the placeholder and the text keep a fixed size and
        // overflow into the mask instead of shrinking.
        ph.enableAutoSizing = false;

        TextMeshProUGUI tx = Label(viewport, "", size, TextColor, TextAlignmentOptions.Left);
        tx.overflowMode = TextOverflowModes.Overflow;
        tx.enableAutoSizing = false;

        var input = rt.gameObject.AddComponent<TMP_InputField>();
        input.textViewport = viewport;
        input.textComponent = tx;
        input.placeholder = ph;
        input.fontAsset = Font;
        input.pointSize = size;
        input.characterLimit = limit;
        input.lineType = TMP_InputField.LineType.SingleLine;
        input.caretColor = TextColor;
        // The caret takes caretColor only while customCaretColor is set.
        input.customCaretColor = true;
        rt.gameObject.SetActive(true);
        return input;
    }

    /// <summary>True while the cursor is over this rect.</summary>
    public static bool MouseOver(RectTransform rt)
    {
        // An inactive rect, or no mouse device, always counts as not hovered.
        if (rt == null || !rt.gameObject.activeInHierarchy || Mouse.current == null) return false;
        return RectTransformUtility.RectangleContainsScreenPoint(rt, Mouse.current.position.ReadValue());
    }
}
