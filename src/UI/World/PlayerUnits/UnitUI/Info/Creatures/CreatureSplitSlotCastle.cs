/*
 * Same split button as the container-based one, but the selection comes from a CastleUnitsView. On
 * Start and every physics step, Check compares CanSplit with the MultiImageButton's enabled flag.
 * It toggles the flag and the assigned sprites only on a change. SplitUnits opens SplitUnitView
 * for a non-empty selection.
 */
using System.Linq;
using Testowe;
using UI.World.BuildingsViews.CastleViews.Units;
using UnityEngine;
using UnityEngine.UI;

namespace UI.World.PlayerUnits.UnitUI.Info.Creatures
{
    public class CreatureSplitSlotCastle : MonoBehaviour
    {
        public CastleUnitsView castleUnitsView;

        /// <summary>
        /// Resolved in Awake on this GameObject. Without it, Check returns early.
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
            Check();
        }

        private void Check()
        {
            // Without the button or the castle view nothing is evaluated, and the button keeps its
            // current state.
            if (_multiImageButton == null || castleUnitsView == null)
            {
                return;
            }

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
            if (castleUnitsView.selectedCreatureSlotView != null && !castleUnitsView.selectedCreatureSlotView.IsEmpty())
            {
                // Splitting needs a null or dead entry in the owner's array and more than one
                // creature in the selected stack. For example, a full army of living stacks gives
                // false even for a stack of 20.
                if (castleUnitsView.selectedCreatureSlotView.Owner.creatures.Any(x => x == null || x.IsAlive == false))
                {
                    return castleUnitsView.selectedCreatureSlotView.Creature.count > 1;
                }
            }
            return false;
        }

        public void SplitUnits()
        {
            if (castleUnitsView.selectedCreatureSlotView != null && !castleUnitsView.selectedCreatureSlotView.IsEmpty())
            {
                // A click with no selection or an empty slot is ignored.
                SplitUnitView.Instance.Open(castleUnitsView.selectedCreatureSlotView);
            }
        }
    }
}
