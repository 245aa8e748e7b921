// Stand-in for TMPro.TMP_Text, TextMeshProUGUI, TextMeshPro and TextAlignmentOptions (TextMesh Pro package): hold the text and its settings; no mesh.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// How text lines up in its box.
    /// </summary>
    public enum TextAlignmentOptions
    {
        TopLeft = 0,
        Center = 4
    }

    /// <summary>
    /// A text element: the string, its size and alignment.
    /// </summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string _text = string.Empty;
        [SerializeField] private float _fontSize = 36f;
        [SerializeField] private TextAlignmentOptions _alignment = TextAlignmentOptions.TopLeft;

        public virtual string text
        {
            get => _text;
            set => _text = value;
        }

        public float fontSize
        {
            get => _fontSize;
            set => _fontSize = value;
        }

        public TextAlignmentOptions alignment
        {
            get => _alignment;
            set => _alignment = value;
        }

        /// <summary>Unity rebuilds the text mesh here; there is no mesh in the stand-in.</summary>
        public virtual void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
        }
    }

    /// <summary>
    /// Text on a UI canvas.
    /// </summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>
    /// Text in the world (on a mesh renderer).
    /// </summary>
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text
    {
    }
}
