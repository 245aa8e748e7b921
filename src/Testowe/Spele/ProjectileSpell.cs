/*
 * Fires one or more projectile prefabs at hexes. A given hex with at most one projectile gets a
 * direct shot. Otherwise a coroutine builds a queue of random hexes from the spell's range and
 * spawns one projectile per entry, waiting between them. SpawnOnHex chooses the start position and
 * hands damage and target to the projectile.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Battle.BattleUnits;
using Game.Battle.BattleUnits.Spells;
using Game.HexGrids;
using MEC;
using Random = UnityEngine.Random;

namespace Testowe.Spele;
using UnityEngine;
using Prefabs.Spells.Scripts;

[CreateAssetMenu(fileName = "ProjectileSpell", menuName = "ScriptableObjects/Spells/ProjectileSpell")]
public class ProjectileSpell : Spell
{
    [SerializeField] private int projectilesToSpawn = 1;
    [SerializeField] private float delayBetweenProjectiles = 0.3f;
    [SerializeField] private bool isUnitATarget;
    [SerializeField] private SpellProjectile spellProjectilePrefab;
    [SerializeField] private bool setSpawnPos = true;
    [SerializeField] private bool projectileInLine;
    [SerializeField] private bool randomHexUnitRequired;

    public override void Cast(SpellCaster spellCaster, HexNode hex)
    {
        // A null hex, or more than one projectile, takes the queued and delayed path instead of a
        // direct shot.
        if (hex != null && projectilesToSpawn <= 1)
        {
            SpawnOnHex(spellCaster, hex);
        }
        else
        {
            Timing.RunCoroutine(Spawn(spellCaster, hex));
        }
    }

    public IEnumerator<float> Spawn(SpellCaster spellCaster, HexNode hex)
    {
        var hexQueue = GetHexQueue(spellCaster, hex);
        if (hexQueue != null)
        {
            if (!hexQueue.Any())
            {
                yield break;
            }

            foreach (var node in hexQueue)
            {
                SpawnOnHex(spellCaster, node);
                yield return Timing.WaitForSeconds(delayBetweenProjectiles);
            }
        }
    }

    public List<HexNode> GetHexQueue(SpellCaster spellCaster, HexNode hex)
    {
        List<HexNode> hexQueue = new List<HexNode>();
        var nodesInRange = GetNodesInRange(hex);
        // With randomHexUnitRequired, only hexes holding a unit the caster may target remain
        // candidates, so queued projectiles aim only at such units.
        if (randomHexUnitRequired)
        {
            nodesInRange = nodesInRange.Where(x =>
                x.battleUnit != null
                && CanCastOn(x.battleUnit, spellCaster)).ToList();
        }
        if (nodesInRange.Count <= 0)
        {
            return hexQueue;
        }
        // Picks with replacement. Random.Range with int bounds excludes the upper bound, so with 3
        // candidates and projectilesToSpawn 4 each pick is index 0 to 2, and a hex may appear
        // several times.
        for (int i = 0; i < projectilesToSpawn; i++)
        {
            hexQueue.Add(nodesInRange[Random.Range(0, nodesInRange.Count)]);
        }

        return hexQueue;
    }

    public void SpawnOnHex(SpellCaster spellCaster, HexNode hex)
    {
        // Unit-targeting spells skip hexes that are empty by the time the projectile is spawned.
        if (hex.battleUnit == null && isUnitATarget)
        {
            return;
        }

        if (effectPrefab != null)
        {
            var effect = Instantiate(effectPrefab);
            effect.transform.position = spellCaster.transform.position;
        }
        var projectile = Instantiate(spellProjectilePrefab);
        var startPos = MonoBehaviourSingleton<Game.Battle.BattleManager>.Instance.current.transform.position;
        // In-line mode keeps the target's row, meaning hexes whose y exactly matches the target's.
        // It starts from the hex in that row nearest the current unit's x and then retargets to
        // the hex farthest from that start, so the projectile crosses the whole row.
        if (projectileInLine)
        {
            var closestNodeToStart = MonoBehaviourSingleton<Game.Battle.BattleManager>.Instance.battlefield.hexGrid.hexes.Values.Where(x => 
                Mathf.Abs(x.transform.position.y - hex.transform.position.y) <= float.Epsilon).OrderBy(x => Mathf.Abs(startPos.x - x.transform.position.x)).FirstOrDefault();
            if (closestNodeToStart != null)
            {
                startPos = closestNodeToStart.transform.position;
            }

            var closestNodeToEnd = MonoBehaviourSingleton<Game.Battle.BattleManager>.Instance.battlefield.hexGrid.hexes.Values.Where(x => 
                Mathf.Abs(x.transform.position.y - hex.transform.position.y) <= float.Epsilon).OrderByDescending(x => Mathf.Abs(startPos.x - x.transform.position.x)).FirstOrDefault();
            if (closestNodeToEnd != null)
            {
                hex = closestNodeToEnd;
            }
        }
        
        if (!setSpawnPos)
        {
            startPos = hex.transform.position;
        }
        projectile.Attack(spellCaster, hex, startPos, GetDamage(spellCaster), projectileInLine);
    }
}
