/*
 * Shows a castle market where the owner swaps one resource for another. Opening the view rebuilds
 * the player's resource list, builds the market list once, and picks a source (fromResource) and a
 * target (toResource). Clicks on either list change that pair. Each change rewrites the rates on
 * the market list and resizes the slider, and each whole-number notch of the slider stands for
 * _step units of the source. Moving the slider writes the offered amount into the source value,
 * and Trade passes the pair to the market building and then recomputes the slider range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.Items.Resources;
using UI.World.Items.Resources;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace UI.World.BuildingsViews.CastleViews.CastleBuildingsViews
{
    public class MarketBuildingView : CastleBuildingView
    {
        /// <summary>
        /// Rebuilt on every Open from the owner's inventory, so the old entries are destroyed
        /// first.
        /// </summary>
        [NonSerialized] private List<ResourceView> _playerResourceViews = new List<ResourceView>();
        /// <summary>
        /// Filled only while empty, with one entry per resource type that has game data, and reused
        /// on later openings.
        /// </summary>
        [NonSerialized] private List<ResourceView> _marketResourceViews = new List<ResourceView>();
        public Transform playerResourcesContainer;
        public Transform marketResourcesContainer;
        public ResourceView fromResource;
        public ResourceView toResource;

        /// <summary>
        /// The views highlighted in each list are kept so that the old highlight can be removed
        /// before a new one is set.
        /// </summary>
        ResourceView _playerResourceViewSelected;
        ResourceView _marketResourceSelected;
        public ResourceView resourceViewPrefab;

        [SerializeField] private Slider slider;

        /// <summary>
        /// Amount of the source resource that one slider notch stands for. SetChangeValues sets it
        /// and SliderOnValueChange reads it.
        /// </summary>
        private float _step;

        protected MarketCastleBuilding MarketCastleBuilding => GetCastleBuilding<MarketCastleBuilding>(1);
        
        protected override void InstanceOnCastleViewOpen(Game.World.Buildings.Castles.Castle castle)
        {
            base.InstanceOnCastleViewOpen(castle);
        }

        /// <summary>
        /// The data is rebuilt before base.Open so the lists and the slider match the current
        /// castle's owner when the panel appears.
        /// </summary>
        public override void Open()
        {
            if (!CanOpen()) return;
            SetViewData();
            base.Open();
        }

        private void SetViewData()
        {
            // Destroy removes the objects only at the end of the frame, so the list is cleared
            // here to keep clicks and selection lookups from matching the old views.
            if (_playerResourceViews.Count > 0)
            {
                foreach (var view in _playerResourceViews)
                {
                    Destroy(view.gameObject);
                }

                _playerResourceViews.Clear();
            }

            if (!_marketResourceViews.Any())
            {
                // Every ResourceType value is tried, and types whose resourcesGameInfo entry is
                // null get no market view.
                var resourceTypes = Enum.GetValues(typeof(ResourceType)).Cast<ResourceType>();

                foreach (ResourceType resourceType in resourceTypes)
                {
                    var resData = GameData.Instance.resourcesGameInfo[resourceType];
                    if (resData == null) continue;
                    var resView = Instantiate(resourceViewPrefab, marketResourcesContainer);
                    // Market entries start at 0 and are marked as trade rates.
                    // UpdateResourceRatings fills in their values.
                    resView.Init(new ResourceValue()
                    {
                        value = 0,
                        resourceData = resData,
                        isTradeRate = true
                    });
                    resView.resourceViewClickEvent.AddListener(ResourceViewClick);
                    _marketResourceViews.Add(resView);
                }
            }
            
            // Null entries and entries without resource data are skipped, so every player view can
            // later be matched by resource type.
            var resources = castle.owner.ResourceInventory.resourceValues.Where(x => x != null && x.resourceData != null);

            foreach (var resource in resources)
            {
                if (resource.resourceData == null) continue;
                var resView = Instantiate(resourceViewPrefab, playerResourcesContainer);
                resView.Init(resource);
                resView.resourceViewClickEvent.AddListener(ResourceViewClick);
                _playerResourceViews.Add(resView);
            }
         

            // The first player resource becomes the default source. This needs at least one player
            // view, because First throws on an empty sequence.
            fromResource.Init(new ResourceValue(0, _playerResourceViews.First().GetResourceValue().resourceData));
            UpdatePlayerSelection();

            // Skip(1) takes the second market view as the default target, so at least two market
            // views must exist or First throws.
            toResource.Init(new ResourceValue(0, _marketResourceViews.Skip(1).First().GetResourceValue().resourceData));
            UpdateMarketSelection();

            UpdateResourceRatings();

            // The slider is zeroed before its range is recomputed, so no amount from the earlier
            // pair carries over.
            slider.value = 0;
            SetChangeValues();
        }

        /// <summary>
        /// A player view sets the source and a market view sets the target. A click is ignored when
        /// it matches the resource already on the other side, so one click cannot pick the same
        /// resource for both sides. Ratings and the slider are refreshed after every click,
        /// including an ignored one.
        /// </summary>
        void ResourceViewClick(ResourceView resView)
        {
            var resVal = resView.GetResourceValue();

            if (_playerResourceViews.Contains(resView))
            {
                if (toResource.GetResourceValue().resourceData.resourceType != resVal.resourceData.resourceType)
                {
                    fromResource.Init(new ResourceValue(0, resVal.resourceData));
                    UpdatePlayerSelection();
                }
            }
            else if (_marketResourceViews.Contains(resView))
            {
                if (fromResource.GetResourceValue().resourceData.resourceType != resVal.resourceData.resourceType)
                {
                    toResource.Init(new ResourceValue(0, resVal.resourceData));
                    UpdateMarketSelection();
                }
            }

            UpdateResourceRatings();

            slider.value = 0;
            SetChangeValues();
        }

        /// <summary>
        /// Moves the player-list highlight to the view whose resource type matches fromResource. If
        /// no view matches, nothing stays highlighted.
        /// </summary>
        void UpdatePlayerSelection()
        {
            if((fromResource == null)) return;

            if (_playerResourceViewSelected != null)
            {
                _playerResourceViewSelected.Deselect();
            }

            _playerResourceViewSelected = _playerResourceViews.FirstOrDefault(x =>
                x.GetResourceValue().resourceData.resourceType == fromResource.GetResourceValue().resourceData.resourceType);
            if (_playerResourceViewSelected != null)
            {
                _playerResourceViewSelected.Select();
            }
        }

        /// <summary>
        /// Does the same as UpdatePlayerSelection, for the market list and toResource.
        /// </summary>
        void UpdateMarketSelection()
        {
            if((toResource == null)) return;
            
            if (_marketResourceSelected != null)
            {
                _marketResourceSelected.Deselect();
            }

            _marketResourceSelected = _marketResourceViews.FirstOrDefault(x =>
                x.GetResourceValue().resourceData.resourceType == toResource.GetResourceValue().resourceData.resourceType);

            if (_marketResourceSelected != null)
            {
                _marketResourceSelected.Select();
            }
        }

        /// <summary>
        /// For each market entry, writes the rate from the current source into the ResourceValue
        /// returned by that entry's view.
        /// </summary>
        void UpdateResourceRatings()
        {
            var from = fromResource.GetResourceValue();

            foreach (var toCost in _marketResourceViews)
            {
                var toResVal = toCost.GetResourceValue();
                toResVal.value = MarketCastleBuilding.GetRate(from, toResVal);
            }
        }

        void SetChangeValues()
        {
            var from = fromResource.GetResourceValue();
            var to = toResource.GetResourceValue();

            float rate = MarketCastleBuilding.GetRate(from, to);

            // When the rate is below 1, the step is the smallest whole amount for which step ×
            // rate is at least 1. A rate of 0.25 gives 4, and a rate of 0.3 gives ceil(3.33) = 4.
            // Any rate of 1 or more gives a step of 1.
            _step = rate >= 1  ?  1 : Mathf.CeilToInt(1 / rate);

            // The slider range is the number of whole steps in the source count. GetCount of 10
            // with a step of 4 gives floor(2.5) = 2.
            int fromResourceCount = Mathf.FloorToInt(MarketCastleBuilding.GetCount(from)/_step);
            
            slider.wholeNumbers = true;
            slider.maxValue = fromResourceCount;
        }

        /// <summary>
        /// If the range is 0, any nonzero value is forced back to 0 and nothing is offered.
        /// Otherwise the source value becomes notches × _step, so 3 notches with a step of 4 offer
        /// 12 units, and GetToCount then receives the pair.
        /// </summary>
        public void SliderOnValueChange()
        {
            if (Math.Abs(slider.maxValue) < Mathf.Epsilon && Math.Abs(slider.value) > Mathf.Epsilon)
            {
                slider.value = 0;
                return;
            }

            var from = fromResource.GetResourceValue();
            var to = toResource.GetResourceValue();

            from.value = _step * Mathf.RoundToInt(slider.value);

            MarketCastleBuilding.GetToCount(from, to);
        }

        /// <summary>
        /// Moves the slider one notch and keeps it inside its range. DecreaseResourcesToTrade works
        /// the same way in the other direction.
        /// </summary>
        public void IncreaseResourcesToTrade()
        {
            float value = slider.value + 1;
            slider.value = Mathf.Clamp(value, slider.minValue, slider.maxValue);
        }

        public void DecreaseResourcesToTrade()
        {
            float value = slider.value - 1;
            slider.value = Mathf.Clamp(value, slider.minValue, slider.maxValue);
        }

        public void Trade()
        {
            var from = fromResource.GetResourceValue();
            var to = toResource.GetResourceValue();
            // Nothing is traded while either side's value is 0, for example when the slider is at
            // its start.
            if (from.value == 0 || to.value == 0) return;
            MarketCastleBuilding.Trade(from, to);
            // Recomputes the slider range from the holdings left after the trade.
            SetChangeValues();
        }
    }
}
