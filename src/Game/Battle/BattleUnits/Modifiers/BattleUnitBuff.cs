/*
 * Timed buff object that attaches a fresh copy of a modifier to a battle unit and removes it again
 * after a set number of the unit's turns. Init must run first; it clones the modifier, tags it
 * with a new Guid, parents this object under the target and listens to the target's end of turn.
 */
using System;
using UnityEngine;

namespace Game.Battle.BattleUnits.Modifiers
{
    public class BattleUnitBuff : MonoBehaviour
    {
        #region fields

        /// <summary>
        /// Number of the target's end-of-turn events the modifier stays attached for.
        /// </summary>
        [SerializeField] private int turns;
        [SerializeField] private BattleUnitModifier unitsModifierPrefab;
        private BattleUnitModifier _unitsModifier;
        private int _turnsLeft;
        private Guid _extraId;

        #endregion

        #region methods

        public void Init(BattleUnit target)
        {
            _extraId = Guid.NewGuid();
            // The modifier prefab is cloned so that each buff owns its own instance, and removing
            // one buff leaves other copies of the same modifier on the unit.
            _unitsModifier = Instantiate(unitsModifierPrefab);
            _unitsModifier.extraId = _extraId;
            _turnsLeft = turns;
            // A dead target gets nothing: no modifier, no parenting and no turn countdown.
            if (target.IsAlive)
            {
                target.battleUnitModifiers.Add(_unitsModifier);
                transform.parent = target.transform;
                target.OnEndTurn += TargetOnEndTurn;
            }
        }

        private void TargetOnEndTurn(BattleUnit battleunit)
        {
            // With turns set to 2, the modifier is removed at the second end of turn; with turns
            // at 0 or below, it is removed at the first.
            _turnsLeft--;
            if (_turnsLeft <= 0)
            {
                battleunit.battleUnitModifiers.Remove(_unitsModifier);
            }
        }

        #endregion
    }
}
