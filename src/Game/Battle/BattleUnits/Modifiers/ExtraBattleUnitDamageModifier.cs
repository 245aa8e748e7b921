/*
 * Abstract modifier whose subclasses supply extra damage data for an attack.
 */
using Game.Battle.BattleUnits.Calculations;
using UnityEngine;

namespace Game.Battle.BattleUnits.Modifiers
{
    public abstract class ExtraBattleUnitDamageModifier : BattleUnitModifier
    {
        #region methods

        public abstract ExtraBattleUnitDamage GetExtraBattleUnitDamage();

        #endregion
    }
}
