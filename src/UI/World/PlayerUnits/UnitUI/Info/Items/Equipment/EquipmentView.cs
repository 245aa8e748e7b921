/*
 * Connects the equipment slot views to a unit's Equipment and picks a target slot for an artifact.
 * Init hands every child slot view, inactive ones included, a delegate that returns the matching
 * EquipmentSlot by reference from the equipment's indexer.
 */
using System.Linq;
using System.Collections.Generic;
using Game.World.Players.Units.Inventories.Artifacts;
using UnityEngine;

namespace UI.World.PlayerUnits.UnitUI.Info.Items.Equipment {
    public class EquipmentView : MonoBehaviour {
        
        Game.World.Players.Units.Inventories.Artifacts.Equipment _equipment;
        
        [SerializeField]
        RectTransform slotsTransform;
        

        public void Init(Game.World.Players.Units.Inventories.Artifacts.Equipment equipment) {
            _equipment = equipment;
            foreach (var slot in slotsTransform.GetComponentsInChildren<EquipmentSlotView>(true)) {
                slot.Init(GetSlot);
            }
        }

        ref EquipmentSlot GetSlot(EquipmentSlotType slotType) {
            return ref _equipment[slotType];
        }


        /// <summary>
        /// Returns null if no active child view matches any listed type. Otherwise it returns the
        /// first empty matching view, or failing that the first matching view in child order. Only
        /// active children are searched here, unlike in Init.
        /// </summary>
        public EquipmentSlotView GetBestSlot(List<EquipmentSlotType> slotTypes) {
            List<EquipmentSlotView> equipmentSlotViews = slotsTransform
                .GetComponentsInChildren<EquipmentSlotView>()
                .Where(x => x != null && slotTypes.Contains(x.slotType))
                .ToList();
            if (equipmentSlotViews.Count == 0) {
                return null;
            }

            var notEmptySlot = equipmentSlotViews.FirstOrDefault(x => x.IsEmpty());
            if (notEmptySlot != null) {
                return notEmptySlot;
            }

            var firstSlot = equipmentSlotViews.FirstOrDefault();
            return firstSlot;
        }
    }
}
