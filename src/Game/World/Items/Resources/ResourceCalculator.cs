/*
 * Cost helpers over resource lists: scaling a per-unit cost and finding how many units the
 * available resources can pay for.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.World.Items.Resources
{
    public static class ResourceCalculator
    {
    
        /// <summary>
        /// Returns new ResourceValues, so the input is left untouched; for example, 3 wood per unit
        /// for 4 units gives 12 wood.
        /// </summary>
        public static List<ResourceValue> GetCost(IEnumerable<ResourceValue> unitCost, int units)
        {
            return unitCost.Select(resourceValue => new ResourceValue(resourceValue.value * units, resourceValue.resourceData)).ToList();
        }

        /// <summary>
        /// Returns maxItems when the cost is null or empty, and 0 when any needed resource type is
        /// absent. Otherwise it takes the smallest affordable count across all types, capped by
        /// maxItems when that is -1 or above. Example: a cost of 100 gold and 5 wood against 350
        /// gold and 12 wood gives min(3, 2) = 2; with maxItems 1 the result is 1.
        /// </summary>
        public static int GetCount(IEnumerable<ResourceValue> cost,IEnumerable<ResourceValue> available,int maxItems=-1)
        {
            if (cost == null || !cost.Any()) return maxItems;
            var maxUnits = int.MaxValue;
            foreach (var resourceValue in cost)
            {
                var hasResource = available.FirstOrDefault(x => x.resourceData.resourceType == resourceValue.resourceData.resourceType);
                if (hasResource != null)
                {
                    var max = GetMax(resourceValue,hasResource);
                    if (max == 0)
                    {
                        return 0;
                    } else if (max < maxUnits)
                    {
                        maxUnits = max;
                    }
                }
                else
                {
                    return 0;
                }
            }
            if (maxItems > -1)
            {
                maxUnits = Mathf.Min(maxItems, maxUnits);
            }

            return maxUnits;
        }
        
        /// <summary>
        /// Values are floats, so this floors a real quotient: 12 / 5 = 2.4 gives 2.
        /// </summary>
        public static int GetMax(ResourceValue cost, ResourceValue aviable)
        {
            return Mathf.FloorToInt(aviable.value / cost.value);
        }
    }
}
