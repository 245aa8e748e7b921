/*
 * Saves and restores a mana regeneration building using the single-entrance record unchanged. The
 * save item resolves its sibling ManaRegenBuilding, creates a ManaRegenBuildingSaveItemData in
 * Save and applies one in Load. The typed Save and Load on the record pass straight through to the
 * base record. Spawn looks up a prefab by the saved buildingDataId, clones it and loads the record
 * onto the clone.
 */
namespace SaveSystem.SaveItems.Buildings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Game.World.Buildings.ManaRegenBuildings;
    using Game.World.Players.Units;
    using UnityEngine;

    public class ManaRegenBuildingSaveItem : SingleEntranceBuildingSaveItem
    {
        /// <summary>
        /// Lazily set from GetComponent on first access; read as null again, it triggers a fresh
        /// lookup.
        /// </summary>
        private ManaRegenBuilding _manaRegenBuilding;
        public ManaRegenBuilding ManaRegenBuilding
        {
            get
            {
                if (_manaRegenBuilding == null)
                {
                    _manaRegenBuilding = GetComponent<ManaRegenBuilding>();
                }

                return _manaRegenBuilding;
            }
        }

        public override void Load(SaveItemData saveItemData, Dictionary<Guid, Unit> units)
        {
            // Data of a different record type is ignored without any error.
            if (saveItemData is ManaRegenBuildingSaveItemData manaRegenBuildingSaveItemData)
            {
                manaRegenBuildingSaveItemData.Load(ManaRegenBuilding, units);
            }
        }

        public override SaveItemData Save()
        {
            ManaRegenBuildingSaveItemData manaRegenBuildingSaveItemData = new ManaRegenBuildingSaveItemData();
            manaRegenBuildingSaveItemData.Save(this, ManaRegenBuilding);
            return manaRegenBuildingSaveItemData;
        }
    }

    [Serializable]
    public class ManaRegenBuildingSaveItemData : SingleEntranceBuildingSaveItemData
    {
        public void Save(SaveItem saveItem, ManaRegenBuilding building)
        {
            // Nothing beyond the base fields is stored for this building type.
            base.Save(saveItem, building);
        }

        public void Load(ManaRegenBuilding building, Dictionary<Guid, Unit> units)
        {
            base.Load(building, units);
        }

        public override GameObject Spawn(Dictionary<Guid, Unit> units)
        {
            // Searches the manaBuildings list by buildingDataId; with no match, nothing is
            // spawned and null is returned.
            ManaRegenBuilding prefab = MonoBehaviourSingleton<GameObjectManager>.Instance.manaBuildings.FirstOrDefault(x => x.buildingData.id == buildingDataId);
            if (prefab == null)
            {
                return null;
            }
            // Parented under SaveManager's buildings transform; Load then copies the saved base
            // state onto this clone.
            ManaRegenBuilding manaRegenBuilding = UnityEngine.Object.Instantiate(prefab, MonoBehaviourSingleton<SaveManager>.Instance.buildingsTransform);
            Load(manaRegenBuilding, units);
            return manaRegenBuilding.gameObject;
        }
    }
}
