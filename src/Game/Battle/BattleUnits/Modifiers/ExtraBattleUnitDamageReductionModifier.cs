/*
 * Abstract modifier whose subclasses supply extra damage reduction data.
 */
using Game.Battle.BattleUnits.Calculations;

namespace Game.Battle.BattleUnits.Modifiers
{
    public abstract class ExtraBattleUnitDamageReductionModifier : BattleUnitModifier
    {
        #region methods

        public abstract ExtraBattleUnitDamageReduction GetExtraBattleUnitDamageReduction();

        #endregion
    }
}
