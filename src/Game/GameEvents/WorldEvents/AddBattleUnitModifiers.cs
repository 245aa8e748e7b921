/*
 * Applies battleUnitModifier for a number of days: the unit path gives it to the contacting unit
 * and clears canBeFired, the parameterless path gives it to every unit of every non-null player.
 * Either path then subscribes OnDayEnd, which counts day ends and, once daysDuration is reached,
 * removes the modifier from the recorded target and destroys the object.
 */
using System.Linq;
using Game.Battle.BattleUnits.Modifiers;
using Game.World.GameManagers;
using Game.World.Players;
using Game.World.Players.Units;
using Unity.Collections;
using UnityEngine;

namespace Game.GameEvents.WorldEvents
{
    public class AddBattleUnitModifiers : GameEvent
    {
        [SerializeField] private BattleUnitModifier battleUnitModifier;
        [SerializeField] private int daysDuration;

        [SerializeField, ReadOnly] private int daysPassed;
        [SerializeField, ReadOnly] private Unit unit = null;

        private void OnDayEnd()
        {
            // With daysDuration 3 the modifier is removed at the third day end; 0 or 1 removes it
            // at the first.
            daysPassed++;
            if (daysPassed >= daysDuration)
            {
                switch (gameEventTriggeredFor)
                {
                    case GameEventTriggeredFor.Player:
                        // Removal uses each player's units at this moment, not a stored list of
                        // the units that were modified.
                        foreach (var player in GameManager.Instance.players.Where(x => x != null && x.HasUnits))
                        {
                            foreach (var u in player.GetUnits(false))
                            {
                                u.RemoveBattleUnitModifier(battleUnitModifier);
                            }
                        }
                        break;
                    case GameEventTriggeredFor.Unit:
                        unit.RemoveBattleUnitModifier(battleUnitModifier);
                        break;
                }

                // Destroying the object runs OnDisable, which detaches OnDayEnd, and then the base
                // OnDestroy, which detaches the calendar Trigger.
                Destroy(gameObject);
            }
        }

        private void OnDisable()
        {
            if (TurnManager.Instance != null)
            {
                TurnManager.Instance.OnDayEnd -= OnDayEnd;
            }
        }

        protected override void EventTriggered(Unit targetUnit)
        {
            canBeFired = false;
            gameEventTriggeredFor = GameEventTriggeredFor.Unit;

            unit = targetUnit;
            targetUnit.AddBattleUnitModifier(battleUnitModifier);
            PopoutMessage();
            
            TurnManager.Instance.OnDayEnd += OnDayEnd;
        }

        protected override void EventTriggered()
        {
            gameEventTriggeredFor = GameEventTriggeredFor.Player;
            
            foreach (var player in GameManager.Instance.players.Where(x => x != null))
            {
                foreach (var unit in player.GetUnits(false))
                {
                    unit.AddBattleUnitModifier(battleUnitModifier);
                }
            }
            
            PopoutMessage();
            if (TurnManager.Instance != null)
            {
                TurnManager.Instance.OnDayEnd += OnDayEnd;
            }
        }
    }
}
