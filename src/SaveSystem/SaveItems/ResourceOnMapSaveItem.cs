/*
 * Save component for resources on the map. It is a BaseWorldObjectSaveItem that works through the
 * Resource component and ResourceOnMapSaveItemData, so the amount and resource type are stored
 * with the world-object fields.
 */
using System;
using System.Collections.Generic;
using Game.World.Items.Resources;
using Game.World.Players.Units;
using UnityEngine;

namespace SaveSystem.SaveItems
{
    [Serializable]
    public class ResourceOnMapSaveItem : BaseWorldObjectSaveItem
    {
        private Resource _resource;

        public Resource Resource
        {
            get
            {
                if (_resource == null)
                {
                    _resource = GetComponent<Resource>();
                }

                return _resource;
            }
        }

        public override void Load(SaveItemData saveItemData, Dictionary<Guid, Unit> units)
        {
            // Data of any other type, including plain BaseWorldObjectSaveItemData, is ignored, so
            // not even position is restored.
            if (saveItemData is ResourceOnMapSaveItemData data)
            {
                data.Load(Resource, units);
            }
        }

        public override SaveItemData Save()
        {
            var saveItemData = new ResourceOnMapSaveItemData();
            saveItemData.Save(this, Resource);
            
            return saveItemData;
        }
    }
}
