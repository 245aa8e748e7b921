/*
 * Fills a unit's items panel and handles double clicks that move an artifact between inventory and
 * equipment. Init binds both sub-views to the unit's inventory and equipment and sets the unit
 * image.
 */
using UI.ToolTips;
using UI.World.PlayerUnits.UnitUI.Info.Items.Equipment;
using UI.World.PlayerUnits.UnitUI.Info.Items.Inventory;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Game.World.Players.Units;
using Game.World.Players.Units.Inventories.Artifacts;

namespace UI.World.PlayerUnits.UnitUI.Info.Items {
    public class UnitItemsView : MonoBehaviour{
        [SerializeField]
        InventoryView inventoryView;
        [SerializeField]
        EquipmentView equipmentView;
        [SerializeField]
        private Image unitImage;

        public void Init(Unit unit) {
            inventoryView.Init(unit.inventory);
            equipmentView.Init(unit.equipment);
            unitImage.sprite = unit.unitData.icons.inventoryIcon;
        }

        public void EquipmentDoubleClick(EquipmentSlotView equipmentSlotView) {
            if (equipmentSlotView.IsEmpty()) {
                return;
            }

            // Double-clicking an equipped item unequips it into the first empty inventory slot;
            // when none is free, nothing happens.
            var slot = inventoryView.GetEmptySlot();
            if (slot == null) {
                return;
            }
            
            // Called on the equipment view, so the empty inventory slot's content comes back to
            // equipment and the artifact goes to the inventory.
            equipmentSlotView.Swap(slot);
        }

        public void InventoryDoubleClick(ArtifactInventorySlotView artifactInventorySlotView) {
            if (artifactInventorySlotView.IsEmpty()) {
                return;
            }

            // Looks up which equipment slot types fit the artifact's type and takes the best
            // matching slot view. That slot then applies its own add, stack or swap rules against
            // the inventory slot.
            var slot = equipmentView.GetBestSlot(Game.World.Players.Units.Inventories.Artifacts.Equipment.GetSlotTypes(artifactInventorySlotView.Item.type));
            if (slot == null) {
                return;
            }
            
            slot.SwapSlots(artifactInventorySlotView);
        }
    }
}
