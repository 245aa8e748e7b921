/*
 * Waits for every listed unit to die, then activates the listed GameObjects and destroys itself.
 * Start hooks UnitToKillOnDeath to each unit's OnDeath, guarded by the serialized initialized
 * flag, which stays false if unitsToKill is null. Each death removes that unit from unitsToKill,
 * and the list reaching zero triggers completion.
 */
using System.Collections.Generic;
using System.Linq;
using Game.World.Players.Units;
using UnityEngine;

namespace Game.Actions
{
    public class OnUnitKilledAction: MonoBehaviour
    {
        [SerializeField]
        private List<GameObject> activateOnCompletes;

        [SerializeField]
        private List<Unit> unitsToKill;

        [HideInInspector]
        [SerializeField]
        private bool initialized;
        
        
        private void Start()
        {
            if (!initialized)
            {
                if (unitsToKill != null)
                {
                    initialized = true;
                    foreach (Unit unit in unitsToKill)
                    {
                        unit.OnDeath += UnitToKillOnDeath;
                    }
                }
            }
        }

        private void UnitToKillOnDeath(Unit unit)
        {
            // With two units listed, the first death leaves Count 1 and nothing happens; the
            // second leaves 0, activates the targets and destroys this object.
            unitsToKill.Remove(unit);
            
            if (activateOnCompletes != null && unitsToKill.Count == 0)
            {
                // Null entries in activateOnCompletes are skipped.
                foreach (var activateOnComplete in activateOnCompletes.Where(x=>x!=null))
                {
                    activateOnComplete.SetActive(true);
                }
            }
            // Runs only once the last listed unit has died.
            if (unitsToKill.Count == 0)
            {
                Destroy(gameObject);
            }
        }
    }
}
