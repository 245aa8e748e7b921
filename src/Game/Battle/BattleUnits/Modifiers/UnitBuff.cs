/*
 * World-level buff object that adds a modifier to a unit and removes it when a countdown ends or
 * the unit dies. One countdown is counted in day ends from the TurnManager, the other in battles
 * the unit finishes. Init must run first; it parents the buff under the unit and wires up the
 * events.
 */
using Game.World.GameManagers;
using Game.World.Players.Units;
using UnityEngine;

namespace Game.Battle.BattleUnits.Modifiers
{
    public class UnitBuff : MonoBehaviour
    {
        #region fields

        public BattleUnitModifier unitsModifier;
        /// <summary>
        /// The default of -1, or any value of 0 or below, turns that countdown off, so only death
        /// removes the modifier.
        /// </summary>
        public int turnsDuration = -1;
        public int fightsDuration = -1;
        [HideInInspector] public int turnsLeft;
        [HideInInspector] public int fightsLeft;
        [HideInInspector] public Unit unit;

        #endregion

        #region methods

        public void Init(Unit unit)
        {
            this.unit = unit;
            transform.parent = unit.transform;
            unit.OnDeath += UnitOnOnDeath;
            if (unitsModifier != null)
            {
                // A buff without a modifier still parents itself and counts down; it just has
                // nothing to add or remove.
                unit.AddBattleUnitModifier(unitsModifier);
            }

            if (turnsDuration > 0)
            {
                turnsLeft = turnsDuration;
                TurnManager.Instance.OnDayEnd += InstanceOnDayEnd;
            }

            if (fightsDuration > 0)
            {
                fightsLeft = fightsDuration;
                unit.OnEndBattle += UnitOnOnEndBattle;
            }
        }

        private void UnitOnOnEndBattle(Unit unit1)
        {
            // When the fight count runs out, the day-end countdown is unhooked as well, so
            // whichever limit ends first ends the buff.
            fightsLeft--;
            if (fightsLeft <= 0)
            {
                TurnManager.Instance.OnDayEnd -= InstanceOnDayEnd;
                unit.RemoveBattleUnitModifier(unitsModifier);
            }
        }

        private void UnitOnOnDeath(Unit unit1)
        {
            // Death removes the modifier at once, whatever either countdown says, and destroys the
            // buff object.
            unit.RemoveBattleUnitModifier(unitsModifier);
            Destroy(this.gameObject);
        }

        private void InstanceOnDayEnd()
        {
            // With turnsDuration 3, the modifier is removed at the third day end after Init.
            turnsLeft--;
            if (turnsLeft <= 0)
            {
                TurnManager.Instance.OnDayEnd -= InstanceOnDayEnd;
                unit.RemoveBattleUnitModifier(unitsModifier);
            }
        }

        #endregion
    }
}
