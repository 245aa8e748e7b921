/*
 * Town hall screen of a castle. It lists a tile for every building of the current castle and hosts
 * the buy panel that the tiles open. Each Open rebuilds the tiles from castle.GetBuildings, and
 * after a purchase the buy panel calls UpdateViewData so every tile recolors.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Game.World.Buildings.Castles.CastleBuildings;
using UI.Menu;
using Game.World.Items.Resources;

namespace UI.World.BuildingsViews.CastleViews.CastleBuildingsViews.TownHallViews
{
    public class TownHallView : CastleBuildingView
    {
        private CastleBuildingBuyView _castleBuildingBuyView;
        private List<TownHallCastleBuildingView> views;
        [SerializeField] private TownHallCastleBuildingView townHallCastleBuildingViewPrefab;
        [SerializeField] private RectTransform targetTransform;

        protected override void InstanceOnCastleViewOpen(Game.World.Buildings.Castles.Castle castle)
        {
            base.InstanceOnCastleViewOpen(castle);

            // The buy panel is found once among the children, inactive ones included. It is closed
            // on every castle opening so that a panel left open for an earlier building does not
            // stay visible.
            if (_castleBuildingBuyView == null)
            {
                _castleBuildingBuyView = GetComponentInChildren<CastleBuildingBuyView>(true);
            }

            _castleBuildingBuyView.Close();
        }

        public override void Open()
        {
            if (!CanOpen()) return;
            
            // Tiles from an earlier Open are destroyed so the list holds only the current castle's
            // buildings.
            if (views != null)
            {
                foreach (var view in views)
                {
                    Destroy(view.gameObject);
                }
            }

            views = new List<TownHallCastleBuildingView>();

            var buildings = castle.GetBuildings();
            foreach (CastleBuilding building in buildings)
            {
                var view = (Instantiate(townHallCastleBuildingViewPrefab, targetTransform));
                view.Init(building, this);
                views.Add(view);
            }

            base.Open();
        }

        public void OpenCastleBuildingBuyView(CastleBuilding castleBuilding)
        {
            _castleBuildingBuyView.Open(castleBuilding, this);
        }

        /// <summary>
        /// Relies on Open having created the tile list, which is null before the first Open.
        /// </summary>
        public void UpdateViewData()
        {
            foreach (var view in views)
            {
                view.UpdateView();
            }
        }
    }
}
