/*
 * One selectable obstacle layout. When Biome activates this object, it switches on the first
 * non-null entry of its obstacle list, and it switches the same object off again when it is
 * deactivated.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.Biomes
{
    public class BiomeObstacleContainer : MonoBehaviour
    {
        [SerializeField] private List<GameObject> obstacles;

        private GameObject currentGroup;

        void OnEnable()
        {
            if (obstacles != null)
            {
                currentGroup = obstacles.FirstOrDefault(x => x != null);
                if (currentGroup != null)
                {
                    currentGroup.SetActive(true);
                }
            }
            
        }

        void OnDisable()
        {
            if (currentGroup != null)
            {
                currentGroup.SetActive(false);
            }
        }
    }
}
