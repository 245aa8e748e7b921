/*
 * Binds a list of CreatureSlotViews to one Unit's creature array. Init gives slot i index i
 * together with private callbacks, so each slot reads and writes Unit.creatures[i] directly. The
 * list order therefore maps straight onto array positions. Calling Init again rebinds every slot
 * to the new unit.
 */
using System.Collections.Generic;
using System.Linq;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using UnityEngine;

namespace UI.World.PlayerUnits.UnitUI.Info.Creatures
{
    public class UnitCreaturesView : MonoBehaviour
    {
        protected Unit Unit;
        
        [SerializeField] public List<CreatureSlotView> slotViews;

        public void Init(Unit unit)
        {
            Unit = unit;
            var i = 0;
            foreach (var item in slotViews)
            {
                item.Init(i, GetOwner, GetCreature, SetCreatureDelegate, CanRemove, HasEmptySlot, AddCreature);
                i++;
            }
        }

        private bool AddCreature(CreatureData creatureData, int amount)
        {
            return Unit.AddCreature(creatureData, amount, true);
        }

        private bool HasEmptySlot()
        {
            return Unit.creatures.Any(x => x == null);
        }

        private Unit GetOwner()
        {
            return Unit;
        }

        private bool CanRemove(Unit unit)
        {
            // Removal is allowed when the unit has no hero, or when the destination is this same
            // unit, compared by GameObject instance id. Otherwise more than one non-null entry
            // must remain: two stacks give true and one gives false.
            if (Unit.hero == null || unit != null && Unit.gameObject.GetInstanceID() == unit.gameObject.GetInstanceID())
            {
                return true;
            }

            return Unit.creatures.Count(x => x != null) > 1;
        }

        private Creature GetCreature(int slotIndex)
        {
            // The index is not range-checked against the array.
            return Unit == null ? null : Unit.creatures[slotIndex];
        }

        private void SetCreatureDelegate(int slotIndex, Creature creature)
        {
            if (Unit == null || Unit.creatures == null)
                return;
            
            Unit.creatures[slotIndex] = creature;
            if (creature != null)
            {
                // Setting unit and the transform parent makes a creature brought in from another
                // unit belong to this one.
                creature.unit = Unit;
                creature.transform.parent = Unit.transform;
            }
        }
    }
}
