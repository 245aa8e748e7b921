/*
 * Fills the castle summary panel. On each castle view open it moves its town hall and mine event
 * subscriptions from the previous castle to the new one, then refreshes. The panel shows the
 * castle name and image, the town hall's first weekly income, up to two extra income slots, and
 * one BuyUnitView for each creature barracks. The two extra slots are shared by the town hall's
 * second resource and the mine's output, and SetResourceText fills them in order through an order
 * counter. BuyAllUnits clicks every buy view.
 */
using System.Collections.Generic;
using System.Linq;
using Game.World.Buildings.Castles;
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.Items.Resources;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.World.BuildingsViews.CastleViews.Overview
{
    public class CastleOverview : MonoBehaviour
    {
        public TextMeshProUGUI cityName;
        public Image cityImage;
        public TextMeshProUGUI incomeText;
        public List<BuyUnitView> buyUnitViews;
        private Castle _castle;

        public Image resourceIncomeImage;
        public TextMeshProUGUI resourceIncomeText;

        public Image mineIncomeImage1;
        public TextMeshProUGUI mineIncomeText1;

        public Image mineIncomeImage2;
        public TextMeshProUGUI mineIncomeText2;

        /// <summary>
        /// Both properties are resolved from _castle on each access. The unsubscribe must therefore
        /// run before _castle is replaced, so that it reaches the old castle's buildings.
        /// </summary>
        private TownHallBuilding TownHallBuilding => _castle.GetBuildingByType<TownHallBuilding>();
        private MineCastleBuilding Mine => _castle.GetBuildingByType<MineCastleBuilding>();

        private void Awake()
        {
            CastleView.Instance.OnCastleViewOpen += InstanceOnCastleViewOpen;
        }

        private void InstanceOnCastleViewOpen(Castle castleBuilding)
        {
            // Both mine slots are hidden first, so a castle without a built mine shows neither of
            // them.
            mineIncomeImage1.gameObject.SetActive(false);
            mineIncomeText1.gameObject.SetActive(false);

            mineIncomeImage2.gameObject.SetActive(false);
            mineIncomeText2.gameObject.SetActive(false);

            if (_castle != null)
            {
                TownHallBuilding.OnUpdated -= TownHallBuildingOnUpdated;
                TownHallBuilding.OnLevelUp -= TownHallBuildingOnUpdated;
                if (Mine != null) //may not exist
                {
                    Mine.OnUpdated -= MineOnUpdated;
                    Mine.OnLevelUp -= MineOnUpdated;
                }
            }


            _castle = castleBuilding;

            if (_castle != null)
            {
                TownHallBuilding.OnUpdated += TownHallBuildingOnUpdated;
                TownHallBuilding.OnLevelUp += TownHallBuildingOnUpdated;
                if (Mine != null) //may not exist
                {
                    Mine.OnUpdated += MineOnUpdated;
                    Mine.OnLevelUp += MineOnUpdated;
                }
            }

            Refresh();
        }


        private void MineOnUpdated(CastleBuilding castleBuilding)
        {
            // The type pattern is also false for null, so a missing or unbuilt mine hides both
            // slots.
            if (castleBuilding is not MineCastleBuilding mine || mine.GetLevel() < 1)
            {
                mineIncomeImage1.gameObject.SetActive(false);
                mineIncomeText1.gameObject.SetActive(false);

                mineIncomeImage2.gameObject.SetActive(false);
                mineIncomeText2.gameObject.SetActive(false);
                return;
            }

            var resourcesPerWeek = mine.GetLevelData<MineCastleBuildingLevelData>().resourcesPerWeek;
            var first = resourcesPerWeek.FirstOrDefault();
            var second = resourcesPerWeek.Skip(1).FirstOrDefault();

            var resourcesPerDay = mine.GetLevelData<MineCastleBuildingLevelData>().resourcesPerDay;
            var resourcePerDayFirst = resourcesPerDay.FirstOrDefault();
            var resourcePerDaySecond = resourcesPerDay.Skip(1).FirstOrDefault();
            // The counter passes through all four calls, weekly values first and daily values
            // second. Only the first two non-null values are shown. Example: weekly [A] and daily
            // [B] give slot 1 "+A/week" and slot 2 "+B/day".
            var order = 0;
            SetResourceText(ref order, first, false);
            SetResourceText(ref order, second, false);

            SetResourceText(ref order, resourcePerDayFirst, true);
            SetResourceText(ref order, resourcePerDaySecond, true);
        }

        private void SetResourceText(ref int order, ResourceValue resourceValue, bool perDay)
        {
            // A null value, such as one from FirstOrDefault on a short list, or a full set of
            // slots leaves order unchanged.
            if(resourceValue == null || order > 1)
            {
                return;
            }
            var image = mineIncomeImage1;
            var text = mineIncomeText1;

            if(order == 1)
            {
                image = mineIncomeImage2;
                text = mineIncomeText2;
            }

            image.gameObject.SetActive(true);
            text.gameObject.SetActive(true);

            image.sprite = resourceValue.resourceData.sprite;
            text.text = $"+{resourceValue.value}/{(perDay ? "day" : "week")}";

            order += 1;
        }

        private void TownHallBuildingOnUpdated(CastleBuilding castleBuilding)
        {
            if (castleBuilding is not TownHallBuilding townHall || townHall.GetLevel() < 1)
            {
                resourceIncomeImage.gameObject.SetActive(false);
                resourceIncomeText.gameObject.SetActive(false);
                return;
            }

            resourceIncomeImage.gameObject.SetActive(true);
            resourceIncomeText.gameObject.SetActive(true);
            var resources = townHall.GetLevelData<TownHallBuildingLevelData>().resourcesPerWeek;

            // First requires resourcesPerWeek to have at least one entry for a built town hall.
            var resource = resources.First();

            resourceIncomeImage.sprite = resource.resourceData.sprite;
            resourceIncomeText.text = $"+{resource.value}";

            // A second town hall resource goes into mine slot 1. Refresh runs the mine update
            // after this, and that update fills the slots again from slot 1.
            if (resources.Count > 1)
            {
                mineIncomeImage1.gameObject.SetActive(true);
                mineIncomeText1.gameObject.SetActive(true);

                var secondaryResource = resources.Skip(1).First();
                var order = 0;
                SetResourceText(ref order, secondaryResource, false);
            }
            else
            {
                mineIncomeImage1.gameObject.SetActive(false);
                mineIncomeText1.gameObject.SetActive(false);
            }
        }

        public void Refresh()
        {
            TownHallBuildingOnUpdated(TownHallBuilding);
            // The mine handler runs only for a built mine. Otherwise the slots keep what the town
            // hall update set.
            if (Mine != null && Mine.GetLevel() >= 1)
            {
                MineOnUpdated(Mine);
            }
            cityName.text = _castle.buildingName.Translate();
            cityImage.sprite = _castle.buildingData.icon;

            var barracks = _castle.GetBuildingsByType<CreatureBarracksBuilding>();
            // Barracks are matched to buy views by index, so buyUnitViews needs at least as many
            // entries as the castle has barracks.
            for (var index = 0; index < barracks.Count; index++)
            {
                buyUnitViews[index].Init(barracks[index]);
            }
        }

        public void BuyAllUnits()
        {
            foreach (var buyUnitView in buyUnitViews)
            {
                // Each view's own OnClick handles its purchase.
                buyUnitView.OnClick();
            }
        }
    }
}
