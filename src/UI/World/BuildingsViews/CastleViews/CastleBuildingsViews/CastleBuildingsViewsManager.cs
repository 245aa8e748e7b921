/*
 * Lets other code open a building view by building type. Awake stores this component in the static
 * Instace, and OnDestroy clears it. Open opens the first child view whose castleBuildingType
 * matches and does nothing when no view matches.
 */
using System.Linq;
using Game.World.Buildings.Castles.CastleBuildings;
using UnityEngine;

namespace UI.World.BuildingsViews.CastleViews.CastleBuildingsViews
{
    public class CastleBuildingsViewsManager : MonoBehaviour
    {
        public static CastleBuildingsViewsManager Instace;

        /// <summary>
        /// The array is fetched again on each access and includes inactive children, because the
        /// views deactivate themselves in Awake.
        /// </summary>
        private CastleBuildingView[] CastleBuildingViews => GetComponentsInChildren<CastleBuildingView>(true);

        private void Awake()
        {
            Instace = this;
        }

        private void OnDestroy()
        {
            Instace = null;
        }

        public void Open(CastleBuildingType castleBuildingType)
        {
            var view = CastleBuildingViews.FirstOrDefault(x => x.castleBuildingType == castleBuildingType);
            view?.Open();
        }
    }
}
