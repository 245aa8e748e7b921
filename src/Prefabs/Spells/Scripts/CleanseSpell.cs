/*
 * Battle spell that removes buffs from units. The removePositive and removeNegative flags choose
 * which kinds go. With a target hex, it affects one hex per eligible unit in range. Without one,
 * it scans every battlefield hex that passes the base CanCastOn check. Each cast starts with
 * OnCast, so the shared cast-on list blocks hitting the same unit twice. The effect prefab spawns
 * only where at least one matching buff was found.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Battle;
using Game.Battle.BattleUnits;
using Game.HexGrids;
using Testowe.Spele;
using UnityEngine;

namespace Prefabs.Spells.Scripts
{
    [CreateAssetMenu(fileName = "CleanseSpell", menuName = "ScriptableObjects/Spells/CleanseSpell")]
    public class CleanseSpell : Spell
    {
        public bool removeNegative;
        public bool removePositive;

        public override void Cast(SpellCaster spellCaster, HexNode hex)
        {
            // Resets the cast-on list. CastedOn below needs it to exist, and it lets the unit
            // check skip units already cleansed.
            OnCast();

            if (hex != null)
            {
                foreach (var targetNode in GetTargetNodes(spellCaster, hex))
                {
                    RemoveBuffs(spellCaster, targetNode);
                }
            }
            else
            {
                foreach (HexNode node in Battlefield.Instance.hexGrid.hexes.Values)
                {
                    if (CanCastOn(spellCaster, node))
                    {
                        RemoveBuffs(spellCaster, node);
                    }
                }
            }
        }

        private void RemoveBuffs(SpellCaster spellCaster, HexNode hex)
        {
            // Repeats the unit-level check (team, resistance, already hit), since the
            // whole-battlefield path reaches here through the hex-level check.
            if (hex != null && hex.battleUnit != null && CanCastOn(hex.battleUnit, spellCaster))
            {
                CastedOn(hex.battleUnit.gameObject);
                List<Buff> buffs = GetBuffs(hex);
                // Units with no matching buff get no effect, but they still count as cast on.
                if (buffs.Any())
                {
                    if (effectPrefab != null)
                    {
                        Instantiate(effectPrefab).transform.position = hex.transform.position;
                    }

                    foreach (var buff in buffs)
                    {
                        buff.Cleanse();
                    }
                }
            }
        }

        private List<Buff> GetBuffs(HexNode hexNode)
        {
            BattleUnit unit = hexNode.battleUnit;
            if (unit == null)
            {
                return new List<Buff>();
            }

            // Each buff is kept by its own polarity flag, so with both flags false nothing is
            // removed.
            return unit.GetComponentsInChildren<Buff>()
                .Where(x => (x.isPositive && removePositive) || (!x.isPositive && removeNegative)).ToList();
        }
    }
}
