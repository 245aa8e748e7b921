/*
 * Tints this object's minimap sprite: baseColor when there is no owner, otherwise the owning
 * player's tint color. It follows later owner changes through the parent BaseWorldObject's
 * ownerChanged event.
 */
using Game.World.Players;
using UnityEngine;

// ReSharper disable once CheckNamespace

namespace Game.World.MiniMap
{
    public class MiniMapMaker : MonoBehaviour
    {
        [SerializeField] private Color baseColor = Color.gray;
        
        /// <summary>
        /// Shader property id is cached once for all instances.
        /// </summary>
        private static readonly int Tint = Shader.PropertyToID("_Color");
        private SpriteRenderer _spriteRenderer;
        private BaseWorldObject _baseWorldObject;
        
        private void Awake()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
            
            // Without a SpriteRenderer nothing is tinted and no listener is added.
            if(_spriteRenderer == null) return;
            // Reading .material gives this renderer its own material instance, so the tint does
            // not spread to other sprites.
            _spriteRenderer.material.SetColor(Tint,this.baseColor);
            
            _baseWorldObject = GetComponentInParent<BaseWorldObject>();
            if (_baseWorldObject != null)
            {
                _baseWorldObject.ownerChanged.AddListener(OwnerChanged);
                var owner = _baseWorldObject.GetOwner();
                if (owner != null)
                {
                    _spriteRenderer.material.SetColor(Tint,owner.playerData.tintColor);
                }
            }
        }

        /// <summary>
        /// A null new owner resets the sprite to baseColor.
        /// </summary>
        private void OwnerChanged(Player owner, Player newOwner)
        {
            if (newOwner != null)
            {
                _spriteRenderer.material.SetColor(Tint,newOwner.playerData.tintColor);
            }else
            {
                _spriteRenderer.material.SetColor(Tint, baseColor);
            }
        }

    }
}
