/*
 * Saves and restores an experience-granting building, adding its experienceToAdd value to the
 * single-entrance record. The save item reads its sibling ExperienceBuilding component, builds a
 * record in Save and applies a matching record in Load. Spawn clones the first prefab whose
 * buildingData id equals the saved buildingDataId, then loads the record onto the clone.
 */
namespace SaveSystem.SaveItems.Buildings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Game.World.Buildings.ExperienceBuildings;
    using Game.World.Players.Units;
    using UnityEngine;

    public class ExperienceBuildingSaveItem : SingleEntranceBuildingSaveItem
    {
        /// <summary>
        /// Looked up once with GetComponent and reused. If the component is missing, the field
        /// stays null and the lookup runs again on the next read.
        /// </summary>
        private ExperienceBuilding _experienceBuilding;
        public ExperienceBuilding ExperienceBuilding
        {
            get
            {
                if (_experienceBuilding == null)
                {
                    _experienceBuilding = GetComponent<ExperienceBuilding>();
                }

                return _experienceBuilding;
            }
        }

        public override void Load(SaveItemData saveItemData, Dictionary<Guid, Unit> units)
        {
            // Records of any other type are ignored silently.
            if (saveItemData is ExperienceBuildingSaveItemData experienceBuildingSaveItemData)
            {
                experienceBuildingSaveItemData.Load(ExperienceBuilding, units);
            }
        }

        public override SaveItemData Save()
        {
            ExperienceBuildingSaveItemData experienceBuildingSaveItemData = new ExperienceBuildingSaveItemData();
            experienceBuildingSaveItemData.Save(this, ExperienceBuilding);
            return experienceBuildingSaveItemData;
        }
    }

    [Serializable]
    public class ExperienceBuildingSaveItemData : SingleEntranceBuildingSaveItemData
    {
        public float experienceToAdd;

        public void Save(SaveItem saveItem, ExperienceBuilding building)
        {
            // The inherited fields are recorded first; experienceToAdd is the only value this
            // record adds.
            base.Save(saveItem, building);

            experienceToAdd = building.experienceToAdd;
        }

        public void Load(ExperienceBuilding building, Dictionary<Guid, Unit> units)
        {
            base.Load(building, units);

            // Overwrites the building's current value with the saved float, so 2.5 at save time is
            // 2.5 again after load.
            building.experienceToAdd = experienceToAdd;
        }

        public override GameObject Spawn(Dictionary<Guid, Unit> units)
        {
            // If no prefab matches buildingDataId, Spawn returns null as the barracks and reward
            // versions do.
            ExperienceBuilding prefab = MonoBehaviourSingleton<GameObjectManager>.Instance.experienceBuildings.FirstOrDefault(x => x.buildingData.id == buildingDataId);
            if (prefab == null)
            {
                return null;
            }
            ExperienceBuilding experienceBuilding = UnityEngine.Object.Instantiate(prefab, MonoBehaviourSingleton<SaveManager>.Instance.buildingsTransform);
            // Load runs on the clone after Instantiate, so the prefab itself does not receive the
            // saved state.
            Load(experienceBuilding, units);
            return experienceBuilding.gameObject;
        }
    }
}
