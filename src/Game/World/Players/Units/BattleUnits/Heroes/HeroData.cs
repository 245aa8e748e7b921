/*
 * Holds per-hero asset data: faction, prefab, icons, spell book, and the level-up rules that Hero
 * reads. It marks heroes as units that neither walk nor can be targeted, of the Hero type.
 */
using System;
using Game.Battle.BattleUnits;
using Game.Battle.BattleUnits.Data;
using Game.Battle.BattleUnits.Modifiers;
using Game.World;
using Game.World.GameObjectStatistics;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.World.Players.Units.BattleUnits.Heroes
{
    [Serializable]
    public class HeroIcons
    {
        public Sprite icon;
        public Sprite sprite;
    }

    public class HeroData : BattleUnitData
    {
        public int id;
        public string heroName;

        public Fraction fraction;
        public Hero prefab;
        /// <summary>
        /// Added to the hero's statistics once for each level gained in Hero.AddExperience.
        /// </summary>
        public Statistics levelUpStatistics;
        public int levelUpSkillPoints;

        public HeroIcons icons;
        
        /// <summary>
        /// Cumulative experience thresholds. Entry level minus one is the total needed to leave
        /// that level, and Hero clamps the index to the last entry.
        /// </summary>
        public float[] levelTable;
        public Spells.SpellBook spellBook;
        public bool useBattleTransform2;
        
        public Sprite icon
        {
            get => icons.icon;
            set => icons.icon = value;
        }

        public void SetNameFromBase()
        {
            name = base.name;
        }

        /// <summary>
        /// Battle UI shows the same small icon used elsewhere.
        /// </summary>
        public override Sprite battleIcon => icon;

        public override bool CanWalk()
        {
            // Heroes never walk on the battle grid, matching Hero.CanMoveTo returning false.
            return false;
        }

        public override bool IsTargetable()
        {
            return false;
        }

        public override BattleUnitType GetBattleUnitType()
        {
            return BattleUnitType.Hero;
        }
    }
}
