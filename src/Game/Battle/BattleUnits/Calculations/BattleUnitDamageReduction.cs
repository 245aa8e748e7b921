/*
 * Computes a unit's defence in battle: armor, block chance and damage reduction. The constructor
 * sorts the modifiers by Chance. Those that always apply widen fixed min/max base ranges once; the
 * rest are stored and rolled again on every later call. The Get methods then either give preview
 * bounds with no randomness or roll which stored modifiers apply and pick a uniform value in the
 * shifted range. IsBlock turns a rolled block chance into a yes or no, and the two Extra classes
 * only carry modifier values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Battle.BattleUnits.Modifiers;
using UnityEngine;

namespace Game.Battle.BattleUnits.Calculations
{
    public class ExtraBattleUnitDamage
    {
        public float Chance { get; set; }
        public float Damage { get; set; }
        public float CriticalChance { get; set; }
        public float CriticalDamage { get; set; }
        public float ArmorPenetration { get; set; }
    }

    /// <summary>
    /// Defence of one unit: modifiers with Chance at least 1 are folded into the base ranges, the
    /// rest are rolled per attack.
    /// </summary>
    public class BattleUnitDamageReduction
    {
        /// <summary>
        /// Each range keeps min &lt;= max: min starts equal to max and only drops, max only rises,
        /// and both end clamped at 0, so Random.Range always gets its bounds in order.
        /// </summary>
        private MinMaxValue _baseArmor;
        private MinMaxValue _baseBlockChance;
        private MinMaxValue _baseDamageReduction;

        /// <summary>
        /// Holds only modifiers with Chance below 1; each is rolled again by every Get call that
        /// sums it.
        /// </summary>
        private List<ExtraBattleUnitDamageReduction> _extraBattleUnitDamageReductions;

        public BattleUnitDamageReduction(float baseArmor, float baseBlockChance,
            List<ExtraBattleUnitDamageReduction> extraBattleUnitDamageReductions)
        {
            // A negative base is clamped before any modifier is added, so a base armor of -3
            // starts the range at [0, 0], not [-3, -3].
            _baseArmor.min = Mathf.Max(0, baseArmor);
            _baseArmor.max = Mathf.Max(0, baseArmor);
            _baseBlockChance.min = Mathf.Max(0, baseBlockChance);
            _baseBlockChance.max = Mathf.Max(0, baseBlockChance);
            // Damage reduction has no base value of its own, so its range comes only from
            // modifiers with Chance of 1 or more.
            _baseDamageReduction.min = 0;
            _baseDamageReduction.max = 0;

            // Certain modifiers widen the base ranges: negative values lower the min, others raise
            // the max.
            foreach (var extraBattleUnitDamageReduction in extraBattleUnitDamageReductions.Where(x => x.Chance >= 1))
            {
                // Example: base armor 5 with certain modifiers of -2 and +3 gives the range [3,
                // 8]; a value of exactly 0 takes the max branch and changes nothing.
                SetBaseArmor(extraBattleUnitDamageReduction);
                SetBlockChance(extraBattleUnitDamageReduction);
                SetDamageReduction(extraBattleUnitDamageReduction);
            }

            // Only uncertain modifiers are kept for per-attack rolls and preview bounds, so
            // certain ones are not counted twice.
            _extraBattleUnitDamageReductions = extraBattleUnitDamageReductions.Where(x => x.Chance < 1)
                .ToList();

            // ensure negative numbers don't mess up further calculations
            _baseArmor.min = Mathf.Max(0, _baseArmor.min);
            _baseArmor.max = Mathf.Max(0, _baseArmor.max);
            _baseBlockChance.min = Mathf.Max(0, _baseBlockChance.min);
            _baseBlockChance.max = Mathf.Max(0, _baseBlockChance.max);
            _baseDamageReduction.min = Mathf.Max(0, _baseDamageReduction.min);
            _baseDamageReduction.max = Mathf.Max(0, _baseDamageReduction.max);
        }


        public float GetMinPossibleArmor()
        {
            // Preview lower bound assumes every negative uncertain modifier triggers and no
            // positive one does.
            var min = _baseArmor.min + _extraBattleUnitDamageReductions.Where(x => x.Armor < 0).Sum(x => x.Armor);
            return Mathf.Max(0, min);
        }

        /// <summary>
        /// Upper bound as if every positive uncertain modifier triggered and no negative one did;
        /// with the range [3, 8] and uncertain modifiers +4 and -1 this gives 12, and
        /// GetMinPossibleArmor gives 2.
        /// </summary>
        public float GetMaxPossibleArmor()
        {
            var max = _baseArmor.max + _extraBattleUnitDamageReductions.Where(x => x.Armor > 0).Sum(x => x.Armor);
            return Mathf.Max(0, max);
        }

        /// <summary>
        /// Like the armor bounds these use no randomness, and they bracket every value
        /// GetDamageReduction can roll. Block chance has no such preview bounds.
        /// </summary>
        public float GetMinDamageReduction()
        {
            var min = _baseDamageReduction.min +
                      _extraBattleUnitDamageReductions.Where(x => x.DamageReduction < 0)
                          .Sum(x => x.DamageReduction);
            return Mathf.Max(0, min);
        }

        public float GetMaxDamageReduction()
        {
            var max = _baseDamageReduction.max +
                      _extraBattleUnitDamageReductions.Where(x => x.DamageReduction > 0)
                          .Sum(x => x.DamageReduction);
            return Mathf.Max(0, max);
        }

        /// <summary>
        /// Triggered uncertain modifiers shift both ends of the base range by the same total,
        /// positive and negative alike, and then each end is clamped at 0; for example, [3, 8] with
        /// a triggered -4 gives [0, 4].
        /// </summary>
        public float GetArmor()
        {
            // Every call rolls each modifier's Chance afresh, and the armor, block and
            // damage-reduction getters roll separately, so in one attack a modifier can count for
            // armor and not for damage reduction.
            var armor = _extraBattleUnitDamageReductions.Where(x => HasChance(x.Chance)).Sum(x => x.Armor);
            var armorMin = Mathf.Max(0, _baseArmor.min + armor);
            var armorMax = Mathf.Max(0, _baseArmor.max + armor);
            // With equal min and max the roll returns that value; otherwise it is uniform between
            // them.
            return UnityEngine.Random.Range(armorMin, armorMax);
        }

        /// <summary>
        /// The rolled value can exceed 1, and IsBlock then always blocks, because HasChance passes
        /// for any chance of 1 or more.
        /// </summary>
        public float GetBlockChance()
        {
            var blockChance = _extraBattleUnitDamageReductions.Where(x => HasChance(x.Chance))
                .Sum(x => x.BlockChance);
            var blockChanceMin = Mathf.Max(0, _baseBlockChance.min + blockChance);
            var blockChanceMax = Mathf.Max(0, _baseBlockChance.max + blockChance);
            return UnityEngine.Random.Range(blockChanceMin, blockChanceMax);
        }

        public float GetDamageReduction()
        {
            var damageReduction = _extraBattleUnitDamageReductions.Where(x => HasChance(x.Chance))
                .Sum(x => x.DamageReduction);
            var damageReductionMin = Mathf.Max(0, _baseDamageReduction.min + damageReduction);
            var damageReductionMax = Mathf.Max(0, _baseDamageReduction.max + damageReduction);
            return UnityEngine.Random.Range(damageReductionMin, damageReductionMax);
        }

        public bool IsBlock()
        {
            // Rolls twice: first the block chance itself, then whether that chance hits.
            return HasChance(GetBlockChance());
        }

        private bool HasChance(float chance)
        {
            // A chance of 1 or more always passes; 0 passes only when the roll returns exactly 0.
            return chance >= UnityEngine.Random.Range(0f, 1f);
        }

        /// <summary>
        /// Called only from the constructor, for modifiers with Chance of 1 or more; it adds into
        /// the range rather than replacing it, so several modifiers stack.
        /// </summary>
        private void SetBaseArmor(ExtraBattleUnitDamageReduction extraBattleUnitDamageReduction)
        {
            if (extraBattleUnitDamageReduction.Armor < 0)
            {
                _baseArmor.min += extraBattleUnitDamageReduction.Armor;
            }
            else
            {
                _baseArmor.max += extraBattleUnitDamageReduction.Armor;
            }
        }

        private void SetBlockChance(ExtraBattleUnitDamageReduction extraBattleUnitDamageReduction)
        {
            if (extraBattleUnitDamageReduction.BlockChance < 0)
            {
                _baseBlockChance.min += extraBattleUnitDamageReduction.BlockChance;
            }
            else
            {
                _baseBlockChance.max += extraBattleUnitDamageReduction.BlockChance;
            }
        }

        private void SetDamageReduction(ExtraBattleUnitDamageReduction extraBattleUnitDamageReduction)
        {
            if (extraBattleUnitDamageReduction.DamageReduction < 0)
            {
                _baseDamageReduction.min += extraBattleUnitDamageReduction.DamageReduction;
            }
            else
            {
                _baseDamageReduction.max += extraBattleUnitDamageReduction.DamageReduction;
            }
        }
    }

    /// <summary>
    /// A Chance of exactly 1 already counts as certain and is folded into the base ranges; 0.99
    /// leaves the modifier to the per-call rolls.
    /// </summary>
    public class ExtraBattleUnitDamageReduction
    {
        public float Chance { get; set; }
        public float BlockChance { get; set; }
        public float Armor { get; set; }
        public float DamageReduction { get; set; }
    }
}
