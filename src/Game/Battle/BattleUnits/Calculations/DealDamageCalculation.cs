/*
 * Turns battle units' statistics and modifiers into damage numbers. The attacker's
 * BattleUnitDamage and the defender's BattleUnitDamageReduction are built first. GetAttackResult
 * then resolves one attack with random rolls, while GetMinMaxAttack builds preview bounds from the
 * min and max getters. Both paths share the float GetDamage chain: an extra damage fraction raises
 * the damage, then armor minus penetration plus flat reduction cuts it, capped at 90%. The result
 * is scaled by the attack's dmgScale and the attacker's unit count, and UnitsToDie converts it
 * into units lost from the target stack.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Battle.BattleUnits.Modifiers;
using Game.Battle.BattleUnits.Modifiers.Skills;
using Game.World.GameObjectStatistics;
using UnityEngine;

namespace Game.Battle.BattleUnits.Calculations
{
    public static class DealDamageCalculation
    {
        /// <summary>
        /// The Strenght statistic is the centre of the damage range and DamageRange its half-width.
        /// Example: 10 and 2 give 8–12; BattleUnitDamage floors a negative lower bound at 0.
        /// </summary>
        public static BattleUnitDamage GetDamage(BattleUnit battleUnit)
        {
            var damageBase = GetBaseDamage(battleUnit);
            var damageModifier = GetDamageModifier(battleUnit);
            var damageCritical = GetCriticalDamage(battleUnit);
            var criticalHitChance = GetCriticalHitChance(battleUnit);
            var localArmorPenetration = GetArmorPenetration(battleUnit);
            var extraBattleUnitDamage = GetExtraBattleUnitDamage(battleUnit);

            return new BattleUnitDamage(damageBase - damageModifier, damageBase + damageModifier,
                damageCritical, criticalHitChance, localArmorPenetration, extraBattleUnitDamage);
        }

        /// <summary>
        /// The unit's own block chance is always passed as 0; no statistic feeds it here.
        /// </summary>
        public static BattleUnitDamageReduction GetDamageReduction(BattleUnit battleUnit)
        {
            var localArmor = GetArmor(battleUnit);
            var localBlockChance = 0f;
            var extraBattleUnitDamageReductions = GetExtraBattleUnitDamageReduction(battleUnit);

            return new BattleUnitDamageReduction(localArmor, localBlockChance,
                extraBattleUnitDamageReductions);
        }

        public static AttackResult GetAttackResult(BattleUnit from, BattleUnit to)
        {
            var damage = GetDamage(from);
            var damageReduction = GetDamageReduction(to);

            // if is blocked we do not calculate the damage
            if (damageReduction.IsBlock())
                return new AttackResult {IsBlocked = true};

            // Extra damage is a fraction added on top of the rolled damage, summed over the
            // attacker's skills against this target.
            var extraDamage = GetExtraDamage(from, to);

            var result = GetDamage(damage, damageReduction, extraDamage, 0);

            var attack = from.GetAttack(to);
            if (attack != null) result.Damage *= attack.dmgScale;

            // Per-unit damage times attacker stack size. Example: 5 after scaling with 10 units
            // gives 50.
            result.Damage *= from.UnitsCount;
            result.Damage = Mathf.Max(0, result.Damage);
            return new AttackResult { Damage = result.Damage, IsCritical = result.Critical, UnitsDied = UnitsToDie(to, result.Damage)};
        }

        /// <summary>
        /// The min bound pairs the smallest damage and penetration with the largest armor and
        /// reduction, and the max bound pairs the reverse.
        /// </summary>
        public static MinMaxAttack GetMinMaxAttack(BattleUnit from, BattleUnit to)
        {
            var damage = GetDamage(from);
            var damageReduction = GetDamageReduction(to);

            var minDamage = damage.GetMinPossibleDamage();
            var maxDamage = damage.GetMaxPossibleDamage();

            var minArmorPenetration = damage.GetMinPossibleArmorPenetration();
            var maxArmorPenetration = damage.GetMaxPossibleArmorPenetration();

            var minArmor = damageReduction.GetMinPossibleArmor();
            var maxArmor = damageReduction.GetMaxPossibleArmor();

            var minDamageReduction = damageReduction.GetMinDamageReduction();
            var maxDamageReduction = damageReduction.GetMaxDamageReduction();

            var dmgScale = 1.0f;
            if (from.GetAttack(to) != null)
                dmgScale *= from.GetAttack(to).dmgScale;

            var extraDamage = GetExtraDamage(from, to);
            // Negative extra damage is floored at 0 for the preview.
            extraDamage = Mathf.Max(0, extraDamage);
            var minMaxUnitDamage = new MinMaxValue
            {
                min = Mathf.Max(0,
                    GetDamage(minDamage, minArmorPenetration, maxArmor, maxDamageReduction, extraDamage, 0) *
                    dmgScale),
                max = Mathf.Max(0,
                    GetDamage(maxDamage, maxArmorPenetration, minArmor, minDamageReduction, extraDamage, 0) *
                    dmgScale)
            };

            minMaxUnitDamage.min *= from.UnitsCount;
            minMaxUnitDamage.max *= from.UnitsCount;

            var minCriticalDamage = damage.GetMinPossibleCriticalDamage();
            var maxCriticalDamage = damage.GetMaxPossibleCriticalDamage();

            // Critical bounds are the non-critical bounds times the critical multiplier, matching
            // the rolled path, where the multiplier is applied after reduction.
            var minMaxCriticalDamage = new MinMaxValue
            {
                min = Mathf.Max(0, minMaxUnitDamage.min * minCriticalDamage),
                max = Mathf.Max(0, minMaxUnitDamage.max * maxCriticalDamage)
            };

            var minMaxUnitsToDie = new MinMaxValueI
            {
                min = UnitsToDie(to, minMaxUnitDamage.min),
                max = UnitsToDie(to, minMaxUnitDamage.max)
            };

            var minMaxCriticalUnitsToDie = new MinMaxValueI
            {
                min = UnitsToDie(to, minMaxCriticalDamage.min),
                max = UnitsToDie(to, minMaxCriticalDamage.max)
            };

            var minCriticalHitChance = damage.GetMinPossibleCriticalChance();
            var maxCriticalHitChance = damage.GetMaxPossibleCriticalChance();

            var minMaxCriticalHitChance = new MinMaxValue
            {
                min = Mathf.Max(0, minCriticalHitChance),
                max = Mathf.Max(0, maxCriticalHitChance)
            };

            // BlockChance is not set and stays at its default 0–0.
            return new MinMaxAttack
            {
                Damage = minMaxUnitDamage,
                CriticalDamage = minMaxCriticalDamage,
                UnitsToDie = minMaxUnitsToDie,
                CriticalUnitsToDie = minMaxCriticalUnitsToDie,
                CriticalHitChance = minMaxCriticalHitChance
            };
        }

        public static int UnitsToDie(BattleUnit battleUnit, float damage)
        {
            return UnitsToDie(battleUnit.health, battleUnit.UnitHealth, battleUnit.UnitsCount, damage);
        }

        /// <summary>
        /// health is the stack's total remaining health. Survivors are the remaining health divided
        /// by per-unit health, rounded up, and the rest count as died. Example: health 100, unit
        /// health 10, 10 units, damage 25 leaves 75, ceil(7.5) = 8 survive, so 2 die.
        /// </summary>
        public static int UnitsToDie(float health, float unitHealth, int unitsCount, float damage)
        {
            health -= damage;
            // Overkill kills the whole stack; exactly 0 remaining health falls through and also
            // yields unitsCount when unitHealth is positive.
            if (health < 0f)
            {
                return unitsCount;
            }

            if (unitHealth < 0f || System.Math.Abs(unitHealth) < Mathf.Epsilon)
            {
                return 0;
            }

            var unitsDied = unitsCount - Mathf.CeilToInt(health / unitHealth);

            if (unitsDied > unitsCount)
            {
                unitsDied = unitsCount;
            }

            // The floor at 0 covers remaining health above unitsCount × unitHealth. Example: 150
            // health for 10 units of 10 gives 10 − 15 = −5, returned as 0.
            return Mathf.Max(0, unitsDied);
        }

        /// <summary>
        /// The critical check and base damage are rolled first, then armor penetration, then armor
        /// and reduction; the critical multiplier is rolled and applied only after reduction.
        /// </summary>
        public static (float Damage, bool Critical) GetDamage(BattleUnitDamage battleUnitDamage, BattleUnitDamageReduction battleUnitDamageReduction, float extraDmgInc, float extraDmgDec)
        {
            var (damage, critical) = battleUnitDamage.GetDamageToDeal();

            damage = GetDamage(damage, battleUnitDamage.GetArmorPenetration(), battleUnitDamageReduction.GetArmor(),
                battleUnitDamageReduction.GetDamageReduction(), extraDmgInc, extraDmgDec);

            if (critical)
                damage *= battleUnitDamage.GetCriticalDamage();

            damage = Mathf.Max(0, damage);
            return (damage, critical);
        }

        /// <summary>
        /// extraDmgInc is a fraction of damage (0.5 means +50%), while extraDmgDec is added to the
        /// flat damage reduction.
        /// </summary>
        public static float GetDamage(float damage, float armorPenetration, float armor, float damageReduction, float extraDmgInc, float extraDmgDec)
        {
            damage += damage * extraDmgInc;
            return GetReducedDamage(armor, damage, armorPenetration, damageReduction + extraDmgDec);
        }

        /// <summary>
        /// The combined reduction is capped at 0.9 so at least 10% of positive damage gets through.
        /// It is not floored, so a negative extra reduction increases damage. Example: armor 50,
        /// penetration 0.2 and extra 0.1 give 0.4, so 100 becomes 60.
        /// </summary>
        public static float GetReducedDamage(float armor, float damage, float armorPenetration, float extraDamageReduction)
        {
            var damageReduction = GetDamageReduction(armor, armorPenetration) + extraDamageReduction;
            damageReduction = Mathf.Min(damageReduction, 0.9f);
            damage -= damage * damageReduction;
            return Mathf.Max(damage, 0);
        }

        /// <summary>
        /// Armor is read as percentage points and penetration as a fraction subtracted from it,
        /// with the result kept in 0–0.9. Example: armor 30 and penetration 0.5 give −0.2, clamped
        /// to 0.
        /// </summary>
        public static float GetDamageReduction(float armor, float armorPenetration)
        {
            var damageReduction = armor / 100;
            damageReduction -= armorPenetration;
            damageReduction = Mathf.Min(Mathf.Max(damageReduction, 0), 0.9f);
            return damageReduction;
        }

        /// <summary>
        /// Each statistic getter falls back to a default when the statistic is null and floors the
        /// value at 0.
        /// </summary>
        public static float GetBaseDamage(BattleUnit battleUnit)
        {
            var stat = battleUnit.statistics[StatisticsType.Strenght];
            return Mathf.Max(0, stat?.value ?? 0);
        }

        public static float GetDamageModifier(BattleUnit battleUnit)
        {
            var stat = battleUnit.statistics[StatisticsType.DamageRange];
            return  Mathf.Max(0, stat?.value ?? 0);
        }

        public static float GetCriticalHitChance(BattleUnit battleUnit)
        {
            var stat = battleUnit.statistics[StatisticsType.CriticalChance];
            // The fallback −1 is floored to 0, so a missing critical chance contributes nothing.
            return  Mathf.Max(0, stat?.value ?? -1);
        }

        public static float GetCriticalDamage(BattleUnit battleUnit)
        {
            var stat = battleUnit.statistics[StatisticsType.CriticalDamage];
            // A missing critical damage statistic defaults to a 2× multiplier.
            return Mathf.Max(0, stat?.value ?? 2);
        }

        public static float GetArmorPenetration(BattleUnit battleUnit)
        {
            var stat = battleUnit.statistics[StatisticsType.ArmorPenetration];
            return  Mathf.Max(0, stat?.value ?? 0);
        }

        public static float GetArmor(BattleUnit battleUnit)
        {
            var stat = battleUnit.statistics[StatisticsType.Armor];
            return Mathf.Max(0, stat?.value ?? 0);
        }

        public static List<ExtraBattleUnitDamage> GetExtraBattleUnitDamage(BattleUnit battleUnit)
        {
            return battleUnit.GetModifiers()
                .Where(x => x is ExtraBattleUnitDamageModifier)
                .Select(x => (x as ExtraBattleUnitDamageModifier)?.GetExtraBattleUnitDamage())
                .Where(x => x != null).ToList();
        }

        public static List<ExtraBattleUnitDamageReduction> GetExtraBattleUnitDamageReduction(BattleUnit battleUnit)
        {
            return battleUnit.GetModifiers()
                .Where(x => x is ExtraBattleUnitDamageReductionModifier)
                .Select(x => (x as ExtraBattleUnitDamageReductionModifier)?.GetExtraBattleUnitDamageReduction())
                .Where(x => x != null).ToList();
        }

        /// <summary>
        /// Sums each StrongAgainstBattleUnitSkill's bonus against the target, skipping nulls; the
        /// result is 0 when there is none.
        /// </summary>
        public static float GetExtraDamage(BattleUnit from, BattleUnit to)
        {
            return from.GetModifiers().Where(x => x is StrongAgainstBattleUnitSkill)
                .Select(x => (x as StrongAgainstBattleUnitSkill)?.ExtraDamageVersus(to)).Where(x => x.HasValue)
                .Select(x => x.Value).Sum();
        }
    }
}
