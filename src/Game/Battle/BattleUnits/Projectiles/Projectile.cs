/*
 * Ranged attack projectile that flies toward a target battle unit and deals the shooter's damage
 * when it reaches it. Attack must be called after spawning; it stores the shooter, the target and
 * the data, starts the looping flight sound, and starts a MEC coroutine that steers toward the
 * target each frame. Damage is applied by the trigger callback, not the coroutine. When the
 * trigger fires for the intended target, the projectile stops flying, plays its hit sound and
 * animation, and asks the shooter to deal damage. It then destroys itself once the hit clip has
 * had time to play.
 */
using DradariaSettings;
using MEC;
using Sirenix.Utilities;
using UnityEngine;

namespace Game.Battle.BattleUnits.Projectiles
{
    [RequireComponent(typeof(SpriteRenderer))]
    [RequireComponent(typeof(Collider2D))]
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(AudioSource))]
    public class Projectile : MonoBehaviour
    {
        #region fields

        private BattleUnit source;
        private BattleUnit target;
        public ProjectileData projectileData;
        /// <summary>
        /// Hashing the trigger name once avoids a string lookup on every hit.
        /// </summary>
        private static readonly int AnimatorHit = Animator.StringToHash("OnHit");

        private Animator _animator;
        #endregion

        #region methods
        private void Awake()
        {
            // Cached so the hit handler does not look up the Animator again.
            _animator = GetComponent<Animator>();
        }


        public void Attack(BattleUnit source, BattleUnit target, ProjectileData projectileData)
        {
            this.source = source;
            this.target = target;
            this.projectileData = projectileData;
            var audSource = GetComponent<AudioSource>();
            audSource.clip = projectileData.idleAudioClip;
            audSource.loop = true;
            audSource.Play();
            // The handle is kept so the trigger handler can stop this flight coroutine.
            _coroutineHandle = Timing.RunCoroutine(_MoveTo());
        }

        private CoroutineHandle _coroutineHandle;

        private System.Collections.Generic.IEnumerator<float> _MoveTo()
        {
            var position = transform.position;
            // Distance from the previous frame; it is used to tell when a step would pass the
            // target.
            var prevDistance = Vector3.Distance(position, target.Position);
            while (true)
            {
                position = transform.position;
                var targetPosV = target.Position;
                // The projectile keeps its own z, so it moves only in the 2D plane even if the
                // target sits at another depth.
                targetPosV.z = position.z;
                var direction = (targetPosV - position).normalized;
                var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                // Rotates the sprite so it points along its flight direction.
                transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
                // The step scales with the global battle speed setting, so faster battle settings
                // also speed up projectiles.
                var newPos =
                    position + direction * projectileData.speed * SettingsManager.Settings.battleSpeed *
                    Time.deltaTime;
                // A step that ends farther away than the last position has passed the target. The
                // projectile then snaps onto it and the flight ends. Example: starting 1.0 away
                // with steps of 0.3, it reaches 0.7, 0.4 and 0.1; the next step would land 0.2
                // past, which is farther, so it snaps.
                if (prevDistance < Vector3.Distance(newPos, target.Position))
                {
                    transform.position = targetPosV;
                    yield break;
                }

                transform.position = newPos;

                prevDistance = Vector3.Distance(newPos, target.Position);

                // Waits one frame before the next step.
                yield return Timing.WaitForOneFrame;
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            var battleUnit = other.gameObject.GetComponent<BattleUnit>();
            if (battleUnit != null)
            {
                // Colliding with any other unit is ignored, so the projectile passes through it.
                if (battleUnit == target)
                {
                    var audSource = GetComponent<AudioSource>();
                    // Looping is switched off so the flight sound stops and only the hit sound
                    // plays.
                    audSource.clip = null;
                    audSource.loop = false;
                    audSource.PlayOneShot(projectileData.hitAudioClip);
                    Timing.KillCoroutines(_coroutineHandle);
                    _animator.SetTrigger(AnimatorHit);
                    source.DealDamage();
                    // The destroy is delayed by the hit clip's length so the hit animation can
                    // play out.
                    Destroy(gameObject, projectileData.hitClip.length);
                }
            }
        }

        #endregion
    }
}
