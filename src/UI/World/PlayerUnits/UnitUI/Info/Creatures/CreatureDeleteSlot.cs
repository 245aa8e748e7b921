/*
 * Drives a delete button for the creature slot currently selected in a CreatureSlotViewContainer.
 * On every physics step, Check asks CanDelete whether that slot may be removed. It changes the
 * MultiImageButton's enabled flag and the button sprites only when that answer differs from the
 * button's current state. DeleteUnits is the click action and opens the shared DeleteUnitView for
 * the selected slot. The selection itself is set and cleared only by the container.
 */
using System.Linq;
using Game.World.Players.Units.BattleUnits.Creatures;
using Testowe;
using UI.World.BuildingsViews.CastleViews.Units;
using UnityEngine;
using UnityEngine.UI;

namespace UI.World.PlayerUnits.UnitUI.Info.Creatures
{
    public class CreatureDeleteSlot : MonoBehaviour
    {
        public CreatureSlotViewContainer creatureSlotViewContainer;

        /// <summary>
        /// Fetched in Awake from the same GameObject. If it is missing, Check returns at once and
        /// the button is never toggled.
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

        /// <summary>
        /// Polled each physics step because nothing here subscribes to selection or roster changes.
        /// </summary>
        private void FixedUpdate()
        {
            Check();
        }

        private void Check()
        {
            if (_multiImageButton == null || creatureSlotViewContainer == null)
            {
                return;
            }

            // The enabled flag also serves as the last known state, so sprites are reassigned only
            // on a transition and not on every step.
            if (_multiImageButton.enabled && !CanDelete())
            {
                _multiImageButton.enabled = false;
                // Each sprite swap is skipped when either the image or the sprite is unassigned,
                // which leaves the current sprite in place.
                if (background != null && backgroundDisabled != null)
                {
                    background.sprite = backgroundDisabled;
                }
                if (foreground != null && foregroundDisabled != null)
                {
                    foreground.sprite = foregroundDisabled;
                }
            }
            else if (!_multiImageButton.enabled && CanDelete())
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

        private bool CanDelete()
        {
            if (creatureSlotViewContainer.selectedCreatureSlotView != null && !creatureSlotViewContainer.selectedCreatureSlotView.IsEmpty())
            {
                // A unit with a hero must keep at least one living creature. For example, two
                // living stacks count as 2 and deletion is allowed, while one counts as 1 and the
                // button disables. Null and dead entries are not counted.
                if (creatureSlotViewContainer.selectedCreatureSlotView.Owner.hero != null)
                {
                    return creatureSlotViewContainer.selectedCreatureSlotView.Owner.creatures.Count(x => x != null && x.IsAlive) > 1;
                }
                // Without a hero, any non-empty selected slot may be deleted.
                return true;
            }
            return false;
        }
        
        public void DeleteUnits()
        {
            // The selection is checked again here, so a click with no slot or an empty slot
            // selected does nothing.
            if (creatureSlotViewContainer.selectedCreatureSlotView != null && !creatureSlotViewContainer.selectedCreatureSlotView.IsEmpty())
            {
                DeleteUnitView.Instance.Open(creatureSlotViewContainer.selectedCreatureSlotView);
            }
        }
    }
}
