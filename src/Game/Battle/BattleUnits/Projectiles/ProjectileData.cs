/*
 * Configuration asset for one projectile type: flight speed, idle and hit animations and sounds,
 * the prefab to spawn and a display name.
 */
using UnityEngine;

namespace Game.Battle.BattleUnits.Projectiles
{
    public class ProjectileData : ScriptableObject
    {
        #region fields

        /// <summary>
        /// Base units per second; Projectile multiplies it by the battle speed setting and the
        /// frame time.
        /// </summary>
        public float speed;
        public AnimationClip idleClip;
        public AnimationClip hitClip;
        public AudioClip idleAudioClip;
        public AudioClip hitAudioClip;
        public Projectile prefab;
        public string projectileName;

        #endregion
    }
}
