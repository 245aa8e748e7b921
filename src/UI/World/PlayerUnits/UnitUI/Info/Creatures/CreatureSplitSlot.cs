/*
 * Drives a split button for the slot selected in a CreatureSlotViewContainer, polling on every
 * physics step like the delete buttons. CanSplit needs a non-empty selection, an owner whose
 * creature array has at least one null or dead entry, and a selected stack larger than one. Check
 * flips the MultiImageButton and swaps sprites only when that answer changes. SplitUnits opens the
 * shared SplitUnitView for the selected slot.
 */
using System.Linq;
using Testowe;
using UI.World.BuildingsViews.CastleViews.Units;
using UnityEngine;
using UnityEngine.UI;

namespace UI.World.PlayerUnits.UnitUI.Info.Creatures
{
    public class CreatureSplitSlot : MonoBehaviour
    {
        public CreatureSlotViewContainer creatureSlotViewContainer;

        /// <summary>
        /// Taken from this GameObject in Awake. If it is missing, the button state is never
        /// changed.
        /// </summary>
        private MultiImageButton _multiImageButton;

        public Image background;
        public Image foreground;

        public Sprite backgroundEnabled;
        public Sprite foregroundEnabled;
        public Sprite backgroundDisabled;
        public Sprite foregroundDisabled;

        private void Awake()
        {
            _multiImageButton = GetComponent<MultiImageButton>();
        }

        private void Start()
        {
            Check();
        }

        private void FixedUpdate()
        {
            // Re-evaluated on every physics step because nothing notifies this component of
            // selection or roster changes.
            Check();
        }

        private void Check()
        {
            if (_multiImageButton == null || creatureSlotViewContainer == null)
            {
                return;
            }

            // Sprites and the enabled flag change only when the allowed state flips.
            if (_multiImageButton.enabled && !CanSplit())
            {
                _multiImageButton.enabled = false;
                if (background != null && backgroundDisabled != null)
                {
                    background.sprite = backgroundDisabled;
                }
                if (foreground != null && foregroundDisabled != null)
                {
                    foreground.sprite = foregroundDisabled;
                }
            }
            else if (!_multiImageButton.enabled && CanSplit())
            {
                _multiImageButton.enabled = true;
                if (background != null && backgroundEnabled != null)
                {
                    background.sprite = backgroundEnabled;
                }
                if (foreground != null && foregroundEnabled != null)
                {
                    foreground.sprite = foregroundEnabled;
                }
            }
        }

        public bool CanSplit()
        {
            if (creatureSlotViewContainer.selectedCreatureSlotView != null && !creatureSlotViewContainer.selectedCreatureSlotView.IsEmpty())
            {
                // A null or dead entry counts as room for the split-off stack. Example: an array
                // with one null entry and a selected stack of 5 gives true. The same array with a
                // stack of 1 gives false. A full array of living creatures gives false for any
                // count.
                if (creatureSlotViewContainer.selectedCreatureSlotView.Owner.creatures.Any(x => x == null || x.IsAlive == false))
                {
                    return creatureSlotViewContainer.selectedCreatureSlotView.Creature.count > 1;
                }
            }
            return false;
        }

        public void SplitUnits()
        {
            if (creatureSlotViewContainer.selectedCreatureSlotView != null && !creatureSlotViewContainer.selectedCreatureSlotView.IsEmpty())
            {
                // Only the slot is passed to the dialog, and no amount is chosen here.
                SplitUnitView.Instance.Open(creatureSlotViewContainer.selectedCreatureSlotView);
            }
        }
    }
}
