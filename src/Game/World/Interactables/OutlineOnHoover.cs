/*
 * Outlines the sprite while the mouse is over its collider. Awake assigns a shared outline
 * material, loaded once from Resources. On enter, the hover handler sets the _Outline flag to 1
 * with the chosen colour, and on exit it sets the flag back to 0.
 */
using Game.World;
using UnityEngine;


namespace Game.World.Interactables
{
    [RequireComponent(typeof(Collider2D))]
    [RequireComponent(typeof(SpriteRenderer))]
    public class OutlineOnHoover : MonoBehaviour
    {
        [SerializeField] private Color color = Color.green;
        
        [HideInInspector] private SpriteRenderer spriteRenderer;
        
        private static readonly int OutlineColor = Shader.PropertyToID("_OutlineColor");
        private static readonly int Outline = Shader.PropertyToID("_Outline");
        private static Material material;

        
        private void Awake()
        {
            if (material == null)
            {
                material = Resources.Load<Material>("Materials/Sprite Outline");
            }
            spriteRenderer = GetComponent<SpriteRenderer>();
            spriteRenderer.material = material;
        }

        private void OnMouseEnter()
        {
            // Accessing material gives this renderer its own instance, so the outline shows only
            // on the hovered sprite.
            spriteRenderer.material.SetFloat(Outline, 1f);
            spriteRenderer.material.SetColor(OutlineColor, color);
        }

        private void OnMouseExit()
        {
            spriteRenderer.material.SetFloat(Outline, 0f);
        }
    }

}
