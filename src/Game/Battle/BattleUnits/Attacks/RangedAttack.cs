/*
 * A ranged attack adds projectile data and start offsets for east-facing and west-facing shots to
 * BaseAttack.
 */
using System;
using Game.Battle.BattleUnits.Projectiles;
using UnityEngine;

namespace Game.Battle.BattleUnits.Attacks
{
    [Serializable]
    public class RangedAttack : BaseAttack
    {
        public ProjectileData projectileData;

        public Vector3 eastStartOffset;
        public Vector3 westStartOffset;
    }
}
