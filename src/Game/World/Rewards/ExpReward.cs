/*
 * Grants its experience amount to the unit's hero, and a unit without a hero receives nothing. The
 * displayed count is the experience value, and the sprite is set in the inspector.
 */
using Game.World.Players.Units;
using System;
using UnityEngine;

namespace Game.World.Rewards
{
    [Serializable]
    public class ExpReward : BaseReward
    {
        [SerializeField]
        public float experience;
        [SerializeField]
        private Sprite experienceSprite;
        public override string rewardName => "Experience";
        public override Sprite sprite => experienceSprite;
        public override float count => experience;

        public override void AddToUnit(Unit unit)
        {
            if(unit.hero != null)
            {
                unit.hero.AddExperience(experience);
            }
        }
    }
}
