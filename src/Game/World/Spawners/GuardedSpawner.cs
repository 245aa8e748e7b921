/*
 * Spawns a guard unit and the objects it protects, then removes itself. Start runs SpawnUnit and
 * hands the resulting unit to every prefab spawner before calling its Spawn. It then sets the same
 * unit as guardedBy on the listed waypoints and world objects and destroys this game object. The
 * unit comes from a randomly chosen UnitSpanner copy. When no non-null UnitSpanner is listed, it
 * comes instead from a UnitSpanner on the prefab that unitPrefabSpanner spawns. If neither yields
 * a unit, guardedBy is set to null on every target.
 */
using Game.Actions;
using Game.World.Players.Units;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.World.Spawners
{
    public class GuardedSpawner : MonoBehaviour
    {
        public List<UnitSpanner> unitSpanners;
        public PrefabSpanner unitPrefabSpanner;
        public List<PrefabSpanner> prefabSpawners;
        public List<WayPoint> wayPoints;
        public List<BaseWorldObject> baseWorldObjects;

        void Start()
        {
            var spawnedUnit = SpawnUnit();
            // The unit must exist before SpawnObjects, because PrefabSpanner copies guardedBy onto
            // the spawned BaseWorldObject.
            SpawnObjects(spawnedUnit);

            if(wayPoints != null && wayPoints.Any())
            {
                foreach (var wayPoint in wayPoints.Where(x => x != null))
                {
                    wayPoint.guardedBy = spawnedUnit;
                }
            }

            if (baseWorldObjects != null && baseWorldObjects.Any())
            {
                foreach (var baseWorldObject in baseWorldObjects.Where(x => x != null))
                {
                    baseWorldObject.guardedBy = spawnedUnit;
                }
            }

            Destroy(gameObject);
        }

        void SpawnObjects(Unit unit)
        {
            if(prefabSpawners == null)
            {
                return;
            }

            foreach (var prefabSpawner in prefabSpawners.Where(x => x != null))
            {
                prefabSpawner.guardedBy = unit;
                prefabSpawner.Spawn();
            }
        }

        Unit SpawnUnit()
        {
            if (unitSpanners != null)
            {
                // A null list, or one holding only nulls, falls through to unitPrefabSpanner.
                if (unitSpanners.Any(x => x != null))
                {
                    unitSpanners = unitSpanners.Where(x => x != null).ToList();

                    if (!unitSpanners.Any())
                    {
                        return null;
                    }

                    var randomUnitSpawner = unitSpanners[Random.Range(0, unitSpanners.Count)];
                    // Spawn runs on a copy because UnitSpanner.Spawn destroys the game object it
                    // runs on, which leaves the listed spawner in place.
                    var copy = Instantiate(randomUnitSpawner);

                    return copy.Spawn();
                }
            }

            if (unitPrefabSpanner != null)
            {
                var go = unitPrefabSpanner.Spawn();
                var unitSpawner = go == null ? null : go.GetComponent<UnitSpanner>();

                if (unitSpawner != null)
                {
                    // Clearing spawnOnStart makes the spawned spawner's Start return without
                    // spawning, so the unit is created only by the call below.
                    unitSpawner.spawnOnStart = false;
                    return unitSpawner.Spawn();
                }
            }

            return null;
        }
    }
}
