/*
 * Shows a reward building's rewards and lets the player pick a set number of them before taking
 * them. Open is ignored while the panel is already active. Otherwise it clears old reward views,
 * copies the building's selectionPoints into both the remaining and the maximum points, and
 * creates one RewardView per reward with OnSelect as its callback. OnSelect spends and refunds
 * points, dropping the oldest choice when none are left. TakeRewards requires the full number of
 * choices whenever points exist, applies the selected rewards to the building's entrance unit,
 * notifies the building and closes.
 */
using System.Collections.Generic;
using System.Linq;
using Game.World.Buildings.RewardBuildings;
using TMPro;
using UI.Menu;
using Utils.Extensions;
using UnityEngine;

namespace UI.World.BuildingsViews.RewardsBuildingViews
{
    public class RewardsBuildingView : BaseView<RewardsBuildingView>
    {
        [SerializeField]
        private TextMeshProUGUI title;

        [SerializeField]
        private TextMeshProUGUI description;

        [SerializeField]
        private RewardView rewardViewPrefab;
        [SerializeField]
        private Transform rewardsContainer;
        
        /// <summary>
        /// Holds the selected views in the order they were chosen; Unselect removes the first
        /// entry, so the oldest choice is dropped first.
        /// </summary>
        private List<RewardView> selectedRewards = new List<RewardView>();
        
        private RewardBuilding _building;
        
        private int _selectionPoints;
        private int _maxSelectionPoints;

        public void Open(RewardBuilding building)
        {
            // Reopening while the panel is visible would wipe the player's current selection, so
            // the call is ignored.
            if (gameObject.activeSelf)
            {
                return;
            }
            
            selectedRewards.Clear();
            var oldRewards = rewardsContainer.GetComponentsInChildren<RewardView>();
            
            foreach (var rewardView in oldRewards)
            {
                Destroy(rewardView.gameObject);
            }
                
            _building = building;
            title.text = building.buildingData.buildingName.Translate();
            description.text = building.GetDescription();
            _selectionPoints = building.selectionPoints;
            _maxSelectionPoints = building.selectionPoints;

            if (building.isEmpty)
            {
                rewardsContainer.gameObject.SetActive(false);
            }
            else
            {
                rewardsContainer.gameObject.SetActive(true);
                
                foreach (var baseReward in building.GetRewards())
                {
                    var rv = Instantiate(rewardViewPrefab, rewardsContainer);
                    // Selection is enabled only when the building grants at least one point; views
                    // that are already selected after Init are added to the list.
                    rv.Init(baseReward, building.selectionPoints > 0, OnSelect);
                    
                    if (rv.IsSelected)
                    {
                        selectedRewards.Add(rv);
                    }
                }
            }

            Open();
        }

        private bool OnSelect(bool isSelected, RewardView rewardView)
        {
            // When the building grants no points at all, a deselect is passed straight back
            // unchanged.
            if (_maxSelectionPoints < 1 && !isSelected)
            {
                return isSelected;
            }
            
            // Trace with a maximum of 2 and both points spent: selecting a third reward first
            // unselects the oldest, which refunds a point, and the next check spends that point on
            // the new reward.
            if (isSelected && _selectionPoints < 1)
            {
                Unselect();
            }

            if (isSelected && _selectionPoints > 0)
            {
                _selectionPoints--;
                selectedRewards.Add(rewardView);
                return true;
            }

            // A deselect refunds a point only while the remaining points are below the maximum.
            if (!isSelected && _selectionPoints < _maxSelectionPoints)
            {
                selectedRewards.Remove(rewardView);
                _selectionPoints++;
            }

            return false;
        }

        private void Unselect()
        {
            var rewardView = selectedRewards.First();
            rewardView.Unselect();
            selectedRewards.RemoveAt(0);
            _selectionPoints++;
        }

        public void TakeRewards()
        {
            // Example: with a maximum of 3 and one reward selected, the message opens with 2 and
            // nothing is taken.
            if (selectedRewards.Count != _maxSelectionPoints && _maxSelectionPoints > 0)
            {
                MonoBehaviourSingleton<SelectRewardMsgView>.Instance.Open(_maxSelectionPoints - selectedRewards.Count);
                return;
            }
            
            foreach (var rewardView in selectedRewards)
            {
                // Only views still marked selected apply their reward, but every listed view is
                // destroyed.
                if (rewardView.IsSelected)
                {
                    rewardView.Reward.AddToUnit(_building.EntranceUnit);
                }
                
                Destroy(rewardView.gameObject);
            }

            _building.RewardsSelected();
            Close();
        }
    }
}
