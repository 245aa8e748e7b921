/*
 * Shared serialized attack data: icon, name, description, east and west animations, sound, and a
 * damage scale that defaults to 1.
 */
using System;
using UnityEngine;

namespace Game.Battle.BattleUnits.Attacks
{
    [Serializable]
    public abstract class BaseAttack
    {
        public Sprite icon;
        public string attackName;
        public string description;
        public AnimationClip attackEast;
        public AnimationClip attackWest;
        public AudioClip audio;
        public float dmgScale = 1f;
    }
}
