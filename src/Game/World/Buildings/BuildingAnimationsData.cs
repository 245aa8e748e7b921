/*
 * Clip set that Building.SetAnimations maps onto the Idle, ActionIdle, EmptyIdle and Disappear
 * override slots.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.World.Buildings
{
    [System.Serializable]
    public class BuildingAnimationsData
    {
        public AnimationClip idle;
        public List<AnimationClip> actionIdles;
        public AnimationClip emptyIdle;
        public AnimationClip disappear;
    }
}
