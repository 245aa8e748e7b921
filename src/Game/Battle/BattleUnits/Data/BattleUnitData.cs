/*
 * Shared configuration asset for one kind of battle unit. It holds the unit's movement flag, size,
 * base statistics, melee and ranged attacks, skills, animation and audio sets, and taunt messages.
 * Each concrete subclass supplies the battle icon, whether the unit can walk or be targeted, and
 * its battle unit type.
 */
using System.Collections.Generic;
using Game.Battle.BattleUnits.Attacks;
using Game.Battle.BattleUnits.Modifiers;
using Game.World.GameObjectStatistics;
using Game.World.Players.Units.BattleUnits.Heroes;
using UnityEngine;
using Statistics = Game.World.GameObjectStatistics.Statistics;

namespace Game.Battle.BattleUnits.Data
{
    public abstract class BattleUnitData : ScriptableObject
    {
        #region fields
        public bool canFlyOverObstacles;
        /// <summary>
        /// Defaults to 1 for any asset that does not set a size.
        /// </summary>
        public int size=1;
        public Statistics baseStatistics;
        public MeleeAttack meleeAttack;
        public RangedAttack rangedAttack;
        /// <summary>
        /// Modifier assets attached to this unit kind as skills.
        /// </summary>
        public List<BattleUnitModifier> skills;
        public BattleUnitAnimations animations;
        public BattleUnitAudioData battleUnitAudioData;
        public TauntMessages.TauntMessageCollection tauntMessageCollection;
        #endregion

        #region properties

        public abstract Sprite battleIcon { get; }

        #endregion
        #region methods

        public abstract bool CanWalk();
        public abstract bool IsTargetable();
        public abstract BattleUnitType GetBattleUnitType();

        #endregion
    }
}
