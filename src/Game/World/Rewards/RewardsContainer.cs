/*
 * Draws a random subset of rewards once and caches it. The Rewards getter shuffles each list by
 * ordering on fresh GUIDs, then takes the configured number of experience, resource and artifact
 * rewards in that order. Later reads return the cached list.
 */
using Sirenix.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Game.World.Rewards
{
    [Serializable]
    public class RewardsContainer
    {
        List<BaseReward> _rewards;
        /// <summary>
        /// Lists every configured reward without random selection, in experience, resource,
        /// artifact order; AppendWith comes from Sirenix.Utilities.
        /// </summary>
        private List<BaseReward> rewards =>
            expRewards.Select(x => (BaseReward)x)
                .AppendWith(resourceRewards.Select(x => (BaseReward)x))
                .AppendWith(artifactRewards.Select(x => (BaseReward)x)).ToList();
        public int takeExpRewards;
        public int takeResourceRewards;
        public int takeArtifactRewards;
        public List<ExpReward> expRewards;
        public List<ResourceReward> resourceRewards;
        public List<ArtifactReward> artifactRewards;

        public List<BaseReward> Rewards
        {
            get
            {
                // An empty cache redraws on each read, so all take counts set to zero give a fresh
                // empty draw every time. Take caps at the list size: takeExpRewards 5 over 2
                // rewards yields 2.
                if (_rewards == null || _rewards.Count == 0)
                {
                    _rewards = new List<BaseReward>();

                    _rewards.AddRange(expRewards.Select(x => (BaseReward)x).OrderBy(x => Guid.NewGuid()).Take(takeExpRewards));
                    _rewards.AddRange(resourceRewards.Select(x => (BaseReward)x).OrderBy(x => Guid.NewGuid()).Take(takeResourceRewards));
                    _rewards.AddRange(artifactRewards.Select(x => (BaseReward)x).OrderBy(x => Guid.NewGuid()).Take(takeArtifactRewards));
                }

                return _rewards;
            }
        }
    }
}
