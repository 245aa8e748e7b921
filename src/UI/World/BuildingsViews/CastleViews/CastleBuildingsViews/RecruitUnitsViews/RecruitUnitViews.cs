/*
 * Binds each recruit row to a barracks of the castle being opened. It subscribes to CastleView's
 * open event in Awake and hides itself right after, so the rows are rebound on every castle
 * opening even while this panel is inactive.
 */
using System.Collections.Generic;
using Game.World.Buildings.Castles;
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.Items.Resources;
using UI.Menu;
using UI.World.Items.Resources;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.World.BuildingsViews.CastleViews.CastleBuildingsViews.RecruitUnitsViews
{
    public class RecruitUnitViews : BaseView<RecruitUnitViews>
    {
        private Castle _castle;
        [SerializeField] private List<RecruitUnitView> recruitUnitViews;

        protected override void Awake()
        {
            base.Awake();
            CastleView.Instance.OnCastleViewOpen += InstanceOnCastleViewOpen;
            gameObject.SetActive(false);
        }

        private void InstanceOnCastleViewOpen(Castle castle)
        {
            _castle = castle;
            // Rows and barracks are paired by index, so the castle needs at least as many barracks
            // as there are rows, or the lookup past the end fails.
            var creatureBarracksBuilding = castle.GetBuildingsByType<CreatureBarracksBuilding>(0);
            for (int i = 0; i < recruitUnitViews.Count; i++)
            {
                recruitUnitViews[i].Init(castle, creatureBarracksBuilding[i]);
            }
        }
    }
}
