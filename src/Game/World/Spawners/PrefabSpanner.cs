/*
 * Instantiates one randomly chosen prefab at this spawner's position, then destroys its own game
 * object. It spawns in Start unless spawnOnStart is false, in which case a caller invokes Spawn.
 * guardedBy is copied to the new object's BaseWorldObject when it has one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.World.Spawners
{
    public class PrefabSpanner : MonoBehaviour
    {
        public bool spawnOnStart = true;
        public List<GameObject> objectsToSpawn;
        public Players.Units.Unit guardedBy;

        void Start()
        {
            if(!spawnOnStart)
            {
                return;
            }

            Spawn();
        }

        public GameObject Spawn()
        {
            GameObject go = null;

            if (objectsToSpawn != null)
            {
                // Null entries are removed from the list itself, so the random index only hits
                // real prefabs; an all-null list returns null.
                objectsToSpawn = objectsToSpawn.Where(x => x != null).ToList();

                if (objectsToSpawn.Any())
                {
                    // The integer Random.Range excludes its upper bound, giving an index from 0 to
                    // Count-1.
                    var randomObjectToSpawn = objectsToSpawn[Random.Range(0, objectsToSpawn.Count)];
                    go = Instantiate(randomObjectToSpawn);
                    go.transform.position = transform.position;

                    var baseWorldObject = go.GetComponent<BaseWorldObject>();

                    if(baseWorldObject != null)
                    {
                        baseWorldObject.guardedBy = guardedBy;
                    }
                }
            }

            // Destruction happens even when nothing was spawned, so each spawner works only once.
            Destroy(gameObject);

            return go;
        }
    }
}
