/*
 * Battle spell that heals units, in range of a target hex or across the whole battlefield. The
 * amount is computed once per cast from a flat value plus the caster's spell power. It is then
 * applied to each chosen hex's unit, with an optional effect spawned there.
 */
using Game.Battle;
using Game.HexGrids;
using Game.World.GameObjectStatistics;
using Testowe.Spele;
using UnityEngine;

namespace Prefabs.Spells.Scripts
{
    [CreateAssetMenu(fileName = "HealSpell", menuName = "ScriptableObjects/Spells/HealSpell")]
    public class HealSpell : Spell
    {
        [SerializeField] private float healValue;

        /// <summary>
        /// Heal is healValue + spellPowerRatio × SpellPower, with a missing stat counting as 0. For
        /// example, 20 + 0.5 × 10 = 25.
        /// </summary>
        public float GetHeal(SpellCaster spellCaster)
        {
            var spellPower = spellCaster.Hero.statistics[StatisticsType.SpellPower]?.value ?? 0f;
            return healValue + (spellPowerRatio * spellPower);
        }

        public override void Cast(SpellCaster spellCaster, HexNode hex)
        {
            // Resets the cast-on list before any CastedOn call in CastOnHex.
            OnCast();
            var heal = GetHeal(spellCaster);
            if (hex != null)
            {
                foreach (var targetNode in GetTargetNodes(spellCaster, hex))
                {
                    CastOnHex(heal, targetNode);
                }
            }
            else
            {
                foreach (HexNode node in Battlefield.Instance.hexGrid.hexes.Values)
                {
                    if (CanCastOn(spellCaster, node))
                    {
                        CastOnHex(heal, node);
                    }
                }
            }
        }

        /// <summary>
        /// Does no eligibility check itself. Both paths in Cast filter hexes before calling it.
        /// </summary>
        public void CastOnHex(float heal, HexNode hex)
        {
            var battleUnit = hex.battleUnit;
            if (battleUnit != null)
            {
                CastedOn(hex.battleUnit.gameObject);
                if (effectPrefab != null)
                {
                    Instantiate(effectPrefab).transform.position = hex.transform.position;
                }

                battleUnit.Heal(heal);
            }
        }
    }
}
