/*
 * Binds the inventory slot views to a unit's Inventory and finds a free slot. Init numbers every
 * child slot view, inactive ones included, by its order under slotsTransform, so the child order
 * decides which entry of inventory.slots each view shows.
 */
using System.Linq;
using Game.World.Players.Units.Inventories.Artifacts;
using UnityEngine;

namespace UI.World.PlayerUnits.UnitUI.Info.Items.Inventory {
    public class InventoryView : MonoBehaviour
    {
        Game.World.Players.Units.Inventories.Artifacts.Inventory _inventory;
        
        [SerializeField]
        RectTransform slotsTransform;
        
        public void Init(Game.World.Players.Units.Inventories.Artifacts.Inventory inventory) {
            _inventory = inventory;
            int i = 0;
            foreach (var slot in slotsTransform.GetComponentsInChildren<ArtifactInventorySlotView>(true)) {
                slot.Init(i, GetSlot);
                i++;
            }
        }

        ref InventorySlot GetSlot(int slotIndex) {
            return ref _inventory.slots[slotIndex];
        }

        public ArtifactInventorySlotView GetEmptySlot() {
            // Searches only active children in child order and returns null when every one of them
            // holds an item.
            return slotsTransform.GetComponentsInChildren<ArtifactInventorySlotView>().FirstOrDefault(x => x.IsEmpty());
        }
    }
}
