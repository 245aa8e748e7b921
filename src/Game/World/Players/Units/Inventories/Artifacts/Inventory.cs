/*
 * Stores artifacts in 30 slots, where a slot holding a stackable artifact counts extra copies in
 * itemCount instead of using another slot. Add without a slot asks GetItemSlot, which prefers an
 * occupied slot whose item CanStack the new one and otherwise takes the first empty slot. When
 * neither exists it returns -1, so Add fails. Removal and lookup match artifacts by id.
 */
using System;
using System.Linq;
using Game.World.Items.Artifacts;

namespace Game.World.Players.Units.Inventories.Artifacts
{
    [Serializable]
    public class Inventory
    {
        #region VARIABLES

        public InventorySlot[] slots = new InventorySlot[30];

        #endregion

        public bool Add(ArtifactData item)
        {
            int slot = GetItemSlot(item);

            return Add(item, slot);
        }

        /// <summary>
        /// An out-of-range slot, including -1 from GetItemSlot, returns false. An occupied slot
        /// accepts the item only when it can stack, raising the count by one.
        /// </summary>
        public bool Add(ArtifactData item, int slot)
        {
            if (slot < 0 || slot >= slots.Length)
            {
                return false;
            }

            if (slots[slot].item == null)
            {
                slots[slot].item = item;
                return true;
            }
            else
            {
                if (slots[slot].item.CanStack(item))
                {
                    slots[slot].itemCount++;

                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Returns whatever the slot held, or null; the index has no range check, so an invalid one
        /// throws.
        /// </summary>
        public ArtifactData Remove(int slot)
        {
            ArtifactData item = slots[slot].item;
            slots[slot].item = null;

            return item;
        }

        /// <summary>
        /// The loop does not stop at a match, so when several slots hold the same id only the last
        /// of them is cleared and its count reset.
        /// </summary>
        public void Remove(ArtifactData artifactData)
        {
            int index = -1;
            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].item == null)
                {
                    continue;
                }

                if (slots[i].item.id == artifactData.id)
                {
                    index = i;
                }
            }

            if (index > -1)
            {
                slots[index].item = null;
                slots[index].itemCount = 0;
            }
        }

        public bool Contains(ArtifactData artifactData)
        {
            return slots.Any((x) => x.item != null && x.item.id == artifactData.id);
        }

        /// <summary>
        /// With stack false the stacking search is skipped and only an empty slot is sought.
        /// </summary>
        public int GetItemSlot(ArtifactData item, bool stack = true)
        {
            if (stack)
            {
                for (int i = 0; i < slots.Length; i++)
                {
                    if (slots[i].item != null && slots[i].item.CanStack(item))
                    {
                        return i;
                    }
                }
            }

            for (int i = 0; i < slots.Length; i++)
            {
                if (slots[i].item == null)
                {
                    return i;
                }
            }

            return -1;
        }

        public void RemoveAllItems()
        {
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i].item = null;
            }
        }
    }
}
