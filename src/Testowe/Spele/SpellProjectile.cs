/*
 * Moves one spell projectile and applies its damage. The public Attack places it and starts
 * _MoveTo, which steps toward the target each frame and calls the private Attack on arrival. A
 * trigger hit on the target, or on any hex or unit when attackAnyTargetOnCollision is set, also
 * calls it. The private Attack starts DealDamage, which after a delay damages units within
 * tilesRange of the hit hex. _hits stops a unit being damaged twice by one projectile, and
 * isHandlingAttack, set by Destroy, blocks later attacks while the hit clip plays.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Battle.BattleUnits;
using Game.HexGrids;
using MEC;
using DradariaSettings;

namespace Testowe.Spele;
using System;
using UnityEngine;
using Prefabs.Spells.Scripts;

[RequireComponent(typeof (Collider2D))]
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(AudioSource))]
public class SpellProjectile : MonoBehaviour
{
    private static readonly int AnimatorHit = Animator.StringToHash("Hit");
    private Animator _animator;
    private CoroutineHandle _coroutineHandle;
    [SerializeField] private float speed;
    [SerializeField] private AnimationClip idleClip;
    [SerializeField] private AnimationClip hitClip;
    [SerializeField] private AudioClip idleAudioClip;
    [SerializeField] private AudioClip hitAudioClip;
    [SerializeField] private bool destroyOnCollisionWithTarget = true;
    [SerializeField] private string projectileName;
    public bool destroyOnCollision;
    private float _damage;
    [SerializeField] private float minDistanceToTarget;
    [SerializeField] private bool isUnitATarget;
    [SerializeField] private float delayToDealDmg;
    [SerializeField] private int tilesRange;
    [SerializeField] private bool friendlyFire;
    [SerializeField] private Vector3 startOffset;
    [SerializeField] private Vector3 endOffset;
    [SerializeField] private bool attackAnyTargetOnCollision = false;
    private GameObject _target;
    private List<int> _hits;
    private SpellCaster _spellCaster;
    private bool isHandlingAttack;
    private float battleSpeed = 1;

    public bool IsUnitATarget => isUnitATarget;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        var audioSource = GetComponent<AudioSource>();
        audioSource.clip = idleAudioClip;
        audioSource.loop = true;
        audioSource.Play();
        battleSpeed = SettingsManager.Settings.battleSpeed;
        
        // A per-instance override controller swaps in the serialized clips for those named Idle
        // and Hit without changing the shared controller asset.
        var overrideController = new AnimatorOverrideController(_animator.runtimeAnimatorController);
        overrideController["Idle"] = this.idleClip;
        overrideController["Hit"] = hitClip;
        _animator.runtimeAnimatorController = overrideController;
    }

    public void Attack(SpellCaster spellCaster, HexNode hexNode, Vector3 startPos, float damageToDeal, bool projectileInLine)
    {
        _hits = new List<int>();
        _spellCaster = spellCaster;
        _damage = damageToDeal;
        // In-line targets share the start's row, so the normalized direction's x is 1 or -1. This
        // flips the offsets' x for leftward shots; for example, startOffset.x 0.5 becomes -0.5.
        if (projectileInLine)
        {
            var direction = (hexNode.transform.position - startPos).normalized;
            startOffset.x *= direction.x;
            endOffset.x *= direction.x;
        }
        transform.position = startPos + startOffset;
        if (!isUnitATarget)
        {
            _target = hexNode.gameObject;
        }
        else
        {
            _target = hexNode.battleUnit != null ? hexNode.battleUnit.gameObject : null;
            // A unit-targeting projectile aimed at an empty hex returns before moving. With
            // _target null, OnTriggerEnter2D ignores every collision.
            if (_target == null)
            {
                return;
            }
        }
        _coroutineHandle = Timing.RunCoroutine(_MoveTo(hexNode));
    }

    private IEnumerator<float> _MoveTo(HexNode hexNode)
    {
        // The target position is captured once, so a unit that moves after launch is not followed.
        var targetPos = _target.transform.position + endOffset;
        var pos = transform.position;
        var prevDistance = Vector3.Distance(pos, targetPos);
        while (true)
        {
            pos = transform.position;
            targetPos.z = pos.z;
            var dir = (targetPos - pos).normalized;
            float radians = Mathf.Atan2(dir.y, dir.x);
            float angleDeg = radians * Mathf.Rad2Deg;
            // For leftward motion it sets a 180-degree x rotation and negates the z angle, so the
            // sprite still points along dir.
            transform.rotation = Quaternion.Euler(new Vector3(dir.x >= 0 ? 0 : 180, 0, dir.x >= 0 ? angleDeg : -angleDeg));
            var nextPos = pos + (dir * (speed * SettingsManager.Settings.battleSpeed * Time.deltaTime));
            var distance = Vector3.Distance(nextPos, targetPos);
            // Arrival is detected when the next step would end farther away (an overshoot) or
            // within minDistanceToTarget. For example, with 0.2 left and a 0.5 step, the next
            // distance of 0.3 exceeds 0.2, so the projectile snaps onto the target.
            if (prevDistance < distance || minDistanceToTarget >= (distance))
            {
                transform.position = targetPos;
                break;
            }
            transform.position = nextPos;
            prevDistance = Vector3.Distance(nextPos, targetPos);
            yield return Timing.WaitForOneFrame;
        }
        transform.position = targetPos;
        // After the snap this distance is 0, so the check passes for any non-negative
        // minDistanceToTarget. If the private Attack did not destroy the projectile, Destroy is
        // called here.
        if (Vector2.Distance(targetPos, transform.position) <= minDistanceToTarget)
        {
            Attack(hexNode.gameObject, true);
            if (!destroyOnCollisionWithTarget)
            {
                Destroy();
            }
        }
    }

    private IEnumerator<float> DealDamage(SpellCaster spellCaster, HexNode hexNode)
    {
        yield return Timing.WaitForSeconds(delayToDealDmg);
        // Targets are units on the hit hex and on hexes within tilesRange. friendlyFire includes
        // allies; otherwise only units that the caster's unit counts as enemies are included.
        foreach (var unit in hexNode.hexGrid.GetInRange(hexNode.hexCoordinates, tilesRange).Where(x =>
                    x.battleUnit != null
                    && (friendlyFire || _spellCaster.BattleUnit.IsEnemyTo(x.battleUnit))).Select(x => x.battleUnit).ToList())
        {
            // A unit already in _hits is skipped, so overlapping hits from one projectile, such as
            // a collision and an arrival, damage it once.
            if (!_hits.Contains(unit.gameObject.GetInstanceID()))
            {
                _hits.Add(unit.gameObject.GetInstanceID());
                if (spellCaster.Hero.Player.IsValidForAchievements)
                {
                    MonoBehaviourSingleton<Steamworks.NET.SteamAchievementsManager>.Instance.DealDamage(_damage);
                }
                unit.TakeDamage(_damage);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (_target == null)
        {
            return;
        }

        if (attackAnyTargetOnCollision)
        {
            var hexNode = other.gameObject.GetComponent<HexNode>();
            if (hexNode == null)
            {
                var unit = other.gameObject.GetComponent<BattleUnit>();
                if (unit != null)
                {
                    hexNode = unit.HexNode;
                }
            }

            if (hexNode != null)
            {
                Attack(hexNode.gameObject, false);
            }
        }
        // With attackAnyTargetOnCollision, touching the target may call Attack twice. The second
        // call is stopped by isHandlingAttack when Destroy ran, and by _hits otherwise.
        if (other.gameObject.GetInstanceID() == _target.gameObject.GetInstanceID())
        {
            Attack(other.gameObject, false);
        }
    }

    private void Attack(GameObject targetGameObject, bool destroy)
    {
        // Set by Destroy, this flag makes every later collision a no-op while the hit clip plays.
        if (isHandlingAttack)
        {
            return;
        }
        var hexNode = targetGameObject.GetComponent<HexNode>();
        if (hexNode == null)
        {
            hexNode = targetGameObject.GetComponent<BattleUnit>()?.HexNode;
        }
        if (hexNode != null)
        {
            Timing.RunCoroutine(DealDamage(_spellCaster, hexNode));
        }
        if (destroyOnCollisionWithTarget)
        {
            Destroy();
        }
    }

    public void Destroy()
    {
        var audioSource = GetComponent<AudioSource>();
        audioSource.clip = null;
        audioSource.loop = false;
        audioSource.PlayOneShot(hitAudioClip);
        isHandlingAttack = true;
        // Stopping the move coroutine holds the projectile in place. The object is destroyed after
        // hitClip.length seconds, or at once when there is no hit clip.
        Timing.KillCoroutines(_coroutineHandle);
        if (hitClip == null)
        {
            Destroy(gameObject);
            return;
        }
        _animator.SetTrigger(AnimatorHit);
        Destroy(gameObject, hitClip.length);
    }
}
