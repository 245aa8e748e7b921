/*
 * Shows a castle's building panel only when the panel belongs to the castle being opened. On each
 * castle view open event it compares the castle's building name with this GameObject's name and
 * hides itself on a mismatch. On a match it initialises every CastleBuildingButton beneath it with
 * that castle, then shows itself.
 */
using Game.World.Buildings.Castles;
using UI.World.BuildingsViews.CastleViews.CastleBuildingsViews;
using UnityEngine;

namespace UI.World.BuildingsViews.CastleViews
{
    public class CastleBuildingsView : MonoBehaviour
    {
        private Castle _castle;

        private void Awake()
        {
            MonoBehaviourSingleton<CastleView>.Instance.OnCastleViewOpen += InstanceOnOnCastleViewOpen;
        }

        private void InstanceOnOnCastleViewOpen(Castle castle)
        {
            _castle = castle;

            if (_castle.buildingData.buildingName != name)
            {
                gameObject.SetActive(false);
                return;
            }

            // Passing true includes inactive children, so buttons under hidden objects are
            // initialised too.
            var buildingsButtons = GetComponentsInChildren<CastleBuildingButton>(true);
            
            foreach (var castleBuildingButton in buildingsButtons)
            {
                castleBuildingButton.Init(_castle);
            }

            gameObject.SetActive(true);
        }
    }
}
