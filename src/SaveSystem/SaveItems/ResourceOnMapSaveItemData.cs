/*
 * Extends the world-object record with a resource amount and type. Unlike the base data it can
 * Spawn: it instantiates the resource prefab whose type matches, parents it under the
 * SaveManager's resource transform, and then loads the saved state onto the new instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.World.Items.Resources;
using Game.World.Players.Units;
using UnityEngine;
using Resource = Game.World.Items.Resources.Resource;

namespace SaveSystem.SaveItems
{
    [Serializable]
    public class ResourceOnMapSaveItemData : BaseWorldObjectSaveItemData
    {
        public float value;
        public ResourceType resourceType;

        public void Save(SaveItem saveItem, Resource item)
        {
            // Saves position, active state, Id, owner and guard through the resource's
            // BaseWorldObject.
            Save(saveItem, item.BaseWorldObject);

            this.value = item.resourceValue.value;
            this.resourceType = item.resourceValue.resourceData.resourceType;
        }
        
        public void Load(Resource item, Dictionary<Guid, Unit> units)
        {
            Load(item.BaseWorldObject, units);

            // A new ResourceValue is built from the saved amount and the first resourceData entry
            // with the saved type; the third argument is false.
            item.resourceValue = new ResourceValue(value, MonoBehaviourSingleton<GameObjectManager>.Instance.resourceData.FirstOrDefault(x=>x.resourceType == this.resourceType), false);
        }

        public override GameObject Spawn(Dictionary<Guid, Unit> units)
        {
            var item = UnityEngine.Object.Instantiate(MonoBehaviourSingleton<GameObjectManager>.Instance.resourcePrefabs.FirstOrDefault(x => x.resourceValue.resourceData.resourceType == resourceType),
                MonoBehaviourSingleton<SaveManager>.Instance.resourceParentTransform);
            // Load runs after Instantiate, so the saved position, active flag, Id and owner
            // replace the prefab's defaults.
            Load(item, units);

            return item.gameObject;
        }
    }
}
