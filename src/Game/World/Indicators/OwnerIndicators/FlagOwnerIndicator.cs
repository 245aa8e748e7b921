/*
 * Tints this sprite with the owning player's tintColor and keeps it in step with ownership
 * changes. Awake subscribes to the ownerChanged event of the parent BaseWorldObject. Start applies
 * the owner present at startup, and leaves the tint unchanged when there is none.
 */
using UnityEngine;

namespace Game.World.Indicators.OwnerIndicators
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class FlagOwnerIndicator : MonoBehaviour
    {
        private BaseWorldObject _baseWorldObject;
        private SpriteRenderer _spriteRenderer;

        private void Awake()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
            _baseWorldObject = GetComponentInParent<BaseWorldObject>();
            _baseWorldObject.ownerChanged.AddListener(SetIndicatorToOwnerColor);
        }

        private void Start()
        {
            var owner = _baseWorldObject.GetOwner();
            if (owner != null)
            {
                SetIndicatorToOwnerColor(null, owner);
            }
        }

        /// <summary>
        /// Only the new owner is read.
        /// </summary>
        private void SetIndicatorToOwnerColor(Players.Player oldOwner, Players.Player newOwner)
        {
            _spriteRenderer.color = newOwner.playerData.tintColor;
        }
    }
}
