/*
 * Waits until every listed building has been opened, then activates the listed GameObjects and
 * destroys itself. Start hooks BuildingOnOpenDelegate to each building's OnOpenDelegate, guarded
 * by the serialized initialized flag, which stays false if buildings is null. Each opening removes
 * that building from the list and unhooks the handler, so every building counts toward completion
 * just once.
 */
using System.Collections.Generic;
using System.Linq;
using Game.World.Buildings;
using Game.World.Players.Units;
using UnityEngine;

namespace Game.Actions
{
    public class OpenBuildingAction: MonoBehaviour
    {
        [SerializeField]
        private List<GameObject> activateOnCompletes;

        [SerializeField]
        private List<Building> buildings;

        [HideInInspector]
        [SerializeField]
        private bool initialized;
        
        
        private void Start()
        {
            if (!initialized)
            {
                if (buildings != null)
                {
                    initialized = true;
                    foreach (Building building in buildings)
                    {
                        building.OnOpenDelegate += BuildingOnOpenDelegate;
                    }
                }
            }
        }

        private void BuildingOnOpenDelegate(Unit unit, Building building)
        {
            buildings.Remove(building);
            // Unhooking means a building opened a second time no longer reaches this handler after
            // it has left the list.
            building.OnOpenDelegate -= BuildingOnOpenDelegate;
            if (activateOnCompletes != null && buildings.Count == 0)
            {
                // Null entries in activateOnCompletes are skipped.
                foreach (GameObject activateOnComplete in activateOnCompletes.Where(x=> x!=null))
                {
                    activateOnComplete.SetActive(true);
                }
            }
            // Runs only when the last building opens.
            if (buildings.Count == 0)
                Destroy(gameObject);
        }
    }
}
