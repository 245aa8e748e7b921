/*
 * Holds game data assets and map-object prefabs as public lists, which Unity serializes so they
 * are filled in the inspector and not by code here. The class has no methods, so other code reads
 * the lists directly. It reaches them through the inherited Instance, which is the manager that
 * ran Awake or else the first GameObjectManager found in the scene.
 */
using System.Collections.Generic;
using Game.Battle.BattleUnits.Modifiers;
using Game.World.Buildings.Castles;
using Game.World.Buildings.CreatureBarracksBuildings;
using Game.World.Buildings.ExperienceBuildings;
using Game.World.Buildings.LevelBuildings;
using Game.World.Buildings.ManaRegenBuildings;
using Game.World.Buildings.MovementRegenBuildings;
using Game.World.Buildings.RandomResourceBuildings;
using Game.World.Buildings.ResourceBuildings;
using Game.World.Buildings.RewardBuildings;
using Game.World.Buildings.SkillPointsBuildings;
using Game.World.Items.Artifacts;
using Game.World.Items.Resources;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.Players.Units.BattleUnits.Heroes;
using GameSelection;

namespace SaveSystem
{
    /// <summary>
    /// The scene's registry of game data and prefabs. Saves keep only ids; loading looks the data
    /// up here by id (or type) and spawns map objects from the prefabs listed here.
    /// </summary>
    public class GameObjectManager : MonoBehaviourSingleton<GameObjectManager>
    {
        /// <summary>
        /// Every list here starts empty. Unity replaces that default with any values serialized on
        /// the scene object, so an unset list simply holds no entries.
        /// </summary>
        public List<LevelData> levelData = new List<LevelData>();

        public List<UnitData> unitData = new List<UnitData>();
        public List<HeroData> heroData = new List<HeroData>();
        public List<CreatureData> creatureData = new List<CreatureData>();
        public List<BattleUnitModifier> battleUnitModifiers = new List<BattleUnitModifier>();

        /// <summary>
        /// Artifacts and resources each have a data list and a separate prefab list. Nothing here
        /// links an entry in one list to an entry in the other.
        /// </summary>
        public List<ArtifactData> artifactData = new List<ArtifactData>();
        public List<Artifact> artifactPrefabs = new List<Artifact>();
        public List<ResourceData> resourceData = new List<ResourceData>();
        public List<Resource> resourcePrefabs = new List<Resource>();

        public List<CastleData> castleData = new List<CastleData>();
        /// <summary>
        /// Castle prefabs are kept apart from castleData in the same way as the artifact and
        /// resource pairs.
        /// </summary>
        public List<Castle> castles = new List<Castle>();
        /// <summary>
        /// From here on, each building kind has only its own prefab list, with no data list beside
        /// it.
        /// </summary>
        public List<CreatureBarracksWorldBuilding> creatureBarracksWorldBuildings = new List<CreatureBarracksWorldBuilding>();
        public List<ExperienceBuilding> experienceBuildings = new List<ExperienceBuilding>();
        public List<LevelBuilding> levelBuildings = new List<LevelBuilding>();
        public List<ManaRegenBuilding> manaBuildings = new List<ManaRegenBuilding>();
        public List<MovementRegenBuilding> movementBuildings = new List<MovementRegenBuilding>();
        public List<SkillPointsBuilding> skillPointsBuildings = new List<SkillPointsBuilding>();
        public List<RewardBuilding> rewardBuildings = new List<RewardBuilding>();
        public List<ResourceBuilding> resourceBuildings = new List<ResourceBuilding>();
        public List<RandomResourceBuilding> randomResourceBuildings = new List<RandomResourceBuilding>();
    }
}
