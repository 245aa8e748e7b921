/*
 * Pops the serialized text at the given position with no icon and no offset.
 */
using UnityEngine;

namespace Game.World.Indicators
{
    public class NoMovementPointsFloatingText : FloatingText
    {
        [SerializeField] private string text;

        public void Pop(Vector3 position)
        {
            Pop(position, text, null);
        }
    }
    
}
