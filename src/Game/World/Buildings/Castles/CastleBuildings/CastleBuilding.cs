/*
 * Defines one upgradable building inside a castle: a runtime ScriptableObject made by Create for
 * its CastleBuildingType, holding its castle, its data and a current level. Build checks CanBuild
 * and the castle's daily permit, pays the next level's cost, raises the level and reports back
 * through Castle.BuildingBuilt. Level entries are 1-based, so level 1 sits at index 0. The next
 * level's entry supplies both the cost and the requirements that CanBuild tests against other
 * buildings of the same castle.
 */
using System;
using System.Linq;
using Game.World.GameManagers;
using Game.World.Items.Resources;
using UnityEngine;
using UnityEngine.Serialization;

namespace Game.World.Buildings.Castles.CastleBuildings
{
    public abstract class CastleBuilding : ScriptableObject
    {
        public delegate void LevelUpDelegate(CastleBuilding castleBuilding);
        public event LevelUpDelegate OnLevelUp;
        
        public delegate void UpdatedDelegate(CastleBuilding castleBuilding);
        public event UpdatedDelegate OnUpdated;

        [SerializeField]
        [HideInInspector]
        protected Castle castle;
        [HideInInspector]
        public CastleBuildingData castleBuildingData;
        [SerializeField]
        [HideInInspector]
        protected int level;

        public CastleBuildingType castleBuildingType => GetCastleBuildingData().CastleBuildingType;
        
        /// <summary>
        /// The level starts at the data's StartLevel, which can be 0 for a building not yet built.
        /// </summary>
        public virtual void Init(Castle castle, CastleBuildingData castleBuildingData)
        {
            this.castle = castle;
            this.castleBuildingData = castleBuildingData;
            level = castleBuildingData.StartLevel;
        }

        public virtual void Destroy()
        {
        }
        
        /// <summary>
        /// GetCost runs before level++ because it depends on the current level. After paying,
        /// OnLevelUp fires and the castle clears its daily permit. The cost is taken from
        /// TurnManager's current player, while CanBuild tested the castle owner's inventory.
        /// </summary>
        public void Build()
        {
            if(CanBuild() && castle.CanBuildBuilding())
            {
                var player = MonoBehaviourSingleton<TurnManager>.Instance.GetCurrentPlayer();
                player.ResourceInventory.Buy(GetCost());
                level++;
                LevelUp();
                castle.BuildingBuilt(this);
            }
        }

        protected virtual void LevelUp()
        {
            OnLevelUp?.Invoke(this);
        }

        protected virtual void Updated()
        {
            OnUpdated?.Invoke(this);
        }

        /// <summary>
        /// At or above MaxLevel this returns an empty container instead of the last level's cost.
        /// </summary>
        public ResourceContainer GetCost()
        {
            if (level >= castleBuildingData.MaxLevel)
            {
                return new ResourceContainer();
            }
            
            return GetNextLevelData().cost;
        }

        public int GetLevel()
        {
            return level;
        }

        /// <summary>
        /// Sets the level directly, without raising OnLevelUp or checking MaxLevel.
        /// </summary>
        public void SetLevel(int setLevel)
        {
            level = setLevel;
        }

        public CastleBuildingData GetCastleBuildingData()
        {
            return castleBuildingData;
        }

        /// <summary>
        /// Both level getters need at least one level entry, or indexing fails.
        /// </summary>
        public CastleBuildingLevelData GetLevelData()
        {
            
            return castleBuildingData.GetLevelData()[GetDataLevelIndex()];
        }
        
        public T GetLevelData<T>() where T : CastleBuildingLevelData
        {
            return castleBuildingData.GetLevelData<T>()[GetDataLevelIndex()];
        }
        
        public CastleBuildingLevelData GetNextLevelData()
        {
            return castleBuildingData.GetLevelData()[GetNextDataLevelIndex()];
        }
        
        public T GetNextLevelData<T>() where T : CastleBuildingLevelData
        {
            return castleBuildingData.GetLevelData<T>()[GetNextDataLevelIndex()];
        }
        
        /// <summary>
        /// Converts the 1-based level to a list index clamped to the list. With MaxLevel 3, levels
        /// 0 and 1 give 0, level 2 gives 1, and levels 3 and 5 give 2.
        /// </summary>
        private int GetDataLevelIndex()
        {
            var dataLevel = level;
            if (dataLevel >= castleBuildingData.MaxLevel)
            {
                dataLevel = castleBuildingData.MaxLevel;
            }

            dataLevel--;
            if (dataLevel < 0)
            {
                dataLevel = 0;
            }
            return dataLevel;
        }
        
