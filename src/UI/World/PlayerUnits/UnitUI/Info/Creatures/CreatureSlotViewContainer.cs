/*
 * Keeps at most one CreatureSlotView selected among its list. Awake subscribes to each slot's
 * OnClick. A click clears every selection and then selects the clicked slot only if it holds a
 * creature, so selectedCreatureSlotView is either null or was non-empty when chosen. The delete
 * and split buttons read that field.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI.World.PlayerUnits.UnitUI.Info.Creatures
{
    public class CreatureSlotViewContainer : MonoBehaviour
    {
        public CreatureSlotView selectedCreatureSlotView;
        public List<CreatureSlotView> creatureSlotViews;

        private void Awake()
        {
            foreach (var item in creatureSlotViews)
            {
                item.OnClick += CreatureSlotViewOnClick;
            }
            DeselectAll();
        }

        private void OnDisable()
        {
            // Disabling clears the selection, so the view starts with nothing selected when shown
            // again.
            DeselectAll();
        }

        private void CreatureSlotViewOnClick(CreatureSlotView creatureSlotView)
        {
            DeselectAll();
            if (!creatureSlotView.IsEmpty())
            {
                selectedCreatureSlotView = creatureSlotView;
                selectedCreatureSlotView.Select();
            }
        }

        private void DeselectAll()
        {
            selectedCreatureSlotView = null;
            foreach (var item in creatureSlotViews)
            {
                // Null entries in the list are skipped.
                if (item != null)
                {
                    item.Deselect();
                }
            }
        }
    }
}
