/*
 * Lets a castle's owner recruit creatures from one barracks building. Init ties the view to a
 * castle and a barracks, listens for that barracks' level-ups and hides the view until the
 * barracks reaches level 1. The slider picks how many creatures to buy. Its maximum is the number
 * available, and each change is capped again by what the owner's resources allow before the count
 * labels and the total cost views are refreshed. Buy, BuyMax, SetMax and the step buttons all work
 * by setting the slider or by calling BuyUnits on the barracks.
 */
using System.Collections.Generic;
using Game.World.Buildings.Castles;
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.Items.Resources;
using UI.World.Items.Resources;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.World.BuildingsViews.CastleViews.CastleBuildingsViews.RecruitUnitsViews
{
    public class RecruitUnitView : MonoBehaviour
    {
        private Castle _castle;
        private CreatureBarracksBuilding _creatureBarracksBuilding;

        [SerializeField] private Image icon;
        [SerializeField] private TMPro.TextMeshProUGUI unitName;
        [SerializeField] private Slider slider;
        [SerializeField] private TMPro.TextMeshProUGUI unitsCountText;
        [SerializeField] private TMPro.TextMeshProUGUI unitsAvailableText;

        [SerializeField] private RectTransform totalCostTarget;
        [SerializeField] private ResourceCostItemView unitCostViewPrefab;

        /// <summary>
        /// One cost view per entry of the creature's cost. The list is rebuilt on each Init and on
        /// each level-up of the barracks.
        /// </summary>
        private List<ResourceCostItemView> _totalCostViews;

        private bool initialised;

        private void Awake()
        {
            // Registered once in Awake, so the listener stays in place across repeated Init calls.
            slider.onValueChanged.AddListener(SliderOnValueChange);
        }

        public void Init(Castle castle, CreatureBarracksBuilding creatureBarracksBuilding)
        {
            _castle = castle;

            // The handler is removed from the previously bound barracks before the new one is
            // bound. Without this, a reused view would keep reacting to the old barracks, or would
            // get the event twice from the same one.
            if (_creatureBarracksBuilding != null)
            {
                _creatureBarracksBuilding.OnLevelUp -= CreatureBarracksBuildingOnLevelUp;
            }

            _creatureBarracksBuilding = creatureBarracksBuilding;
            _creatureBarracksBuilding.OnLevelUp += CreatureBarracksBuildingOnLevelUp;
            
            // A barracks below level 1 keeps its view hidden, and a later level-up shows it again.
            if (_creatureBarracksBuilding.GetLevel() < 1)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);                
            }

            CreateUnitCostViews();
            UpdateView();
        }

        private void UpdateView()
        {
            var castleBuildingLevelData = _creatureBarracksBuilding.GetLevelData<CreatureBarracksBuildingLevelData>();
            icon.sprite = castleBuildingLevelData.creatureData.icon;
            unitName.text = castleBuildingLevelData.creatureData.creatureName.Translate();

            var count = _creatureBarracksBuilding.Count();
            unitsCountText.text = "0";
            unitsAvailableText.text = count.ToString();
            // The slider cannot go past the number of creatures the barracks currently has
            // available.
            slider.maxValue = count;
        }

        private void CreatureBarracksBuildingOnLevelUp(CastleBuilding castleBuilding)
        {
            // This handler only ever activates the view and never hides it.
            if (castleBuilding.GetLevel() > 0 && !gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }

            // Cost views are rebuilt from the creature data read after the level change.
            CreateUnitCostViews();
            UpdateView();
        }

        public void Buy()
        {
            // The slider value is rounded to a whole count, and nothing is bought below 1.
            int value = Mathf.RoundToInt(slider.value);
            if (value < 1) return;
            
            if (_creatureBarracksBuilding.Count() > 0)
            {
                _creatureBarracksBuilding.BuyUnits(value);
                var count = _creatureBarracksBuilding.Count();

                // After buying, the slider is zeroed and capped at the new available count, and
                // both labels are rewritten from those values.
                slider.value = 0;
                slider.maxValue = count;
                unitsCountText.text = slider.value.ToString();
                unitsAvailableText.text = count.ToString();
            }
        }

        public void BuyMax()
        {
            if (_creatureBarracksBuilding != null && _creatureBarracksBuilding.GetLevel() > 0)
            {
                // Passes -1 to BuyUnits instead of a count, then resets the slider and labels as
                // Buy does.
                _creatureBarracksBuilding.BuyUnits(-1);
                var count = _creatureBarracksBuilding.Count();
                slider.value = 0;
                slider.maxValue = count;
                unitsCountText.text = slider.value.ToString();
                unitsAvailableText.text = count.ToString();
            }
        }

        public void SetMax()
        {
            ResourceContainer rc = _creatureBarracksBuilding.GetCreatureData().cost;
            var count = _creatureBarracksBuilding.Count();
            var reses = _castle.owner.ResourceInventory.resourceValues;
            // Sets the slider to the count ResourceCalculator.GetCount returns for the creature's
            // cost, the owner's resources and the available count. The slider's own range still
            // limits the result.
            var maxBuyCount = ResourceCalculator.GetCount(rc, reses, count);
            slider.value = maxBuyCount;
        }

        public void Reset()
        {
            slider.value = 0;
        }

        public void IncreaseUnitsToBuy()
        {
            float value = slider.value = slider.value + 1;
            slider.value = Mathf.Clamp(value, slider.minValue, slider.maxValue);
        }

        public void DecreaseUnitsToBuy()
        {
            float value = slider.value = slider.value - 1;
            slider.value = Mathf.Clamp(value, slider.minValue, slider.maxValue);
        }

        /// <summary>
        /// A slider value above the affordable count is pulled down to it. With 10 available, 3
        /// affordable and the slider at 7, the value is set to 3. Setting the value raises this
        /// handler again, where the value now equals the cap and nothing changes, and then the
        /// labels and totals are updated.
        /// </summary>
        public void SliderOnValueChange(float val)
        {
            ResourceContainer rc = _creatureBarracksBuilding.GetCreatureData().cost;
            var count = _creatureBarracksBuilding.Count();
            var reses = _castle.owner.ResourceInventory.resourceValues;
            var maxBuyCount = ResourceCalculator.GetCount(rc, reses, count);
            var sliderVal = Mathf.RoundToInt(slider.value);
            var minCount = Mathf.Min(maxBuyCount, sliderVal);
            if (minCount != sliderVal)
            {
                slider.value = minCount;
            }

            unitsCountText.text = slider.value.ToString();
            unitsAvailableText.text = count.ToString();

            UpdateTotalCostViews();
        }


        private void CreateUnitCostViews()
        {
            // Without a barracks, no cost views are made and initialised is set to false.
            if (_creatureBarracksBuilding == null)
            {
                initialised = false;
                return;
            }

            // Old cost views are destroyed before a fresh list is built, so each Init or level-up
            // leaves one set of views per cost entry.
            if (_totalCostViews != null && _totalCostViews.Count > 0)
            {
                foreach (var costView in _totalCostViews)
                {
                    Destroy(costView.gameObject);
                }
            }

            _totalCostViews = new List<ResourceCostItemView>();

            foreach (ResourceValue unitCost in _creatureBarracksBuilding.GetCreatureData().cost)
            {
                var costView = Instantiate(unitCostViewPrefab, totalCostTarget);
                costView.Init(unitCost);
                _totalCostViews.Add(costView);
            }

            // Totals are filled in at once for the current slider value.
            UpdateTotalCostViews();
        }

        /// <summary>
        /// Each cost view receives the rounded slider value as the number of creatures to price.
        /// </summary>
        private void UpdateTotalCostViews()
        {
            foreach (var totalCost in _totalCostViews)
            {
                totalCost.TotalValue(Mathf.RoundToInt(slider.value));
            }
        }
    }
}
