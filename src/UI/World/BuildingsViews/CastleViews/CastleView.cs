using Game;
using Game.World.Buildings.Castles;
using Music;
using UI.Menu;
using UI.ToolTips;
using UI.World.BuildingsViews.CastleViews.CastleBuildingsViews.RecruitUnitsViews;
using UI.World.BuildingsViews.CastleViews.Units;
using UI.World.PlayerUnits.UnitUI.Info.Creatures;
using UnityEngine;
using Game.Tips;
using Game.World.GameManagers;
using Game.World.Players;
using UI.World.BuildingsViews.CastleViews.Overview;
using Utils;
using UI.World.BuildingsViews.CastleViews.CastleBuildingsViews;

namespace UI.World.BuildingsViews.CastleViews
{
    /// <summary>
    /// Central castle screen. Opening it switches the game manager to castle state, shows the view,
    /// broadcasts the castle through OnCastleViewOpen so subscribed sub-panels rebind to it, and
    /// then raises the castle tip event. Closing hides the view, returns the game manager to world
    /// state and hides every child of the building views container, so no building sub-screen is
    /// still open on the next visit.
    /// </summary>
    public class CastleView : BaseView<CastleView>
    {
        public delegate void CastleViewOpenDelegate(Castle castleBuilding);

        public event CastleViewOpenDelegate OnCastleViewOpen;
        [SerializeField] InstanceAudioMixer instanceAudioMixer;
        [SerializeField] Transform castleBuildingViewsContainer;

        public void Open(Castle castleBuilding)
        {
            MonoBehaviourSingleton<GameManager>.Instance.SetActiveManager(GameState.Castle);

            // The view is shown before the event fires, so subscribers run while it is already
            // open.
            base.Open();

            // An event with no subscribers is null, and invoking it would throw.
            if (OnCastleViewOpen != null)
            {
                OnCastleViewOpen(castleBuilding);
            }

            MonoBehaviourSingleton<TipsManager>.Instance.RiseEvent("OpenCastle");
        }

        public override void Close()
        {
            base.Close();
            MonoBehaviourSingleton<GameManager>.Instance.SetActiveManager(GameState.World);

            if (castleBuildingViewsContainer != null)
            {
                // Only direct children are hidden; they are deactivated, not destroyed.
                for (int i = 0; i < castleBuildingViewsContainer.childCount; i++)
                {
                    castleBuildingViewsContainer.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
    }
}
