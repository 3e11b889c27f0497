// Stands in for TextMesh Pro (namespace TMPro): the text components the game's scripts use. A TMP_Text is a
// UI graphic (UnityEngine.UI.MaskableGraphic, as in Unity), so its color and enabled work as for any graphic;
// it holds its text, size and alignment. Nothing is laid out or drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro {
    public enum TextAlignmentOptions { Center }

    /// <summary>The base of both TextMesh Pro text components.</summary>
    public class TMP_Text : MaskableGraphic {
        string textValue = string.Empty;

        public virtual string text {
            get { return textValue; }
            set { textValue = value ?? string.Empty; }
        }

        public float fontSize { get; set; }

        public TextAlignmentOptions alignment { get; set; }
    }

    /// <summary>The text on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>The text placed in the world.</summary>
    public class TextMeshPro : TMP_Text { }
}
