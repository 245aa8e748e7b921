/*
 * Amount of one resource, tied to its ResourceData. The copy constructor copies all three fields,
 * so inventories can store copies that are not shared with the caller.
 */
using System;
using UnityEngine;

namespace Game.World.Items.Resources
{
    [System.Serializable]
    public class ResourceValue: IEquatable<ResourceValue>
    {
        /// <summary>
        /// Float, so division and rounding on it follow float rules.
        /// </summary>
        public float value;
        public bool isTradeRate = false;
        
        [HideInInspector]
        public ResourceData resourceData;

        public ResourceValue()
        {
            
        }

        public ResourceValue(ResourceValue resourceValue):this(resourceValue.value,resourceValue.resourceData,resourceValue.isTradeRate)
        {
            
        }

        public ResourceValue(float value, ResourceData resourceData,bool isTradeRate=false)
        {
            this.value = value;
            this.isTradeRate = isTradeRate;
            this.resourceData = resourceData;
        }

        public ResourceValue(ResourceData resourceData) : this(0,resourceData)
        {
        }

        /// <summary>
        /// Equal only when both sides have data, share a type and hold the same amount; isTradeRate
        /// is not compared. A value with no data is not equal even to itself.
        /// </summary>
        public bool Equals(ResourceValue other)
        {
            if (resourceData == null || other.resourceData == null) return false;
            return resourceData.resourceType == other.resourceData.resourceType &&
                   value == other.value;
        }
    }
}
