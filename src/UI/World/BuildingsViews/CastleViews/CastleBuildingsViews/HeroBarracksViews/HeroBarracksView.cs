/*
 * Castle view for the hero barracks. Opening fills the selectable hero slots from the building's
 * recruitable units and clears the selection panel. Recruit hires the selected unit and refreshes
 * both. Each slot gets the selection panel's Init as its click callback, so clicking a slot shows
 * that unit in the panel, and Recruit reads its choice from there.
 */
using System.Collections.Generic;
using Game.Battle;
using Game.Battle.BattleUnits;
using Game.World.Buildings;
using Game.World.Buildings.Castles;
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.Items.Artifacts;
using Game.World.Players;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.GameManagers;
using Game.World.Players.Units.BattleUnits.Heroes;
using Game.World.Players.Units.UnitSkills;
using UnityEngine;

namespace UI.World.BuildingsViews.CastleViews.CastleBuildingsViews.HeroBarracksViews
{
    public class HeroBarracksView : CastleBuildingView
    {
        [SerializeField] HeroBarracksSelectionView heroBarracksSelectionView;
        [SerializeField] private Transform unitsContainer;
        private HeroBarracksBuilding HeroBarracksBuilding => GetCastleBuilding<HeroBarracksBuilding>(0);
        /// <summary>
        /// The true argument includes inactive children, so hidden slots are still filled or
        /// cleared.
        /// </summary>
        private SelectableHeroView[] CreatureCountViews => unitsContainer.GetComponentsInChildren<SelectableHeroView>(true);
        private UnitData SelectedUnitData => heroBarracksSelectionView.GetUnitData();

        public override void Open()
        {
            if (CanOpen())
            {
                SetViewData();
                base.Open();
            }
        }

        private void SetViewData()
        {
            // When the barracks is missing or below level 1, the slots and panel keep their
            // previous content, but base.Open still runs once CanOpen allowed it.
            if (HeroBarracksBuilding == null || HeroBarracksBuilding.GetLevel() < 1)
            {
                return;
            }

            heroBarracksSelectionView.Init(null);
            SetSelectableUnits();
        }

        private void SetSelectableUnits()
        {
            SelectableHeroView[] result = CreatureCountViews;

            List<UnitData> unitDatas = HeroBarracksBuilding.GetUnitsToRecruit();
            int i = 0;

            foreach (UnitData unitData in unitDatas)
            {
                result[i].Init(unitData, heroBarracksSelectionView.Init);
                i++;
                // Units beyond the slot count are not shown; leftover slots get null and display
                // as empty.
                if (i >= result.Length)
                {
                    break;
                }
            }

            for (; i < result.Length; i++)
            {
                result[i].Init(null, heroBarracksSelectionView.Init);
            }
        }

        public void Recruit()
        {
            // A rejected selection changes nothing. After a recruit, the list is rebuilt from the
            // building and the selection is cleared.
            if (!HeroBarracksBuilding.CanRecruit(SelectedUnitData))
            {
                return;
            }

            HeroBarracksBuilding.Recruit(SelectedUnitData);
            SetSelectableUnits();
            heroBarracksSelectionView.Init(null);
        }
    }
}
