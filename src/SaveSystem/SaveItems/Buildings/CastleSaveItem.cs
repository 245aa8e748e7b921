/*
 * Extends the building save path with castle state: faction, castle data id, whether building is
 * allowed, the last castle building built, and each castle building's level and unit count.
 * CastleSaveItem runs the building-level load first and then the castle-level load on the same
 * data. When building records were saved, loading rebuilds the castle's buildings from the castle
 * definition's building list. Each new building is then matched to its saved record by building
 * data id. Spawn instantiates the castle prefab with the saved castle data id under the save
 * manager's buildings transform and then loads state into it.
 */
using Game.World;
using Game.World.Buildings;
using Game.World.Buildings.Castles;
using Game.World.Buildings.Castles.CastleBuildings;
using Game.World.Players;
using Game.World.Players.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SaveSystem.SaveItems.Buildings
{
    public class CastleSaveItem : BuildingSaveItem
    {
        public override SaveItemType SaveItemType => SaveItemType.Castle;

        private Castle _castle;
        /// <summary>
        /// Looks up the Castle component on first access and caches it for later reads.
        /// </summary>
        public Castle Castle { get
            {
                if (_castle == null)
                    _castle = GetComponent<Castle>();

                return _castle;
            } }

        public override void Load(SaveItemData saveItemData, Dictionary<Guid, Unit> units)
        {
            // Restores the building-level unit links first, then applies castle-specific state
            // when the data is castle data.
            base.Load(saveItemData, units);

            if (saveItemData is CastleSaveItemData castleSaveItemData)
                castleSaveItemData.Load(Castle, units);
        }

        public override SaveItemData Save()
        {
            CastleSaveItemData castleSaveItemData = new CastleSaveItemData();
            castleSaveItemData.Save(this, Castle);

            return castleSaveItemData;
        }
    }
    [Serializable]
    public class CastleSaveItemData : BuildingSaveItemData
    {
        public bool canBuild;

        /// <summary>
        /// Null when the castle had no last-built building.
        /// </summary>
        public int? castleBuildingLastBuildId;

        public int castleDataId;

        /// <summary>
        /// One record per castle building, in the castle's building order at save time; load
        /// matches records by building data id, not by position.
        /// </summary>
        public List<CastleBuildingSaveItemData> castleBuildingSaveItemData;

        public Fraction faction;

        public void Save(SaveItem saveItem, Castle castle)
        {
            base.Save(saveItem, castle);

            faction = castle.fraction;
            castleDataId = castle.CastleData.id;

            castleBuildingSaveItemData = new List<CastleBuildingSaveItemData>();
            foreach (var castleBuilding in castle.castleBuildings)
            {
                var building = new CastleBuildingSaveItemData();

                building.Save(castleBuilding);

                castleBuildingSaveItemData.Add(building);

            }

            canBuild = castle.canBuildingBuild;

            if(castle.lastBuildingBuild != null)
                castleBuildingLastBuildId = castle.lastBuildingBuild.castleBuildingData.Id;
            else
                castleBuildingLastBuildId = null;
        }
        public void Load(Castle castle, Dictionary<Guid, Unit> units)
        {
            base.Load(castle, units);

            // Looks up the castle definition by the saved id; its building list decides which
            // castle buildings exist after load.
            CastleData castleData = MonoBehaviourSingleton<GameObjectManager>.Instance.castleData.FirstOrDefault(x => x.id == castleDataId);

            // When no building records were saved, the castle's existing buildings are left as
            // they are.
            if (castleBuildingSaveItemData != null)
            {
                foreach(var castleBuilding in castle.castleBuildings)
                {
                    // Existing buildings are destroyed and replaced with fresh ones from the
                    // definition, so the set of buildings follows the current definition rather
                    // than the save.
                    GameObject.Destroy(castleBuilding);
                }

                castle.castleBuildings = new List<CastleBuilding>();

                foreach(CastleBuildingData castleBuildingData in castleData.buildings)
                {
                    castle.castleBuildings.Add(CastleBuilding.Create(castle, castleBuildingData));
                }

                foreach(var castleBuilding in castle.castleBuildings)
                {
                    // A building with no saved record keeps the state CastleBuilding.Create gave
                    // it. Example: if the definition lists buildings 1, 2 and 3 and the save holds
                    // records for 1 and 3, building 2 stays as created.
                    var item = castleBuildingSaveItemData.FirstOrDefault(x => x.castleBuildingDataId == castleBuilding.castleBuildingData.id);

                    if (item == null)
                        continue;

                    item.Load(castleBuilding);
                }
            }

            castle.canBuildingBuild = canBuild;
            if (castleBuildingLastBuildId != null)
            {
                // Resolved after the rebuild, so the reference points at one of the new building
                // instances; if no building matches, the result is null.
                castle.lastBuildingBuild = castle.castleBuildings.FirstOrDefault(x => x.castleBuildingData.Id == castleBuildingLastBuildId.Value);
            }
        }
        public override GameObject Spawn(Dictionary<Guid, Unit> units)
        {
            // Finds the castle prefab whose CastleData id matches the saved one; if none matches,
            // nothing is instantiated and null is returned.
            var castleData = MonoBehaviourSingleton<GameObjectManager>.Instance.castles.FirstOrDefault(x => x.CastleData.id == castleDataId);

            if (castleData == null)
                return null;

            // The new castle is parented under the save manager's buildings transform before its
            // saved state is loaded.
            var castle = MonoBehaviour.Instantiate(castleData, MonoBehaviourSingleton<SaveManager>.Instance.buildingsTransform);

            Load(castle, units);

            return castle.gameObject;
        }
    }
    [Serializable]
    public class CastleBuildingSaveItemData
    {
        public int castleBuildingDataId;

        public int level;

        public int unitsCount;

        public void Save(CastleBuilding castleBuilding)
        {
            // Level is stored for every building, but the unit count only for creature barracks;
            // for other buildings it stays 0.
            level = castleBuilding.GetLevel();
            if(level > 0)
                Debug.Log(castleBuilding.castleBuildingType);

            castleBuildingDataId = castleBuilding.castleBuildingData.id;

            if(castleBuilding is CreatureBarracksBuilding creatureBarracksBuilding)
            {
                unitsCount = creatureBarracksBuilding.Count();
            }
        }
        public void Load(CastleBuilding castleBuilding)
        {
            castleBuilding.SetLevel(level);
            if (level > 0)
                Debug.Log(castleBuilding.castleBuildingType);

            if (castleBuilding is CreatureBarracksBuilding creatureBarracksBuilding)
            {
                // Restores the barracks creature count recorded by Save.
                creatureBarracksBuilding.SetCount(unitsCount);
            }
        }
    }
}
