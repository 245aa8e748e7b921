/*
 * Serializable list of resource values that can only be read and enumerated from code. Its indexer
 * returns the first entry of the given type, or null if there is none.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.World.Items.Resources
{
    [Serializable]
    public class ResourceContainer : IEnumerable<ResourceValue>
    {
        [SerializeField]
        private List<ResourceValue> values = new List<ResourceValue>();

        public int Count => values.Count;

        public ResourceValue this[ResourceType type] =>
            values.FirstOrDefault(x => x.resourceData.resourceType == type);


        public IEnumerator<ResourceValue> GetEnumerator()
        {
            return values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
