/*
 * Shows creature details for the barracks of a castle. The castle carried by the castle view's
 * open event is stored and passed to each configured item. The items are filled both when the
 * castle view opens and again whenever this panel itself is opened, so counts reflect changes made
 * since the castle was entered.
 */
using System.Collections.Generic;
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
    public class CastleShowUnitsInfoView : BaseView<CastleShowUnitsInfoView>
    {
        Castle _castle;
        public List<CastleShowUnitsInfoViewItem> castleShowUnitsInfoViewItem;

        protected override void Awake()
        {
            MonoBehaviourSingleton<CastleView>.Instance.OnCastleViewOpen += InstanceOnOnCastleViewOpen;
            base.Awake();
            // The panel starts hidden, but the subscription above is already in place, so the
            // castle is still recorded while the panel is closed.
            Close();
        }

        void InstanceOnOnCastleViewOpen(Castle castle)
        {
            Init(castle);
        }

        public override void Open()
        {
            // Reuses the castle from the latest open event, refreshing items before the panel is
            // shown.
            Init(_castle);
            base.Open();
        }

        void Init(Castle castle)
        {
            _castle = castle;

            foreach (var item in castleShowUnitsInfoViewItem)
            {
                item.Init(castle);
            }
        }
    }
}
