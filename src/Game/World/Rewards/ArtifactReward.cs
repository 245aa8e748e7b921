/*
 * A reward that puts one artifact into the unit's inventory. Its name and icon come from the
 * artifact data, falling back to "Not selected" and no icon when none is set.
 */
using Game.World.Items.Artifacts;
using Game.World.Players.Units;
using System;
using UnityEngine;

namespace Game.World.Rewards
{
    [Serializable]
    public class ArtifactReward : BaseReward
    {
        public ArtifactData artifactData;
        public override string rewardName => artifactData == null ? "Not selected" : artifactData.artifactName;
        public override Sprite sprite => artifactData == null ? null : artifactData.icon;

        public override void AddToUnit(Unit unit)
        {
            unit.inventory.Add(artifactData);
        }
    }
}
