/*
 * Serializable set of animation clips for a battle unit, with one clip per facing direction (east
 * and west) for each of the idle, move, hit and death states.
 */
using System;
using UnityEngine;

namespace Game.Battle.BattleUnits.Data
{
    [Serializable]
    public class BattleUnitAnimations
    {
        #region fields
        public AnimationClip idleEast;
        public AnimationClip idleWest;
        public AnimationClip moveEast;
        public AnimationClip moveWest;
        public AnimationClip hitEast;
        public AnimationClip hitWest;
        public AnimationClip deathEast;
        public AnimationClip deathWest;
        #endregion
    }
}
