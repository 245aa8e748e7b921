/*
 * Same button logic as the container-based delete button, but the selection comes from a
 * CastleUnitsView's selectedCreatureSlotView. Check runs in Start and on every physics step and
 * flips the MultiImageButton only when CanDelete's answer changes. It swaps to the enabled or
 * disabled sprites where both image and sprite are assigned. DeleteUnits opens DeleteUnitView for
 * the selected slot.
 */
using System.Linq;
using Game.World.Players.Units.BattleUnits.Creatures;
using Testowe;
using UI.World.BuildingsViews.CastleViews.Units;
using UnityEngine;
using UnityEngine.UI;

namespace UI.World.PlayerUnits.UnitUI.Info.Creatures
{
    public class CreatureDeleteSlotCastle : MonoBehaviour
    {
        public CastleUnitsView castleUnitsView;

        /// <summary>
        /// Looked up in Awake on this GameObject. If it is absent, Check does nothing.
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
            // With no castle view assigned there is no selection to test, so the button keeps
            // whatever state it has.
            if (_multiImageButton == null || castleUnitsView == null)
            {
                return;
            }

            // State changes only on a transition. An enabled button that may no longer delete is
            // turned off, and a disabled one that now may is turned back on.
            if (_multiImageButton.enabled && !CanDelete())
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
            if (castleUnitsView.selectedCreatureSlotView != null && !castleUnitsView.selectedCreatureSlotView.IsEmpty())
            {
                // When the owner has a hero, deletion needs more than one living creature. For
                // example, three living stacks give 3 and true, while one gives 1 and false. When
                // there is no hero, any non-empty selection passes.
                if (castleUnitsView.selectedCreatureSlotView.Owner.hero != null)
                {
                    return castleUnitsView.selectedCreatureSlotView.Owner.creatures.Count(x => x != null && x.IsAlive) > 1;
                }
                return true;
            }
            return false;
        }
        
        public void DeleteUnits()
        {
            // A click with no selection or an empty slot is ignored.
            if (castleUnitsView.selectedCreatureSlotView != null && !castleUnitsView.selectedCreatureSlotView.IsEmpty())
            {
                DeleteUnitView.Instance.Open(castleUnitsView.selectedCreatureSlotView);
            }
        }
    }
}
