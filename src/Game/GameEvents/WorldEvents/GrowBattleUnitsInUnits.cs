/*
 * Adds one random amount to the count of every creature stack whose creature id matches
 * creatureId: the unit path searches the contacting unit's creatures, the parameterless path every
 * Creature in the scene. Both then show the popup and destroy the object.
 */
using System.Linq;
using Game.Battle.BattleUnits.Calculations;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using UnityEngine;
using Utils;

namespace Game.GameEvents.WorldEvents
{
    public class GrowBattleUnitsInUnits : GameEvent
    {
        [SerializeField] private int creatureId;
        [SerializeField] private MinMaxValueI increaseValue;

        protected override void EventTriggered(Unit targetUnit)
        {
            var creatures = targetUnit.creatures.Where(x => x != null && x.creatureData.id == creatureId).ToList();
            // With no matching stack the unit path returns before the popup and Destroy, so the
            // event stays and can fire on a later contact.
            if (!creatures.Any()) return;
            
            // The int Random.Range excludes max: min 2, max 5 adds 2, 3 or 4.
            var value = Random.Range(increaseValue.min, increaseValue.max);
            foreach (var creature in creatures)
            {
                creature.count += value;
            }
            
            PopoutMessage();
            Destroy(gameObject);
        }

        protected override void EventTriggered()
        {
            var creatures = ObjectFinder.FindObjectInScene<Creature>().Where(x => x != null && x.creatureData.id == creatureId);
            var value = Random.Range(increaseValue.min, increaseValue.max);
            
            foreach (var creature in creatures)
            {
                creature.count += value;
            }
            
            PopoutMessage();
            Destroy(gameObject);
        }
    }
}
