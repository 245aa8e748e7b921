/*
 * Base asset for every battle unit modifier: skills, buffs and damage or reduction effects. It
 * holds identifying and display data, reports whether it is a skill, and names the event types and
 * unit types it applies to. It also offers an attack event hook that does nothing unless a
 * subclass overrides it.
 */
using System;
using System.Collections.Generic;
using Game.Battle.BattleUnits.BattleUnitEvents;
using UnityEngine;

namespace Game.Battle.BattleUnits.Modifiers
{
    public abstract class BattleUnitModifier : ScriptableObject
    {
        #region fileds

        public int id;
        public string modifierName;
        public string description;
        public Sprite icon;
        /// <summary>
        /// Set per instance by BattleUnitBuff to the Guid of the buff that created the copy.
        /// </summary>
        public Guid extraId;
        public BattleUnitModifierType battleUnitModifierType;

        #endregion


        #region abstarct fields

        public abstract bool IsSkill { get; }

        #endregion

        #region fields

        /// <summary>
        /// Each read builds a new empty list, so changing the returned list does not change the
        /// modifier.
        /// </summary>
        public virtual List<BattleUnitEventType> battleUnitEventType => new List<BattleUnitEventType>();
        public virtual List<BattleUnitType> battleUnitTypes => new List<BattleUnitType>();

        #endregion

        #region methods

        public virtual void OnAttackEvent(AttackEvent attackEvent)
        {
        }

        #endregion
    }
}
