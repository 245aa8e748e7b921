/*
 * Base class for short-lived world-space labels. Pop places the label, sets its translated text
 * and optional icon, and restarts the timer. Update then drifts the label along direction at
 * moveSpeed until duration seconds have passed, and then destroys it.
 */
using Utils.Extensions;
using UnityEngine;

namespace Game.World.Indicators
{
    public class FloatingText : MonoBehaviour
    {
        [SerializeField] private float duration;
        [SerializeField] private Vector3 direction;
        [SerializeField] private float moveSpeed;
        [SerializeField] private TMPro.TextMeshPro textMeshPro;
        [SerializeField] private SpriteRenderer spriteRenderer;
        
        private float startTime;

        public void Pop(Vector3 position, string text, Sprite icon)
        {
            transform.position = position;
            startTime = Time.time;
            textMeshPro.text = text.Translate();
            if (spriteRenderer != null)
            {
                spriteRenderer.sprite = icon;
            }
        }

        /// <summary>
        /// Replaces the serialized references with the first matching components found on this
        /// object or its children.
        /// </summary>
        private void Awake()
        {
            spriteRenderer = GetComponentInChildren<SpriteRenderer>();
            textMeshPro = GetComponentInChildren<TMPro.TextMeshPro>();
        }

        private void Update()
        {
            // Elapsed time is measured from the latest Pop, so calling Pop again extends the
            // lifetime.
            if (Time.time - startTime > duration)
            {
                Destroy(gameObject);
            }
            else
            {
                transform.position += direction * (moveSpeed * Time.deltaTime);
            }
        }
    }
}
