/*
 * Detail panel for the hero picked in the barracks. Init stores the UnitData, switches between
 * active and inactive styling, and refills the cost and creature slot views under their
 * containers; a null UnitData clears every slot. Slot clicks reach Init through the delegate
 * HeroBarracksView passes to each SelectableHeroView. HeroBarracksView later reads the stored
 * choice through GetUnitData when recruiting.
 */
using Game.World.Items.Resources;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using TMPro;
using UI.World.Items.Resources;
using UI.World.PlayerUnits.UnitUI;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.World.BuildingsViews.CastleViews.CastleBuildingsViews.HeroBarracksViews
{
    public class HeroBarracksSelectionView : MonoBehaviour
    {
        private UnitData _unitData;
        [SerializeField] private Transform costContainer;
        [SerializeField] private Transform creaturesContainer;
        [SerializeField] private Image bg;
        [SerializeField] private Image icon;
        [SerializeField] private TextMeshProUGUI unitName;
        [SerializeField] private Sprite activeBg;
        [SerializeField] private Sprite inactiveBg;

        /// <summary>
        /// Both slot arrays are queried from the children on every access, so each method reads
        /// them once into a local.
        /// </summary>
        private ResourceCostItemView[] ResourceCostItemViews =>
            costContainer.GetComponentsInChildren<ResourceCostItemView>();

        private CreatureCountView[] CreatureCountViews => creaturesContainer.GetComponentsInChildren<CreatureCountView>();

        public void Init(UnitData unitData)
        {
            _unitData = unitData;

            if (unitData == null)
            {
                bg.sprite = inactiveBg;
                icon.gameObject.SetActive(false);
                unitName.gameObject.SetActive(false);
            }
            else
            {
                bg.sprite = activeBg;
                icon.gameObject.SetActive(true);
                unitName.gameObject.SetActive(true);
                icon.sprite = unitData.icon;
                unitName.text = unitData.unitName.Translate();
            }

            CostViews();
            InitCreaturesViews();
        }

        public UnitData GetUnitData()
        {
            return _unitData;
        }

        private void CostViews()
        {
            ResourceCostItemView[] resourceCostItemViews = ResourceCostItemViews;

            if (_unitData == null)
            {
                foreach (ResourceCostItemView resourceCostItemView in resourceCostItemViews)
                {
                    resourceCostItemView.Init(null);
                }

                return;
            }

            // One cost slot per ResourceValue in order, then the rest get null: two costs with
            // four slots fill slots 0 and 1 and clear 2 and 3. The cost list must not be longer
            // than the slot array, because this loop indexes without a bound.
            int i = 0;
            foreach (ResourceValue resourceValue in _unitData.cost)
            {
                resourceCostItemViews[i].Init(resourceValue);
                i++;
            }

            for (; i < resourceCostItemViews.Length; i++)
            {
                resourceCostItemViews[i].Init(null);
            }
        }

        private void InitCreaturesViews()
        {
            CreatureCountView[] result = CreatureCountViews;

            if (_unitData == null)
            {
                foreach (CreatureCountView creatureCountView in result)
                {
                    creatureCountView.Init(null);
                }

                return;
            }

            int i = 0;
            foreach (CreatureCount creatureCount in _unitData.creatures)
            {
                result[i].Init(creatureCount);
                i++;
                // Creatures beyond the slot count are dropped, so five creatures and three slots
                // show only the first three.
                if (i >= result.Length)
                {
                    break;
                }
            }

            // Leftover slots are cleared with null so no earlier unit's creatures remain visible.
            for (; i < result.Length; i++)
            {
                result[i].Init(null);
            }
        }
    }
}
