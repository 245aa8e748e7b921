/*
 * Models an attacker's damage profile and rolls concrete values from it. The constructor folds
 * guaranteed extras (Chance of 1 or more) into the base ranges and keeps the rest as conditional
 * entries. Each roll method tests every conditional entry against its chance on its own, shifts
 * the base range by the triggered bonuses and draws a uniform value in it. The GetMin/MaxPossible
 * methods give worst and best cases instead, and every float result is floored at 0.
 */
using Game.Battle.BattleUnits.Calculations;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Battle.BattleUnits.Calculations
{
    public class BattleUnitDamage
    {
        /// <summary>
        /// Critical damage, critical chance and armor penetration start with min equal to max;
        /// guaranteed extras then widen each range.
        /// </summary>
        private MinMaxValue _baseDamage;
        private MinMaxValue _baseCriticalDamage;
        private MinMaxValue _baseCriticalChance;
        private MinMaxValue _baseArmorPenetration;

        /// <summary>
        /// Holds only entries with Chance below 1, which are rolled again on each call of a roll
        /// method.
        /// </summary>
        private readonly List<ExtraBattleUnitDamage> _extraBattleUnitDamage;

        public BattleUnitDamage(float baseMinDamage, float baseMaxDamage, float baseCriticalDamage, float baseCriticalChance, float baseArmorPenetration,
                                List<ExtraBattleUnitDamage> extraBattleUnitDamage)
        {
            // Inputs are floored at 0 before any extra is applied, so a negative base cannot be
            // offset by positive extras.
            _baseDamage.min = Mathf.Max(0, baseMinDamage);
            _baseDamage.max = Mathf.Max(0, baseMaxDamage);
            _baseCriticalDamage.min = Mathf.Max(0, baseCriticalDamage);
            _baseCriticalDamage.max = Mathf.Max(0, baseCriticalDamage);
            _baseCriticalChance.min = Mathf.Max(0, baseCriticalChance);
            _baseCriticalChance.max = Mathf.Max(0, baseCriticalChance);
            _baseArmorPenetration.min = Mathf.Max(0, baseArmorPenetration);
            _baseArmorPenetration.max = Mathf.Max(0, baseArmorPenetration);

            // Entries with Chance of 1 or more always trigger, so they are folded in once here: a
            // negative value lowers min and any other value raises max, widening the range.
            // Example: base damage 10–14 with a guaranteed -3 and +5 becomes 7–19.
            foreach (ExtraBattleUnitDamage damage in extraBattleUnitDamage.Where(x => x.Chance >= 1))
            {
                SetBaseDamage(damage);
                SetBaseCritical(damage);
                SetBaseArmorPenetration(damage);
            }

            // Folded negatives can push a min below 0, so the bounds are floored again.
            _baseDamage.min = Mathf.Max(0, _baseDamage.min);
            _baseDamage.max = Mathf.Max(0, _baseDamage.max);
            _baseCriticalDamage.min = Mathf.Max(0, _baseCriticalDamage.min);
            _baseCriticalDamage.max = Mathf.Max(0, _baseCriticalDamage.max);
            _baseCriticalChance.min = Mathf.Max(0, _baseCriticalChance.min);
            _baseCriticalChance.max = Mathf.Max(0, _baseCriticalChance.max);
            _baseArmorPenetration.min = Mathf.Max(0, _baseArmorPenetration.min);
            _baseArmorPenetration.max = Mathf.Max(0, _baseArmorPenetration.max);
            _extraBattleUnitDamage = extraBattleUnitDamage.Where(x => x.Chance < 1).ToList();
        }

        /// <summary>
        /// Worst case: base min plus every negative conditional entry, as if all of them triggered
        /// and no positive one did. Example: base 7 with conditional -2 and +4 gives 5.
        /// </summary>
        public float GetMinPossibleDamage()
        {
            float damage = _baseDamage.min + _extraBattleUnitDamage.Where(x => x.Damage < 0).Sum(x => x.Damage);
            return Mathf.Max(0, damage);
        }

        /// <summary>
        /// Best case: base max plus every positive conditional entry; the other bound getters
        /// follow the same pattern.
        /// </summary>
        public float GetMaxPossibleDamage()
        {
            float damage = _baseDamage.max + _extraBattleUnitDamage.Where(x => x.Damage > 0).Sum(x => x.Damage);
            return Mathf.Max(0, damage);
        }

        public float GetMinPossibleCriticalDamage()
        {
            float criticalDamage = _baseCriticalDamage.min + _extraBattleUnitDamage.Where(x => x.CriticalDamage < 0).Sum(x => x.CriticalDamage);
            return Mathf.Max(0, criticalDamage);
        }

        public float GetMaxPossibleCriticalDamage()
        {
            float criticalDamage = _baseCriticalDamage.max + _extraBattleUnitDamage.Where(x => x.CriticalDamage > 0).Sum(x => x.CriticalDamage);
            return Mathf.Max(0, criticalDamage);
        }

        public float GetMinPossibleCriticalChance()
        {
            float criticalChance = _baseCriticalChance.min + _extraBattleUnitDamage.Where(x => x.CriticalChance < 0).Sum(x => x.CriticalChance);
            return Mathf.Max(0, criticalChance);
        }

        public float GetMaxPossibleCriticalChance()
        {
            float criticalChance = _baseCriticalChance.max + _extraBattleUnitDamage.Where(x => x.CriticalChance > 0).Sum(x => x.CriticalChance);
            return Mathf.Max(0, criticalChance);
        }

        public float GetMinPossibleArmorPenetration()
        {
            float armorPenetration = _baseArmorPenetration.min + _extraBattleUnitDamage.Where(x => x.ArmorPenetration < 0).Sum(x => x.ArmorPenetration);
            return Mathf.Max(0, armorPenetration);
        }

        public float GetMaxPossibleArmorPenetration()
        {
            float armorPenetration = _baseArmorPenetration.max +
                                     _extraBattleUnitDamage.Where(x => x.ArmorPenetration > 0).Sum(x => x.ArmorPenetration);
            return Mathf.Max(0, armorPenetration);
        }

        /// <summary>
        /// The critical check is rolled before the damage amount; each is an independent draw from
        /// Unity's shared Random state.
        /// </summary>
        public (float, bool) GetDamageToDeal()
        {
            bool critical = IsCritical();
            return (GetDamage(), critical);
        }

        private bool IsCritical()
        {
            return HasChance(GetCriticalChance());
        }

        /// <summary>
        /// Each conditional entry is tested separately, and the sum of the triggered Damage values
        /// shifts both ends of the base range. Example: base 8–12 with a +3 entry that triggers
        /// gives a draw in 11–15.
        /// </summary>
        private float GetDamage()
        {
            float bonusDamage = _extraBattleUnitDamage.Where(x => HasChance(x.Chance)).Sum(x => x.Damage);
            float min = Mathf.Max(0, _baseDamage.min + bonusDamage);
            float max = Mathf.Max(0, _baseDamage.max + bonusDamage);

            return Random.Range(min, max);
        }

        /// <summary>
        /// Rolls the conditional entries again, independently of GetDamage, so one entry can
        /// trigger here and not there in the same attack.
        /// </summary>
        public float GetArmorPenetration()
        {
            float bonusDamage = _extraBattleUnitDamage.Where(x => HasChance(x.Chance)).Sum(x => x.ArmorPenetration);
            float min = Mathf.Max(0, _baseArmorPenetration.min + bonusDamage);
            float max = Mathf.Max(0, _baseArmorPenetration.max + bonusDamage);

            return Random.Range(min, max);
        }

        /// <summary>
        /// The drawn value is used by DealDamageCalculation as a damage multiplier; conditional
        /// entries are rolled anew here.
        /// </summary>
        public float GetCriticalDamage()
        {
            float bonusDamage = _extraBattleUnitDamage.Where(x => HasChance(x.Chance)).Sum(x => x.CriticalDamage);
            float min = Mathf.Max(0, _baseCriticalDamage.min + bonusDamage);
            float max = Mathf.Max(0, _baseCriticalDamage.max + bonusDamage);

            return Random.Range(min, max);
        }

        /// <summary>
        /// Bonus chances from triggered entries are added to both bounds before the draw, and the
        /// drawn chance is then compared against a second random draw in HasChance.
        /// </summary>
        private float GetCriticalChance()
        {
            float bonusDamage = _extraBattleUnitDamage.Where(x => HasChance(x.Chance)).Sum(x => x.CriticalChance);
            float min = Mathf.Max(0, _baseCriticalChance.min + bonusDamage);
            float max = Mathf.Max(0, _baseCriticalChance.max + bonusDamage);

            return Random.Range(min, max);
        }

        /// <summary>
        /// Random.Range with float arguments includes both ends, so a chance of 1 or more always
        /// succeeds and a chance below 0 never does.
        /// </summary>
        private bool HasChance(float chance)
        {
            return chance >= Random.Range(0, 1f);
        }

        private void SetBaseDamage(ExtraBattleUnitDamage extraBattleUnitDamage)
        {
            if (extraBattleUnitDamage.Damage < 0)
            {
                _baseDamage.min += extraBattleUnitDamage.Damage;
            }
            else
            {
                _baseDamage.max += extraBattleUnitDamage.Damage;
            }
        }

        private void SetBaseCritical(ExtraBattleUnitDamage extraBattleUnitDamage)
        {
            if (extraBattleUnitDamage.CriticalChance < 0)
            {
                _baseCriticalChance.min += extraBattleUnitDamage.CriticalChance;
            }
            else
            {
                _baseCriticalChance.max += extraBattleUnitDamage.CriticalChance;
            }

            if (extraBattleUnitDamage.CriticalDamage < 0)
            {
                _baseCriticalDamage.min += extraBattleUnitDamage.CriticalDamage;
            }
            else
            {
                _baseCriticalDamage.max += extraBattleUnitDamage.CriticalDamage;
            }
        }

        private void SetBaseArmorPenetration(ExtraBattleUnitDamage extraBattleUnitDamage)
        {
            if (extraBattleUnitDamage.ArmorPenetration < 0)
            {
                _baseArmorPenetration.min += extraBattleUnitDamage.ArmorPenetration;
            }
            else
            {
                _baseArmorPenetration.max += extraBattleUnitDamage.ArmorPenetration;
            }
        }
    }
}
