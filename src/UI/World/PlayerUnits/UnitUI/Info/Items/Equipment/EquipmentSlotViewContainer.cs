/*
 * Highlights the equipment slots that could take the artifact being dragged, whether the drag
 * starts in an equipment or an inventory slot view. Awake subscribes to the drag events of every
 * listed view. During a drag, each equipment slot whose CanAdd or CanSwap accepts the artifact is
 * selected. The end of a drag, disabling the container and start-up all clear every highlight.
 */
using System.Collections.Generic;
using System.Linq;
using Game.World.Items.Artifacts;
using UI.World.PlayerUnits.UnitUI.Info.Items.Inventory;
using UnityEngine;

namespace UI.World.PlayerUnits.UnitUI.Info.Items.Equipment {
    public class EquipmentSlotViewContainer : MonoBehaviour {
        public List<EquipmentSlotView> slotViews;
        public List<ArtifactInventorySlotView> artifactSlotViews;

        void Awake() {
            foreach (var slotView in slotViews) {
                slotView.OnDragSlot += OnDragSlot;
                slotView.OnDragEndSlot += OnDragEndSlot;
            }

            foreach (var slotView in artifactSlotViews) {
                slotView.OnDragSlot += OnDragSlot;
                slotView.OnDragEndSlot += OnDragEndSlot;
            }
            
            DeselectAll();
        }

        private void OnDisable() {
            DeselectAll();
        }

        void OnDragSlot(ArtifactData artifactData) {
            // Null entries in the list are skipped, and slots already selected are simply selected
            // again on each drag event.
            foreach (var slotView in slotViews.Where(x => x != null && (x.CanAdd(artifactData) || x.CanSwap(artifactData)))) {
                slotView.Select();
            }
        }

        void OnDragEndSlot() {
            DeselectAll();
        }

        void DeselectAll() {
            foreach (var slotView in slotViews.Where(x => x != null)) {
                slotView.Deselect();
            }
        }
    }
}
