/*
 * One arrow segment of a displayed path. Init puts it on a path node at z = 1, turns it to point
 * at the next node, and tints it green or red. When the owning unit's collider enters its trigger,
 * it takes itself out of the PathIndicator's list and destroys its GameObject. That way arrows
 * vanish behind the unit as it walks.
 */
using UnityEngine;

namespace Game.World.Players.Units.PathFinders
{
    [RequireComponent(typeof(SpriteRenderer))]
    [RequireComponent(typeof(Collider2D))]
    public class PathNodeIndicator : MonoBehaviour
    {
        private         Unit          _unit;
        private         PathIndicator _pathIndicator;
        private         SpriteRenderer         spriteRenderer;
        public          Sprite        straightArrow;
        public          Sprite        gownoArrow;

        public Color walkableColor    = Color.green;
        public Color notWalkableColor = Color.red;
        public void Init(PathIndicator pathIndicator, Unit unit, bool isWalkable, Vector3 position, Vector3 target)
        {
            _pathIndicator = pathIndicator;
            _unit          = unit;
            
            // The renderer is fetched here, not in Awake, so SetSprite and UpdateColor depend on
            // Init having run first.
            spriteRenderer = GetComponent<SpriteRenderer>();
            transform.position = new Vector3(position.x, position.y, 1);
            // The target is put at the arrow's own z, so the direction lies flat in the XY plane.
            var to = new Vector3(target.x, target.y, transform.position.z) - transform.position;
            SetSprite(to);
            UpdateColor(isWalkable);
        }

        private void SetSprite(Vector3 rot)
        {
            spriteRenderer.sprite = straightArrow;
            // Setting transform.right rotates the object so its local X axis points along rot.
            transform.right       = rot;
        }

        private void UpdateColor(bool isWalkable)
        {
            spriteRenderer.color = isWalkable?walkableColor:notWalkableColor;
        }
        private void OnTriggerEnter2D(Collider2D other)
        {
            var unitComponent = other.gameObject.GetComponent<Unit>();
            // Other units pass through without effect; only the unit given to Init, matched by
            // instance ID, clears the arrow.
            if (unitComponent != null && unitComponent.GetInstanceID() == _unit.GetInstanceID())
            {
                _pathIndicator.Remove(this);
                Destroy(gameObject);
            }
        }
    }
}
