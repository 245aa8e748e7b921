// Stand-in for UnityEngine.Renderer, SpriteRenderer, MeshRenderer, Sprite, Texture, Texture2D, Material, Shader, Font, TextMesh and TextAnchor (Unity engine): plain holders; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base of image assets: a pixel size.
    /// </summary>
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    /// <summary>
    /// A 2D image (blank here).
    /// </summary>
    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    /// <summary>
    /// A sprite: a rect of a texture. Blank sprites have an empty rect.
    /// </summary>
    public class Sprite : Object
    {
        public Rect rect { get; set; }
        public float pixelsPerUnit { get; set; } = 100f;
    }

    /// <summary>
    /// A shader, known by name; property names map to stable ids.
    /// </summary>
    public class Shader : Object
    {
        public static int PropertyToID(string name)
        {
            return Animator.StringToHash(name);
        }
    }

    /// <summary>
    /// A material: its shader, keywords, and the colour properties set on it (float properties are
    /// taken and not kept: nothing reads them back).
    /// </summary>
    public class Material : Object
    {
        private readonly Dictionary<int, Color> _colors = new Dictionary<int, Color>();
        private readonly HashSet<string> _keywords = new HashSet<string>();

        /// <summary>A blank material, as Resources.Load gives for missing art.</summary>
        internal Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>A copy with the source's shader, properties and keywords.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _colors = new Dictionary<int, Color>(source._colors);
            _keywords = new HashSet<string>(source._keywords);
        }

        public Shader shader { get; set; }

        public void SetFloat(int nameID, float value)
        {
        }
        public void SetColor(int nameID, Color value) => _colors[nameID] = value;
        public Color GetColor(int nameID) => _colors.TryGetValue(nameID, out Color value) ? value : default;
        public void EnableKeyword(string keyword) => _keywords.Add(keyword);
        public void DisableKeyword(string keyword) => _keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);
    }

    /// <summary>
    /// Base of the renderers: on/off, material and sorting.
    /// </summary>
    public class Renderer : Component
    {
        [SerializeField] private Material _sharedMaterial;
        private bool _ownsMaterial;

        [SerializeField] private bool _enabled = true;
        [SerializeField] private int _sortingOrder;

        public bool enabled { get => _enabled; set => _enabled = value; }
        public int sortingOrder { get => _sortingOrder; set => _sortingOrder = value; }

        public Material sharedMaterial
        {
            get => _sharedMaterial;
            set
            {
                _sharedMaterial = value;
                _ownsMaterial = false;
            }
        }

        /// <summary>As in Unity, the first read gives this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!_ownsMaterial)
                {
                    _sharedMaterial = _sharedMaterial == null ? new Material((Shader)null) : new Material(_sharedMaterial);
                    _ownsMaterial = true;
                }
                return _sharedMaterial;
            }
            set => sharedMaterial = value;
        }

        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    /// <summary>
    /// Shows a sprite; its bounds are the sprite's size in world units, centred on the object.
    /// </summary>
    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite _sprite;
        [SerializeField] private Color _color = Color.white;

        public Sprite sprite { get => _sprite; set => _sprite = value; }
        public Color color { get => _color; set => _color = value; }

        public override Bounds bounds
        {
            get
            {
                if (sprite == null)
                {
                    return base.bounds;
                }
                Vector3 size = new Vector3(sprite.rect.width / sprite.pixelsPerUnit, sprite.rect.height / sprite.pixelsPerUnit, 0f);
                return new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale));
            }
        }
    }

    /// <summary>
    /// Renders a mesh (here only the holder a text mesh needs).
    /// </summary>
    public class MeshRenderer : Renderer
    {
    }

    /// <summary>
    /// A font asset with the material its glyphs are drawn with.
    /// </summary>
    public class Font : Object
    {
        public Material material { get; set; }
    }

    /// <summary>
    /// Where text is anchored in its box.
    /// </summary>
    public enum TextAnchor
    {
        MiddleCenter = 4
    }

    /// <summary>
    /// Legacy 3D text: holds its settings.
    /// </summary>
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        [SerializeField] private string _text;
        [SerializeField] private Font _font;
        [SerializeField] private int _fontSize;
        [SerializeField] private TextAnchor _anchor;
        [SerializeField] private Color _color = Color.white;

        public string text { get => _text; set => _text = value; }
        public Font font { get => _font; set => _font = value; }
        public int fontSize { get => _fontSize; set => _fontSize = value; }
        public TextAnchor anchor { get => _anchor; set => _anchor = value; }
        public Color color { get => _color; set => _color = value; }
    }
}
