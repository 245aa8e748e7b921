/*
 * Adds a shader outline to a sprite that can be switched on with a colour and switched off again.
 */
using UnityEngine;

namespace Game.World.Indicators
{
    public class SpriteOutline : MonoBehaviour
    {
        public float width = 0.03f;
        /// <summary>
        /// Loaded from Resources once and shared by all instances as the starting material.
        /// </summary>
        private static Material outlineMaterial;
        private static readonly int OutlineColor = Shader.PropertyToID("_OutlineColor");
        private static readonly int OutlineWidth = Shader.PropertyToID("_OutlinePixelWidth");
        private Material _material;

        private void Awake()
        {
            var spriteRenderer = GetComponent<SpriteRenderer>();
            if (outlineMaterial == null)
            {
                outlineMaterial = Resources.Load<Material>("Materials/BaseWorldObjectMaterial");
            }
            spriteRenderer.material = outlineMaterial;
            // Reading material back gives this renderer its own material instance. Width, colour
            // and keyword changes therefore affect only this sprite.
            _material = spriteRenderer.material;
            SetWidth(width);
        }

        /// <summary>
        /// Enabling the OUTBASE_ON keyword turns the outline on. Without a material from Awake, the
        /// call does nothing.
        /// </summary>
        public void OutlineOn(Color color)
        {
            if (_material == null)
            {
                return;
            }
            _material.EnableKeyword("OUTBASE_ON");
            SetColor(color);
        }
        public void OutlineOff()
        {
            if (_material == null)
            {
                return;
            }
            _material.DisableKeyword("OUTBASE_ON");
        }
        
        /// <summary>
        /// SetWidth and SetColor have no material check, unlike OutlineOn and OutlineOff, and rely
        /// on Awake having run.
        /// </summary>
        public void SetWidth(float width)
        {
            _material.SetFloat(OutlineWidth, width);
        }

        public void SetColor(Color color)
        {
            _material.SetColor(OutlineColor, color);
        }
    }
}
