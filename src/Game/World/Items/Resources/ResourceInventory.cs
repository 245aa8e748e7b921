/*
 * Player or unit resource balances, held as a list matched by resource type. Set and Add update
 * the existing entry of the same type in place, or append a copy if there is none. Init appends
 * copies without merging. Remove subtracts with no lower bound and appends a negative entry for a
 * missing type. Buy is Remove applied to each cost entry with no affordability check, so callers
 * test CanBuy first if balances must stay non-negative.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.World.Items.Resources
{
    [System.Serializable]
    public class ResourceInventory
    {
        public List<ResourceValue> resourceValues = new List<ResourceValue>();

        public void Clear()
        {
            // Replaces the list rather than emptying it, so any earlier reference to the old list
            // keeps its contents.
            resourceValues = new List<ResourceValue>();
        }

        public ResourceValue this[ResourceType type]
        {
            get => resourceValues.FirstOrDefault(x => x.resourceData.resourceType == type);
            // Matches by the assigned value's own type, not by the index argument.
            set => Set(value);
        }
        

        /// <summary>
        /// Appends even when a type already exists, so calling it on a non-empty inventory can
        /// leave two entries of one type.
        /// </summary>
        public void Init(ResourceInventory resourceInventory)
        {
            foreach (var resourceInventoryResourceValue in resourceInventory.resourceValues)
            {
                resourceValues.Add(new ResourceValue(resourceInventoryResourceValue));
            }
        }
        public void Set(ResourceInventory resourceInventory)
        {
            foreach (var resourceInventoryResourceValue in resourceInventory.resourceValues)
            {
                Set(resourceInventoryResourceValue);
            }
        }

        public void Set(ResourceValue resourceValue)
        {
            // Values without data are ignored.
            if (resourceValue.resourceData == null)
            {
                return;
            }
            var removeResourceValue = resourceValues.FirstOrDefault(x => x.resourceData.resourceType==resourceValue.resourceData.resourceType);
            if (removeResourceValue!= null)
            {
                // Overwrites the balance. For example, 50 gold set to 20 gives 20.
                removeResourceValue.value=resourceValue.value;
            }
            else
            {
                resourceValues.Add(new ResourceValue(resourceValue));
            }
        }

        public void Add(ResourceContainer resourceInventory)
        {
            if (resourceInventory == null)
            {
               return;
            }

            foreach (var resourceInventoryResourceValue in resourceInventory)
            {
                Add(resourceInventoryResourceValue);
            }
        }

        public void Add(ResourceInventory resourceInventory)
        {
            Add(resourceInventory.resourceValues);
        }

        public void Add(IList<ResourceValue> values)
        {
            foreach (var value in values)
            {
                Add(value);
            }
        }

        /// <summary>
        /// Adds to the balance: 10 gold plus 5 gold gives 15. Values without data are ignored.
        /// </summary>
        public void Add(ResourceValue resourceValue)
        {
            if (resourceValue.resourceData == null)
            {
                return;
            }
            var addResourceValue = resourceValues.FirstOrDefault(x =>
                x.resourceData != null && resourceValue.resourceData != null &&
                x.resourceData.resourceType == resourceValue.resourceData.resourceType);
            if (addResourceValue != null)
            {
                addResourceValue.value+=resourceValue.value;
            }
            else
            {
                if(resourceValue.resourceData!=null)resourceValues.Add(new ResourceValue(resourceValue));
            }
        }

        public void Remove(ResourceInventory resourceInventory)
        {
            Remove(resourceInventory.resourceValues);
        }

        public void Remove(IList<ResourceValue> values)
        {
            foreach (var value in values)
            {
                Remove(value);
            }
        }

        /// <summary>
        /// No lower bound: 50 gold minus 80 gives -30, and removing 5 of an absent wood adds an
        /// entry of -5.
        /// </summary>
        public void Remove(ResourceValue resourceValue)
        {
            var removeResourceValue = resourceValues.FirstOrDefault(x => x.resourceData.resourceType==resourceValue.resourceData.resourceType);
            if (removeResourceValue != null)
            {
                removeResourceValue.value -= resourceValue.value;
            }
            else
            {
                resourceValues.Add(new ResourceValue(-resourceValue.value, resourceValue.resourceData));
            }
        }

        public void Buy(ResourceContainer resourceInventory)
        {
            foreach (var resourceValue in resourceInventory)
            {
                Remove(resourceValue);
            }
        }
        
        public void Buy(IList<ResourceValue> cost)
        {
            foreach (var resourceValue in cost)
            {
                Remove(resourceValue);
            }
        }

        /// <summary>
        /// True for an empty cost; false as soon as one type is missing or short.
        /// </summary>
        public bool CanBuy(IList<ResourceValue> cost)
        {
            foreach (var resourceCost in cost)
            {
                var resourceValue = this[resourceCost.resourceData.resourceType];
                if(resourceValue==null || resourceValue.value<resourceCost.value)return false;
            }
            return true;
        }

        public bool CanBuy(ResourceContainer resourceCost)
        {
            foreach (var cost in resourceCost)
            {
                var resourceValue = this[cost.resourceData.resourceType];
                if(resourceValue==null || resourceValue.value<cost.value)return false;
            }
            return true;
        }
    }
}
