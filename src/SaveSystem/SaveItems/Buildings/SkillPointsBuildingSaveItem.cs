/*
 * Saves and restores a skill-point building with no fields beyond the single-entrance record. The
 * save item resolves its sibling SkillPointsBuilding, creates a SkillPointsBuildingSaveItemData in
 * Save and applies one in Load. The record's typed Save and Load just call the base record. Spawn
 * clones the first skillPointsBuildings prefab matching the saved buildingDataId and applies the
 * record to that clone.
 */
namespace SaveSystem.SaveItems.Buildings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Game.World.Buildings.LevelBuildings;
    using Game.World.Buildings.SkillPointsBuildings;
    using Game.World.Players.Units;
    using UnityEngine;

    public class SkillPointsBuildingSaveItem : SingleEntranceBuildingSaveItem
    {
        /// <summary>
        /// Set by GetComponent the first time the property is read; a null value leads to a new
        /// lookup.
        /// </summary>
        private SkillPointsBuilding _skillPointsBuilding;
        public SkillPointsBuilding SkillPointsBuilding
        {
            get
            {
                if (_skillPointsBuilding == null)
                {
                    _skillPointsBuilding = GetComponent<SkillPointsBuilding>();
                }

                return _skillPointsBuilding;
            }
        }

        public override void Load(SaveItemData saveItemData, Dictionary<Guid, Unit> units)
        {
            // A record of a different type is silently ignored.
            if (saveItemData is SkillPointsBuildingSaveItemData skillPointsBuildingSaveItemData)
            {
                skillPointsBuildingSaveItemData.Load(SkillPointsBuilding, units);
            }
        }

        public override SaveItemData Save()
        {
            SkillPointsBuildingSaveItemData skillPointsBuildingSaveItemData = new SkillPointsBuildingSaveItemData();
            skillPointsBuildingSaveItemData.Save(this, SkillPointsBuilding);
            return skillPointsBuildingSaveItemData;
        }
    }

    [Serializable]
    public class SkillPointsBuildingSaveItemData : SingleEntranceBuildingSaveItemData
    {
        public void Save(SaveItem saveItem, LevelBuilding building)
        {
            base.Save(saveItem, building);
        }

        public void Load(SkillPointsBuilding building, Dictionary<Guid, Unit> units)
        {
            // Applies only base state, namely the inherited fields plus the entered-unit list and
            // clearOnWeekEnd.
            base.Load(building, units);
        }

        public override GameObject Spawn(Dictionary<Guid, Unit> units)
        {
            // Takes the first skillPointsBuildings prefab whose id matches; a missing match spawns
            // nothing.
            SkillPointsBuilding prefab = MonoBehaviourSingleton<GameObjectManager>.Instance.skillPointsBuildings.FirstOrDefault(x => x.buildingData.id == buildingDataId);
            if (prefab == null)
            {
                return null;
            }
            // The clone goes under SaveManager's buildings transform; Load then restores the saved
            // state onto it, not onto the prefab.
            SkillPointsBuilding skillPointsBuilding = UnityEngine.Object.Instantiate(prefab, MonoBehaviourSingleton<SaveManager>.Instance.buildingsTransform);
            Load(skillPointsBuilding, units);
            return skillPointsBuilding.gameObject;
        }
    }
}
