/*
 * Casts a buff prefab onto units. With a target hex it buffs the units on the spell's target
 * nodes; without one it scans every hex of the battlefield grid and buffs those that CanCastOn
 * accepts.
 */
using Game.Battle;
using Game.HexGrids;
using UnityEngine;

namespace Testowe.Spele;

[CreateAssetMenu(fileName = "BuffSpell", menuName = "ScriptableObjects/Spells/BuffSpell")]
public class BuffSpell : Prefabs.Spells.Scripts.Spell
{
    [SerializeField] private GameObject buff;

    public override void Cast(SpellCaster spellCaster, HexNode hex)
    {
        OnCast();
        if (hex != null)
        {
            foreach (var node in GetTargetNodes(spellCaster, hex))
            {
                CastOnHex(node);
            }
        }
        else
        {
            foreach (var node in MonoBehaviourSingleton<Battlefield>.Instance.hexGrid.hexes.Values)
            {
                if (CanCastOn(spellCaster, node))
                {
                    CastOnHex(node);
                }
            }
        }
    }

    public void CastOnHex(HexNode hex)
    {
        // Hexes without a unit are skipped, with no effect spawned. Otherwise the unit is recorded
        // through CastedOn, the optional effect plays at the hex, and a new buff instance is bound
        // to the unit.
        var unit = hex.battleUnit;
        if (unit != null)
        {
            CastedOn(unit.gameObject);
            if (effectPrefab != null)
            {
                var effect = Instantiate(effectPrefab);
                effect.transform.position = hex.transform.position;
            }
            var buffOnCreatureObject = Instantiate(buff);
            var buffOnCreature = buffOnCreatureObject.GetComponent<Buff>();
            buffOnCreature.Init(unit);
        }
    }
            
}