        /// <summary>
        /// Index of the level after the current one, clamped to the last entry. With MaxLevel 3,
        /// level 0 gives 0, level 1 gives 1, and levels 2 and 3 both give 2, so a maxed building
        /// still reads the last entry.
        /// </summary>
        private int GetNextDataLevelIndex()
        {
            var dataLevel = level + 1;
            if (dataLevel >= castleBuildingData.MaxLevel)
            {
                dataLevel = castleBuildingData.MaxLevel;
            }

            dataLevel--;
            if (dataLevel < 0)
            {
                dataLevel = 0;
            }
            return dataLevel;
        }
        
        public bool CastleCanBuild()
        {
            return castle.CanBuildBuilding();
        }
        
        /// <summary>
        /// True only below MaxLevel, with an owner who can afford the next cost and every
        /// requirement met. The castle's daily permit is not checked here.
        /// </summary>
        public bool CanBuild()
        {
            
            if(level < castleBuildingData.MaxLevel && castle.owner != null && castle.owner.ResourceInventory.CanBuy(GetCost()))
            {
                return Requirements().All(x => x.RequirementMeet);
            }

            return false;
        }

        /// <summary>
        /// Requirements come from the next level's data, and are empty once maxed.
        /// </summary>
        public System.Collections.Generic.List<CastleBuildingRequirementProgress> Requirements()
        {
            // Read before the max check; the index clamp keeps it valid at max level.
            var levelData = GetNextLevelData();
            if (level >= castleBuildingData.MaxLevel || levelData.castleBuildingRequirements == null)
            {
                return new System.Collections.Generic.List<CastleBuildingRequirementProgress>();
            }

            var requirements = new System.Collections.Generic.List<CastleBuildingRequirementProgress>();
            foreach (var castleBuildingRequirement in levelData.castleBuildingRequirements)
            {
                // The lookup uses minLevel 0, so unbuilt buildings are still found. A castle
                // without a building of that type stores null here.
                requirements.Add(new CastleBuildingRequirementProgress
                {
                    CastleBuildingType = castleBuildingRequirement.castleBuildingType,
                    RequiredLevel = castleBuildingRequirement.level,
                    CastleBuilding = castle.GetBuilding(castleBuildingRequirement.castleBuildingType, 0)
                });
            }

            return requirements;

        }
        
        /// <summary>
        /// All seven creature barracks types share CreatureBarracksBuilding. An unmapped type
        /// throws ArgumentOutOfRangeException before Init runs.
        /// </summary>
        public static CastleBuilding Create(Castle castle, CastleBuildingData castleBuildingData)
        {
            CastleBuilding castleBuilding = null;

            switch (castleBuildingData.CastleBuildingType)
            {
                case CastleBuildingType.TownHall:
                    castleBuilding = CreateInstance<TownHallBuilding>();
                    break;
                case CastleBuildingType.HeroBarracks:
                    castleBuilding = CreateInstance<HeroBarracksBuilding>();
                    break;
                case CastleBuildingType.CreatureBarracks1:
                case CastleBuildingType.CreatureBarracks2:
                case CastleBuildingType.CreatureBarracks3:
                case CastleBuildingType.CreatureBarracks4:
                case CastleBuildingType.CreatureBarracks5:
                case CastleBuildingType.CreatureBarracks6:
                case CastleBuildingType.CreatureBarracks7:
                    castleBuilding = CreateInstance<CreatureBarracksBuilding>();
                    break;
                case CastleBuildingType.Mine:
                    castleBuilding = CreateInstance<MineCastleBuilding>();
                    break;
                case CastleBuildingType.Market:
                    castleBuilding = CreateInstance<MarketCastleBuilding>();
                    break;
                case CastleBuildingType.Wall:
                    castleBuilding = CreateInstance<WallCastleBuilding>();
                    break;
                case CastleBuildingType.UnitModifier:
                    castleBuilding = CreateInstance<UnitModifierCastleBuilding>();
                    break;
                case CastleBuildingType.ExtraCreatureGrow:
                    castleBuilding = CreateInstance<ExtraCreatureGrowCastleBuilding>();
                    break;    
                default:
                    throw new ArgumentOutOfRangeException();
            }
            
            castleBuilding.Init(castle, castleBuildingData);
            return castleBuilding;
        }
    }

    /// <summary>
    /// Create switches on these values, so a new value needs a case there.
    /// </summary>
    public enum CastleBuildingType
    {
        TownHall,
        HeroBarracks,
        CreatureBarracks1,
        CreatureBarracks2,
        CreatureBarracks3,
        CreatureBarracks4,
        CreatureBarracks5,
        CreatureBarracks6,
        CreatureBarracks7,
        Mine,
        Market,
        Wall,
        UnitModifier,
        ExtraCreatureGrow,
    }
}
