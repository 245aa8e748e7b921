/*
 * Base class for panels that each show one castle building. Every subclass stores the castle
 * whenever the castle view opens, looks up its building by castleBuildingType with a minimum
 * level, and opens only when that building exists and has a level above 0.
 */
using Game.World.Buildings.Castles;
using Game.World.Buildings.Castles.CastleBuildings;
using UI.Menu;

namespace UI.World.BuildingsViews.CastleViews.CastleBuildingsViews
{
    public abstract class CastleBuildingView : BaseView<CastleBuildingView>
    {
        protected Castle castle;
        public CastleBuildingType castleBuildingType;

        /// <summary>
        /// This uses the default minimum level of 1, so an unbuilt building gives null and CanOpen
        /// returns false.
        /// </summary>
        protected CastleBuilding CastleBuilding => GetCastleBuilding<CastleBuilding>();

        protected T GetCastleBuilding<T>(int minLevel = 1) where T : CastleBuilding
        {
            if (castle == null)
            {
                // Until the castle view has opened once, there is no castle, and default gives
                // null for the building type.
                return default;
            }

            return castle.GetBuildingByBuildingType<T>(castleBuildingType, minLevel);
        }

        protected override void Awake()
        {
            // CastleView.Instance must already exist when this Awake runs. The view then hides
            // itself until Open is called.
            CastleView.Instance.OnCastleViewOpen += InstanceOnCastleViewOpen;
            gameObject.SetActive(false);
        }

        protected virtual void InstanceOnCastleViewOpen(Castle castle)
        {
            this.castle = castle;
        }

        public override void Open()
        {
            if (!CanOpen())
            {
                return;
            }

            base.Open();
        }

        public bool CanOpen()
        {
            return CastleBuilding != null && CastleBuilding.GetLevel() > 0;
        }
    }
}
