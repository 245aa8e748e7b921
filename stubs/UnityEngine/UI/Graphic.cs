// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic and Image (Unity UI package): hold colour, sprite and fill; draw nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// A UI element with a colour and a material.
    /// </summary>
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private Material _material;

        public virtual Color color
        {
            get => _color;
            set => _color = value;
        }

        /// <summary>The set material, or a blank one made on first read.</summary>
        public virtual Material material
        {
            get
            {
                if (_material == null)
                {
                    _material = new Material((Shader)null);
                }
                return _material;
            }
            set => _material = value;
        }

        public RectTransform rectTransform => GetComponent<RectTransform>();

        /// <summary>Unity tints the rendered mesh without touching <see cref="color"/>; nothing is rendered here.</summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
        }
    }

    /// <summary>
    /// A graphic that a mask can clip.
    /// </summary>
    public abstract class MaskableGraphic : Graphic
    {
    }

    /// <summary>
    /// Shows a sprite, optionally filled only in part.
    /// </summary>
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private float _fillAmount = 1f;

        public Sprite sprite
        {
            get => _sprite;
            set => _sprite = value;
        }

        /// <summary>Clamped to 0..1 as in Unity.</summary>
        public float fillAmount
        {
            get => _fillAmount;
            set => _fillAmount = Mathf.Clamp01(value);
        }

        public float alphaHitTestMinimumThreshold { get; set; }
    }
}
