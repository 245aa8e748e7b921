/*
 * Creates a neutral army unit from a random UnitData template and randomly rolled creature slots,
 * then destroys itself. Spawn copies one shuffled UnitData and fills its creatures array from the
 * slots that pass their chance roll. It then instantiates unitPrefab, initialises it with that
 * data and hands it to the neutral player. The unit is placed at this spawner's x and y and at the
 * neutral player's z. The new unit becomes guardedBy for the listed objects and waypoints.
 * UnitCreatureSlot holds a chance and candidate creature stacks, and UnitCreatureSpawn pairs a
 * creature with a min–max count.
 */
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.Players.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.World.Spawners
{
    public class UnitSpanner : MonoBehaviour
    {
        public bool spawnOnStart = true;
        public Unit unitPrefab;
        public List<UnitData> unitData;
        /// <summary>
        /// Seven slots by default; the stacks from passing slots are packed in slot order into the
        /// unit's creatures array.
        /// </summary>
        public UnitCreatureSlot[] unitCreatureSlots = new UnitCreatureSlot[7];
        public Vector2 direction;
        public List<BaseWorldObject> objectsToGuard;
        public List<Actions.WayPoint> wayPointsToGuard;
        public List<BaseWorldObject> baseWorldObjects;

        void Start()
        {
            if (!spawnOnStart)
            {
                return;
            }

            Spawn();
        }

        public Unit Spawn()
        {
            Unit unit = null;
            // Shuffling by fresh GUIDs and taking the first picks one template at random. Null
            // entries are dropped, so a list of only nulls spawns nothing; the list itself must be
            // non-null.
            var unitData = this.unitData.Where(x => x != null).OrderBy(x => Guid.NewGuid()).ToList();

            if (unitData.Any())
            {
                // The template is instantiated so that writing creatures below leaves the shared
                // asset unchanged.
                var copyUnitData = Instantiate(unitData.FirstOrDefault());

                if (copyUnitData.creatures == null)
                {
                    // Only a missing array is sized to the slot count; an existing array keeps its
                    // own length, which caps how many stacks fit.
                    copyUnitData.creatures = new CreatureCount[unitCreatureSlots.Length];
                }

                var creatures = GetCreatures();
                var creatureIndex = 0;

                // Passing stacks fill from index 0 with no gaps, and the remaining entries are set
                // to null. With 7 slots, 3 passing and a 7-long array, indices 0–2 hold stacks and
                // 3–6 are null; stacks beyond the array length are dropped.
                for (int i = 0; i < (copyUnitData.creatures.Length); i++)
                {
                    if (creatures.Count <= creatureIndex)
                    {
                        copyUnitData.creatures[i] = null;
                    }
                    else
                    {
                        copyUnitData.creatures[i] = creatures[creatureIndex];
                        creatureIndex++;
                    }
                }

                unit = Instantiate(unitPrefab);
                unit.BaseWorldObject.SnapToGrid();
                unit.Init(copyUnitData);
                unit.AnimationChangeDirection(direction);
                unit.BaseWorldObject.SetStartOwner(GameManager.Instance.neutralPlayer);

                GameManager.Instance.neutralPlayer.AddUnit(unit);

                unit.SetActive(true);
                unit.transform.position = new Vector3(transform.position.x, transform.position.y, GameManager.Instance.neutralPlayer.transform.position.z);

                if(objectsToGuard != null)
                {
                    foreach (var baseWorldObject in objectsToGuard.Where(x => x != null))
                    {
                        baseWorldObject.guardedBy = unit;
                    }
                }

                if(wayPointsToGuard != null)
                {
                    foreach (var wayPoint in wayPointsToGuard.Where(x => x != null))
                    {
                        wayPoint.guardedBy = unit;
                    }
                }

                if (baseWorldObjects != null && baseWorldObjects.Any())
                {
                    foreach (var baseWorldObject in baseWorldObjects)
                    {
                        baseWorldObject.guardedBy = unit;
                    }
                }
            }

            // The object is destroyed even when no template was found, and Spawn then returns
            // null.
            Destroy(gameObject);

            return unit;
        }


        /// <summary>
        /// Each slot rolls its chance independently, and a slot that is null or fails its roll is
        /// skipped rather than leaving a gap.
        /// </summary>
        List<CreatureCount> GetCreatures()
        {
            return unitCreatureSlots.Where(x => x != null && x.CanSpawn())
                .Select(unitCreatureSlot => unitCreatureSlot.GetToSpawn()).ToList();
        }
    }

    [Serializable]
    public class UnitCreatureSlot
    {
        /// <summary>
        /// Compared against a roll from 0 to 1, both inclusive: chance 1 always passes, and chance
        /// 0 passes only on a roll of exactly 0.
        /// </summary>
        [Range(0f, 1f)]
        public float chance = 1f;
        public List<UnitCreatureSpawn> unitCreatureSpawns;

        public bool CanSpawn()
        {
            return unitCreatureSpawns != null && unitCreatureSpawns.Any() && chance >= UnityEngine.Random.Range(0f, 1f);
        }

        /// <summary>
        /// Picks one spawn entry at random and draws its count between range.min and range.max. It
        /// relies on CanSpawn having passed, since an empty list would leave random null.
        /// </summary>
        public CreatureCount GetToSpawn()
        {
            var random = unitCreatureSpawns.OrderBy(x => Guid.NewGuid()).FirstOrDefault();

            return new CreatureCount
            {
                count = UnityEngine.Random.Range(random.range.min, random.range.max),
                creatureData = random.creatureData
            };
        }
    }

    [Serializable]
    public class UnitCreatureSpawn
    {
        public Battle.BattleUnits.Calculations.MinMaxValueI range;
        public CreatureData creatureData;
    }
}
