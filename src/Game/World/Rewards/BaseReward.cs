/*
 * Common shape for rewards: a display name, sprite and count, with a count of 1 unless overridden,
 * plus the step that applies the reward to a unit.
 */
using Game.World.Players.Units;
using System;
using UnityEngine;

namespace Game.World.Rewards
{
    [Serializable]
    public abstract class BaseReward
    {
        public string rewardDescription;
        public abstract string rewardName { get; }
        public abstract Sprite sprite { get; }
        public virtual float count { get; } = 1;
        public abstract void AddToUnit(Unit unit);
    }
}
