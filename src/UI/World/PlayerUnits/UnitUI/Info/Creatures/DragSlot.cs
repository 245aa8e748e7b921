using UnityEngine;

namespace UI.World.PlayerUnits.UnitUI.Info.Creatures
{
    /// <summary>
    /// Dragged handle carrying part of a creature stack: dropping it on a slot moves amount
    /// creatures out of the parent slot.
    /// </summary>
    public class DragSlot : MonoBehaviour
    {
        public CreatureSlotView parent;
        public int amount;
    }
}
