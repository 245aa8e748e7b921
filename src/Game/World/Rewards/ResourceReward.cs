/*
 * Adds a resource amount to the inventory of the player who owns the receiving unit, not to the
 * unit itself. The name and icon read the resource data, with fallbacks when it is unset.
 */
using Game.World.Items.Resources;
using Game.World.Players.Units;
using System;
using UnityEngine;

namespace Game.World.Rewards
{
    [Serializable]
    public class ResourceReward : BaseReward
    {
        [SerializeField]
        public ResourceValue resourceValue;
        public override string rewardName => resourceValue == null || resourceValue.resourceData == null ? "Not selected" : resourceValue.resourceData.resourceName;
        public override Sprite sprite => resourceValue == null || resourceValue.resourceData == null || resourceValue.resourceData == null? null : resourceValue.resourceData.icon;

        public override void AddToUnit(Unit unit)
        {
            unit.Player.ResourceInventory.Add(resourceValue);
        }

        /// <summary>
        /// Unlike the name and sprite, count has no null check, so resourceValue must be set before
        /// count is read.
        /// </summary>
        public override float count => resourceValue.value;
    }
}
