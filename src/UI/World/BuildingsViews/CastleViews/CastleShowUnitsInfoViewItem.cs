/*
 * Fills one row of the unit info panel for a single building type set in the inspector. It looks
 * that type up in the castle, and only when it is a creature barracks does it show the building
 * icon and translated name, the creature's icon and translated name, the available count and the
 * weekly growth. It also passes the creature to the optional statistics and skill sub-views.
 */
using System;
using Game.World.Buildings.Castles;
using Game.World.Buildings.Castles.CastleBuildings;
using TMPro;
using UI.Menu;
using UnityEngine;
using UnityEngine.UI;
using UI.World.BuildingsViews.CastleViews.CastleBuildingsViews.RecruitUnitsViews;
using UI.World.PlayerUnits.UnitUI.Info.Statistics;
using Utils.Extensions;
using Game.World.Players.Units.BattleUnits.Creatures;

namespace UI.World.BuildingsViews.CastleViews
{
    public class CastleShowUnitsInfoViewItem : MonoBehaviour
    {
        public CastleBuildingType castleBuildingType;
        public Image buildingImage;
        public Image unitImage;
        public TextMeshProUGUI buildingName;
        public TextMeshProUGUI creatureName;
        [SerializeField] StatisticsView statisticsView;
        [SerializeField] RecruitUnitSkillPanelView recruitUnitSkillPanelView;
        [SerializeField] TextMeshProUGUI availableText;
        [SerializeField] TextMeshProUGUI growthText;

        void Awake()
        {
            // Inspector references take priority, and children are searched only as a fallback;
            // either may still be null, which Init checks before use.
            if (statisticsView == null)
            {
                statisticsView = GetComponentInChildren<StatisticsView>();
            }

            if (recruitUnitSkillPanelView == null)
            {
                recruitUnitSkillPanelView = GetComponentInChildren<RecruitUnitSkillPanelView>();
            }
        }

        public void Init(Castle castle)
        {
            // The cast yields null both when the castle has no building of this type and when the
            // building is not a barracks; the row then keeps whatever it showed before.
            var building = castle.GetBuilding(castleBuildingType) as CreatureBarracksBuilding;

            if (building == null)
            {
                return;
            }

            var castleBuildingData = building.GetCastleBuildingData();

            // The building icon and the creature both come from the level data the building
            // returns, not from the static building data used for the name.
            var levelData = building.GetLevelData<CreatureBarracksBuildingLevelData>();
            buildingImage.sprite = levelData.icon;

            buildingName.text = castleBuildingData.BuildingName.Translate();

            var creatureData = levelData.creatureData;

            unitImage.sprite = creatureData.icon;
            creatureName.text = creatureData.creatureName.Translate();

            availableText.text = building.Count().ToString();
            growthText.text = building.CountPerWeek().ToString();

            if (statisticsView != null)
            {
                // Only the creature's base statistics are shown here, not those of any unit.
                statisticsView.Init(creatureData.baseStatistics);
            }

            if (recruitUnitSkillPanelView != null)
            {
                recruitUnitSkillPanelView.Init(creatureData);
            }
        }
    }
}
