// Stand-in for TextMeshPro: texts and single line input fields keep what they are given; nothing
// is laid out or drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions { Left, Center }

    public enum TextOverflowModes { Overflow, Ellipsis }

    public class TMP_FontAsset : Object { }

    public class TextMeshProUGUI : Graphic
    {
        public TMP_FontAsset font { get; set; }
        public string text { get; set; } = "";
        public float fontSize { get; set; }
        public bool enableAutoSizing { get; set; }
        public float fontSizeMax { get; set; }
        public float fontSizeMin { get; set; }
        public TextAlignmentOptions alignment { get; set; }
        public bool enableWordWrapping { get; set; }
        public TextOverflowModes overflowMode { get; set; }
        public Vector4 margin { get; set; }
    }

    public class TMP_InputField : MonoBehaviour
    {
        public enum LineType { SingleLine }

        string _text = "";

        /// <summary>Shown in the text component; the placeholder shows while it is empty.</summary>
        public string text
        {
            get => _text;
            set
            {
                // No value-changed event is raised here; TextMeshPro's text setter raises
                // onValueChanged.
                _text = value ?? "";
                if (textComponent != null) textComponent.text = _text;
                if (placeholder != null) placeholder.enabled = _text.Length == 0;
            }
        }

        public RectTransform textViewport { get; set; }
        public TextMeshProUGUI textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public TMP_FontAsset fontAsset { get; set; }
        public float pointSize { get; set; }
        public int characterLimit { get; set; }
        public LineType lineType { get; set; }
        public Color caretColor { get; set; }
        public bool customCaretColor { get; set; }
    }
}
