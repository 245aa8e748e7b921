/*
 * Runs the recruitment panel for a creature barracks. It shows the creature's name, icon,
 * statistics, skills, available count and weekly growth, plus a slider for how many to recruit.
 * For each resource in the creature's cost it builds a unit-cost view under costTarget and a
 * total-cost view under totalCostTarget, and the total views follow the rounded slider value. The
 * panel is rebuilt each time the castle view opens. SliderOnValueChange keeps the slider within
 * what the owner can afford, and AddClick and BuyMax buy units and then reset the slider to the
 * remaining stock.
 */
using System.Collections.Generic;
using Game.World.Buildings.Castles;
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.Items.Resources;
using Game.World.Players.Units.BattleUnits.Creatures;
using TMPro;
using UI.World.Items.Resources;
using UI.World.PlayerUnits.UnitUI.Info.Statistics;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.World.BuildingsViews.CastleViews.CastleBuildingsViews
{
    public class CreatureBarracksView : CastleBuildingView
    {
        [SerializeField]
        private TextMeshProUGUI title;
        [SerializeField]
        private Image unitImage;
        [SerializeField]
        private Slider slider;
        [SerializeField]
        private TextMeshProUGUI toRecruitText;
        [SerializeField]
        private TextMeshProUGUI availableText;
        [SerializeField]
        private TextMeshProUGUI growthText;
        [SerializeField]
        private RectTransform costTarget;
        [SerializeField]
        private RectTransform totalCostTarget;
        [SerializeField]
        private ResourceCostItemView unitCostViewPrefab;
        
        private List<ResourceCostItemView> _totalCostViews;

        [SerializeField]
        private StatisticsView statisticsView;

        [SerializeField]
        private RecruitUnitsViews.RecruitUnitSkillPanelView recruitUnitSkillPanelView;
        private bool initialised;

        /// <summary>
        /// The building is looked up again on each access with a minimum level of 1, so it is null
        /// while the barracks is unbuilt.
        /// </summary>
        private CreatureBarracksBuilding CreatureBarracksBuilding => GetCastleBuilding<CreatureBarracksBuilding>();
        
        protected override void Awake()
        {
            // These fallbacks run before base.Awake deactivates the object, because
            // GetComponentInChildren skips inactive children by default.
            if (statisticsView == null)
            {
                statisticsView = GetComponentInChildren<StatisticsView>();
            }
            if (recruitUnitSkillPanelView == null)
            {
                recruitUnitSkillPanelView = GetComponentInChildren<RecruitUnitsViews.RecruitUnitSkillPanelView>();
            }
            base.Awake();
        }

        protected override void InstanceOnCastleViewOpen(Castle castle)
        {
            base.InstanceOnCastleViewOpen(castle);
            CreateUnitCostViews();
            SetViewData();
        }

        public override void Open()
        {
            if (!CanOpen())
            {
                return;
            }

            // When initialised is false, the cost views and labels are rebuilt before the panel
            // opens.
            if (!initialised)
            {
                CreateUnitCostViews();
                SetViewData();
            }
            base.Open();
            
        }

        private void CreateUnitCostViews()
        {
            if (CreatureBarracksBuilding == null)
            {
                initialised = false;
                return;
            }
            
            // The total views are destroyed through the stored list. The unit-cost views are found
            // by searching costTarget, inactive children included, because no list is kept for
            // them.
            if (_totalCostViews != null && _totalCostViews.Count > 0)
            {
                foreach (var view in _totalCostViews)
                {
                    Destroy(view.gameObject);
                }
           
            }

            foreach (var castleBarracksChild in costTarget.GetComponentsInChildren<ResourceCostItemView>(true))
            {
                Destroy(castleBarracksChild.gameObject);
            }
           
            _totalCostViews = new List<ResourceCostItemView>();
            
            // One unit view and one total view are made for each cost entry. A cost with two
            // resources gives two of each.
            var resourceValues = CreatureBarracksBuilding.GetCreatureData().cost;
            foreach (var value in resourceValues)
            {
                var costView = Instantiate(unitCostViewPrefab, costTarget);
                costView.Init(value);
              
                var totalCostView = Instantiate(unitCostViewPrefab, totalCostTarget );
                totalCostView.Init(value); 
                _totalCostViews.Add(totalCostView);
            }

            // The new total views start from the slider's current value.
            UpdateTotalCostViews();
        }

        private void UpdateTotalCostViews()
        {
            foreach (var costView in _totalCostViews)
            {
                // The slider is rounded, so a value of 2.6 counts as 3 units.
                costView.TotalValue(Mathf.RoundToInt(slider.value));
            }
        }

        public void AddClick()
        {
            var toRecruit = Mathf.RoundToInt(slider.value);
            // A rounded value below 1 buys nothing.
            if (toRecruit < 1)
            {
                return;
            }
            // After a purchase, the slider goes back to 0 and its maximum shrinks to the stock
            // left in the building.
            if (CreatureBarracksBuilding.Count() > 0)
            { 
                CreatureBarracksBuilding.BuyUnits(toRecruit);
                var newAvailable = CreatureBarracksBuilding.Count();
                
                slider.value = 0;
                slider.maxValue = newAvailable;
                availableText.text = newAvailable.ToString();
            }
        }
        
        public void BuyMax()
        {
            if (CreatureBarracksBuilding != null && CreatureBarracksBuilding.GetLevel() > 0)
            {
                // BuyMax passes -1 instead of a count, then resets the slider and available text
                // from the remaining stock, the same way AddClick does.
                CreatureBarracksBuilding.BuyUnits(-1);
                var newAvailable = CreatureBarracksBuilding.Count();
                
                slider.value = 0;
                slider.maxValue = newAvailable;
                availableText.text = newAvailable.ToString();
            }
        }
        
        public void SetMax()
        {
           
            var resourceContainer = CreatureBarracksBuilding.GetCreatureData().cost;
            var inventory = castle.owner.ResourceInventory.resourceValues;
            // The count from ResourceCalculator, based on the cost, the owner's resources and the
            // available stock, becomes the slider value.
            var maxCount = ResourceCalculator.GetCount(resourceContainer, inventory, CreatureBarracksBuilding.Count());
            
            slider.value = maxCount;

        }

        public void Reset()
        {
            slider.value = 0;
        }

        private void SetViewData()
        {
            if (CreatureBarracksBuilding == null)
            {
                initialised = false;
                return;
            }
            
            var creatureData = CreatureBarracksBuilding.GetCreatureData();
            var weeklyGrowth = CreatureBarracksBuilding.CountPerWeek();
            var available = CreatureBarracksBuilding.Count();

            title.text = creatureData.creatureName.Translate();

            unitImage.sprite = creatureData.icons.sprite;
            availableText.text = available.ToString();
            
            // The slider cannot go above the current stock.
            slider.maxValue = available;
            
            toRecruitText.text = Mathf.RoundToInt(slider.value).ToString();
            
            growthText.text = $"{weeklyGrowth}/week";
            statisticsView.Init(creatureData.baseStatistics);
            recruitUnitSkillPanelView.Init(creatureData);
        }

        public void SliderOnValueChange()
        {
            var resourceContainer = CreatureBarracksBuilding.GetCreatureData().cost;
            var inventory = castle.owner.ResourceInventory.resourceValues;
            var maxCount = ResourceCalculator.GetCount(resourceContainer, inventory, CreatureBarracksBuilding.Count());
            var toRecruit = Mathf.RoundToInt(slider.value);
            // Example: if 3 are affordable and the slider reads 5, the slider is set to 3 and
            // nothing else changes in this call. The recruit text and total costs are updated only
            // when the value is already affordable.
            var clamped = Mathf.Min(maxCount, toRecruit);
            if (clamped != toRecruit)
            {
                slider.value = clamped;
            }
            else
            {
                toRecruitText.text = clamped.ToString();

                UpdateTotalCostViews();
            }
        }

        public void IncreaseUnitsToBuy()
        {
            // The compound assignment writes value+1 to the slider, and the result is then clamped
            // again to the slider's range.
            var value = slider.value += 1;
            slider.value = Mathf.Clamp(value, slider.minValue, slider.maxValue);
        }

        public void DecreaseUnitsToBuy()
        {
            var value = slider.value -= 1;
            slider.value = Mathf.Clamp(value, slider.minValue, slider.maxValue);
        }
    }
}
