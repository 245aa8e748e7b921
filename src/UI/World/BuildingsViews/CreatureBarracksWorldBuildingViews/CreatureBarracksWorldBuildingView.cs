/*
 * Lets the player recruit creatures from a world barracks, using a slider to choose how many to
 * buy. Open stores the building and rebuilds per-unit and total cost views from the creature's
 * cost list. It then fills the title, icon, available count, weekly growth, statistics and skill
 * panel before showing the panel. Slider changes are capped by what ResourceCalculator allows for
 * the player's resources and the available count, and the total cost views scale with the rounded
 * slider value. The remaining buttons work through the slider and the building's BuyUnits and
 * Count.
 */
using System.Collections.Generic;
using Game.World.Buildings.CreatureBarracksBuildings;
using Game.World.Items.Resources;
using TMPro;
using UI.Menu;
using UI.World.BuildingsViews.CastleViews.CastleBuildingsViews.RecruitUnitsViews;
using UI.World.Items.Resources;
using UI.World.PlayerUnits.UnitUI.Info.Statistics;
using Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace UI.World.BuildingsViews.CreatureBarracksWorldBuildingViews
{
    public class CreatureBarracksWorldBuildingView : BaseView<CreatureBarracksWorldBuildingView>
    {
        private CreatureBarracksWorldBuilding _creatureBarracksWorldBuilding;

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
        
        /// <summary>
        /// Only the total cost views are kept here; the per-unit views under costTarget are found
        /// again by searching its children.
        /// </summary>
        private List<ResourceCostItemView> _totalCostViews;

        [SerializeField]
        private StatisticsView statisticsView;

        [SerializeField]
        private RecruitUnitSkillPanelView recruitUnitSkillPanelView;

        /// <summary>
        /// Panels left unassigned in the inspector are looked up among children before the base
        /// Awake runs.
        /// </summary>
        protected override void Awake()
        {
            if (statisticsView == null)
            {
                statisticsView = GetComponentInChildren<StatisticsView>();
            }
            
            if (recruitUnitSkillPanelView == null)
            {
                recruitUnitSkillPanelView = GetComponentInChildren<RecruitUnitSkillPanelView>();
            }
            
            base.Awake();
        }

        public void Open(CreatureBarracksWorldBuilding creatureBarracksWorldBuilding)
        {
            _creatureBarracksWorldBuilding = creatureBarracksWorldBuilding;
            
            // Both helpers read the building, so it must be stored first; each returns early if it
            // is null.
            CreateUnitCostViews();
            SetViewData();

            gameObject.SetActive(true);
            
            Open();
        }

        private void CreateUnitCostViews()
        {
            if (_creatureBarracksWorldBuilding == null)
            {
                return;
            }
            
            // Previous total views are destroyed so that reopening the panel does not stack a
            // second set of totals.
            if (_totalCostViews != null && _totalCostViews.Count > 0)
            {
                foreach (var totalCostView in _totalCostViews)
                {
                    Destroy(totalCostView.gameObject);
                }
            }
            
            // Per-unit items are not tracked in a list, so they are found under costTarget and
            // destroyed here.
            var oldCostItems = costTarget.GetComponentsInChildren<ResourceCostItemView>();
            
            foreach (var oldCostItem in oldCostItems)
            {
                Destroy(oldCostItem.gameObject);
            }
            
            _totalCostViews = new List<ResourceCostItemView>();
            
            // Each cost entry gets two views from the same prefab: one under costTarget showing
            // the per-unit amount, and one under totalCostTarget that UpdateTotalCostViews
            // rescales.
            foreach (var resourceValue in _creatureBarracksWorldBuilding.GetCreatureData().cost)
            {
                Instantiate(unitCostViewPrefab, costTarget).Init(resourceValue);
                var newItem = Instantiate(unitCostViewPrefab, totalCostTarget);
                newItem.Init(resourceValue);
                _totalCostViews.Add(newItem);
            }
            
            UpdateTotalCostViews();
        }

        private void UpdateTotalCostViews()
        {
            foreach (var totalCostView in _totalCostViews)
            {
                // Each total is the per-unit value times the rounded slider value; for example, a
                // cost of 250 with the slider at 2.6 rounds to 3 and shows 750.
                totalCostView.TotalValue(Mathf.RoundToInt(slider.value));
            }
        }

        public void AddClick()
        {
            var value = Mathf.RoundToInt(slider.value);
            
            // A rounded value below one means nothing is chosen, so there is nothing to buy.
            if (value < 1)
            {
                return;
            }
            
            // Nothing is bought when the barracks has no units left. After a purchase the slider
            // returns to zero and its maximum becomes the remaining count.
            if (_creatureBarracksWorldBuilding.Count() > 0)
            {
                _creatureBarracksWorldBuilding.BuyUnits(value);
                var newCount = _creatureBarracksWorldBuilding.Count();
                
                slider.value = 0;
                slider.maxValue = newCount;
                availableText.text = newCount.ToString();
            }
        }

        public void BuyMax()
        {
            if (_creatureBarracksWorldBuilding != null)
            {
                // Passes -1 rather than a slider count, then refreshes the slider and available
                // text the same way AddClick does.
                _creatureBarracksWorldBuilding.BuyUnits(-1);
                var newCount = _creatureBarracksWorldBuilding.Count();
                    
                slider.value = 0;
                slider.maxValue = newCount;
                availableText.text = newCount.ToString();
            }
        }

        public void SetMax()
        {
            var resourceContainer = _creatureBarracksWorldBuilding.GetCreatureData().cost;
            var playerResources = _creatureBarracksWorldBuilding.PlayerResourceInventory.resourceValues;
            // Moves the slider to the count ResourceCalculator.GetCount gives for this creature's
            // cost, the player's resources and the units available.
            var maxCount = ResourceCalculator.GetCount(resourceContainer, playerResources, _creatureBarracksWorldBuilding.Count());
            slider.value = maxCount;
        }

        public void Reset()
        {
            slider.value = 0;
        }

        private void SetViewData()
        {
            if (_creatureBarracksWorldBuilding == null)
            {
                return;
            }
            
            var creatureData = _creatureBarracksWorldBuilding.GetCreatureData();
            var count = _creatureBarracksWorldBuilding.Count();
            
            title.text = creatureData.creatureName.Translate();
            
            unitImage.sprite = creatureData.icons.sprite;
            
            availableText.text = count.ToString();
            // The slider's maximum is the available count, so it can never pick more units than
            // the barracks holds.
            slider.maxValue = count;
            toRecruitText.text = Mathf.RoundToInt(slider.value).ToString();
            growthText.text = $"{_creatureBarracksWorldBuilding.CountPerWeek()}/week";

            statisticsView.Init(creatureData.baseStatistics);
            recruitUnitSkillPanelView.Init(creatureData);
        }

        public void SliderOnValueChange()
        {
            var resourceContainer = _creatureBarracksWorldBuilding.GetCreatureData().cost;
            var playerResources = _creatureBarracksWorldBuilding.PlayerResourceInventory.resourceValues;
            var maxCount = ResourceCalculator.GetCount(resourceContainer, playerResources, _creatureBarracksWorldBuilding.Count());
            
            var value = Mathf.RoundToInt(slider.value);
            // Example: if maxCount is 4 and the slider is at 7, newValue is 4, so the slider is
            // set to 4 and the method returns. The text and totals are then written on a later
            // call whose value is already within the limit.
            var newValue = Mathf.Min(maxCount, value);
            
            if (newValue != value)
            {
                slider.value = newValue;
                return;
            }
            
            toRecruitText.text = newValue.ToString();
            
            UpdateTotalCostViews();
        }

        public void IncreaseUnitsToBuy()
        {
            // Steps the slider by one and keeps the result within the slider's own minimum and
            // maximum.
            slider.value = Mathf.Clamp(slider.value += 1, slider.minValue, slider.maxValue);
        }
        
        public void DecreaseUnitsToBuy()
        {
            slider.value = Mathf.Clamp(slider.value -= 1, slider.minValue, slider.maxValue);
        }
    }
}
