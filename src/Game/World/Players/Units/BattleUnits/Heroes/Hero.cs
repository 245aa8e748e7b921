/*
 * Models a hero as a battle unit that stands outside the hex grid. It has no hex, never moves, is
 * always alive and cannot be targeted, and it hits any target with its data's ranged attack unless
 * its SpellCaster is casting. Experience added through AddExperience is checked against the
 * cumulative thresholds in HeroData.levelTable. Each level gained raises LevelUp and adds the
 * data's levelUpStatistics once. Power and mana regeneration read the shared statistics, and
 * modifiers from the owning Unit, the base class and the hero's own list are combined.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Battle;
using Game.Battle.BattleUnits;
using Game.Battle.BattleUnits.Attacks;
using Game.Battle.BattleUnits.Data;
using Game.Battle.BattleUnits.Modifiers;
using Game.HexGrids;
using Game.Tips;
using Game.World;
using Game.World.GameObjectStatistics;
using Testowe.Spele;
using UnityEngine;
using Statistics = Game.World.GameObjectStatistics.Statistics;

namespace Game.World.Players.Units.BattleUnits.Heroes
{
    [RequireComponent(typeof(SpriteRenderer))]
    [RequireComponent(typeof(Animator))]
    public class Hero : BattleUnit
    {
        public delegate void LevelUpDelegate(int level);

        public List<BattleUnitModifier> heroModifiers;
        public Unit unit;
        /// <summary>
        /// Treated as 1 when it is still 0 at Awake; used as a one-based index into levelTable.
        /// </summary>
        public int level;
        public float experience;

        private SpellCaster spellCaster;
        
        public HeroData heroData => battleUnitData as HeroData;

        public event LevelUpDelegate LevelUp;

        public override BattleUnitType BattleUnitType => BattleUnitType.Hero;

        /// <summary>
        /// Fetched lazily, because CanAttack may read it before Awake has cached it.
        /// </summary>
        public Testowe.Spele.SpellCaster SpellCaster
        {
            get
            {
                if (spellCaster == null)
                {
                    spellCaster = GetComponent<Testowe.Spele.SpellCaster>();
                }

                return spellCaster;
            }
        }

        public override Player Player => unit.BaseWorldObject.GetOwner();
        /// <summary>
        /// A hero always counts as one unit; assignments are ignored.
        /// </summary>
        public override int UnitsCount { get => 1; set { } }
        public override bool CanAttack => base.CanAttack && !SpellCaster.IsCasting;
        public override HexNode HexNode => null;
        public override HexNode HexNode2 => null;
        public override Vector3 Position => transform.position;
        public override bool IsAlive => true;

        public override void SelectAsTarget(HexNode targetNode = null)
        {
        }

        public override bool IsTargetInAttackRange(BattleUnit battleUnit)
        {
            return true;
        }

        public override BaseAttack GetAttack(BattleUnit target)
        {
            return battleUnitData.rangedAttack;
        }

        /// <summary>
        /// Reports success without moving, since the hero has no hex position.
        /// </summary>
        public override bool MoveTo(HexNode hexNode)
        {
            return true;
        }

        public override System.Collections.Generic.IEnumerator<float> _MoveTo(HexNode hexNode, HexNavAgentMoveToNodeResult hexNavAgentMoveToNodeResult)
        {
            yield break;
        }

        public override bool CanMoveTo(HexNode hexNode)
        {
            return false;
        }

        public override bool IsTargetable => false;

        protected override void Awake()
        {
            // Runs before base.Awake, so the base class already sees level 1 for a hero left at 0.
            if (level == 0)
            {
                level = 1;
            }
            
            base.Awake();
            
            unit = GetComponentInParent<Unit>();
            spellCaster = GetComponent<Testowe.Spele.SpellCaster>();
        }

        public override List<BattleUnitModifier> GetModifiers()
        {
            IEnumerable<BattleUnitModifier> battleUnitModifiers = unit.battleUnitModifiers.Concat(base.GetModifiers());

            if (heroModifiers != null)
            {
                battleUnitModifiers = battleUnitModifiers.Concat(heroModifiers);
            }

            // Unit modifiers come first, then base ones, then the hero's own list when it is set.
            return battleUnitModifiers.ToList();
        }

        public override float GetPower()
        {
            // Four times Strength, or 0 when the statistic is missing.
            return (statistics[GameObjectStatistics.StatisticsType.Strenght]?.value ?? 0) * 4;
        }

        public override bool IsEnemyTo(BattleUnit other)
        {
            return unit.BaseWorldObject.IsEnemyTo(other.Player);
        }

        public void Init(HeroData heroData)
        {
            base.Init(heroData);
        }

        public void SetExperience(float setExperience)
        {
            experience = setExperience;
        }

        public void AddExperience(float experienceToAdd)
        {
            // Near-zero amounts are ignored. Negative amounts lower experience but never lower the
            // level.
            if (Math.Abs(experienceToAdd) < Mathf.Epsilon)
            {
                return;
            }

            experience += experienceToAdd;

            // Example with levelTable {100, 250, 500}, level 1 and 0 experience, adding 300: 300
            // reaches table[0], so GetLevelFromExp returns 3. The loop then raises LevelUp(2) and
            // LevelUp(3) and adds the level-up statistics twice.
            if (experience < GetExperienceToNextLevel())
            {
                return;
            }

            int levelFromExp = GetLevelFromExp();

            if (level == levelFromExp)
            {
                return;
            }

            int levelsGained = levelFromExp - level;
            
            if (levelsGained > 0)
            {
                TipsManager.Instance.RiseEvent("HeroLevelUp");
            }

            for (int i = 0; i < levelsGained; i++)
            {
                level++;
                
                LevelUp?.Invoke(level);
                statistics.Add(heroData.levelUpStatistics);
            }
        }
        
        public float GetExperience()
        {
            return experience;
        }

        public float GetExperienceToNextLevel()
        {
            // Index is level minus one, clamped to the table, so at or past the last entry every
            // level reuses the final threshold.
            int level1 = level - 1;

            if (level1 < 0)
            {
                level1 = 0;
            }
            
            if (level1 >= heroData.levelTable.Length)
            {
                level1 = heroData.levelTable.Length - 1;
            }

            return heroData.levelTable[level1];
        }

        public float GetMissingExperienceToNextLevel()
        {
            return GetExperienceToNextLevel() - experience;
        }

        /// <summary>
        /// Counts the thresholds from the current level's entry onward that experience has reached,
        /// stopping at the first one above it, and adds that count to the current level.
        /// </summary>
        private int GetLevelFromExp()
        {
            int levelLocal = level - 1;

            if (levelLocal < 0)
            {
                levelLocal = 0;
            }
            
            int levelsGained = 0;

            for (int i = levelLocal; i < heroData.levelTable.Length; i++)
            {
                if (heroData.levelTable[i] > experience)
                {
                    break;
                }

                levelsGained++;
            }

            return level + levelsGained;
        }

        public void RegenerateMana()
        {
            // Adds ManaRegen, or 1 when it is missing, then caps at MaxMana. For example, 18 mana
            // with regen 5 and max 20 ends at 20.
            statistics[GameObjectStatistics.StatisticsType.Mana].value += statistics[GameObjectStatistics.StatisticsType.ManaRegen]?.value ?? 1;
            
            if (statistics[GameObjectStatistics.StatisticsType.Mana].value > statistics[GameObjectStatistics.StatisticsType.MaxMana].value)
            {
                statistics[GameObjectStatistics.StatisticsType.Mana].value = statistics[GameObjectStatistics.StatisticsType.MaxMana].value;
            }
        }
    }
}
