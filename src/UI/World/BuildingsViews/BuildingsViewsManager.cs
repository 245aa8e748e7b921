/*
 * Routes a building the player opens to the panel that matches its runtime type. If the building
 * has its own audio mixer, that mixer becomes the current one first. The singleton holds four
 * serialized panel references, and Start hides all four so none shows until Open picks one.
 * Castles, creature barracks and reward buildings each get their own panel, and any other building
 * falls back to the default panel.
 */
using Game.World.Buildings;
using Game.World.Buildings.CreatureBarracksBuildings;
using Game.World.Buildings.Castles;
using Game.World.Buildings.RewardBuildings;
using Music;
using UI.World.BuildingsViews.CastleViews;
using UI.World.BuildingsViews.CreatureBarracksWorldBuildingViews;
using UI.World.BuildingsViews.RewardsBuildingViews;

namespace UI.World.BuildingsViews
{
    public class BuildingsViewsManager : MonoBehaviourSingleton<BuildingsViewsManager>
    {
        [UnityEngine.SerializeField]
        private CastleView castleView;
        [UnityEngine.SerializeField]
        private DefaultBuildingView defaultBuildingView;
        [UnityEngine.SerializeField]
        private CreatureBarracksWorldBuildingView creatureBarracksWorldBuildingView;
        [UnityEngine.SerializeField]
        private RewardsBuildingView rewardsBuildingView;

        private void Start()
        {
            castleView.gameObject.SetActive(false);
            defaultBuildingView.gameObject.SetActive(false);
            creatureBarracksWorldBuildingView.gameObject.SetActive(false);
            rewardsBuildingView.gameObject.SetActive(false);
        }

        public void Open(Building building)
        {
            // The mixer is switched only when the building supplies one, so a building without its
            // own mixer leaves the current mixer in place.
            if (building.instanceAudioMixer != null)
            {
                GameAudioMixer.Instance.SetCurrent(building.instanceAudioMixer);
            }
            
            // Type patterns are tested in order, so a building matching more than one case goes to
            // the first panel listed; only unmatched buildings reach the default panel.
            switch (building)
            {
                case Castle castle:
                    castleView.Open(castle);
                    break;
                case CreatureBarracksWorldBuilding barracks:
                    creatureBarracksWorldBuildingView.Open(barracks);
                    break;
                case RewardBuilding rewardBuilding:
                    rewardsBuildingView.Open(rewardBuilding);
                    break;
                default:
                    defaultBuildingView.Open(building);
                    break;
            }
        }
    }
}
