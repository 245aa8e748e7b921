/*
 * Chooses the Biome for a world position. A biome named by the ground tile's biome parameter wins;
 * otherwise it takes the first child biome whose colliders contain the point, or null when none
 * does.
 */
using System.Linq;
using Game.World.GameManagers;
using UnityEngine;

namespace Game.Biomes
{
    public class BiomeManager : MonoBehaviourSingleton<BiomeManager>
    {
        [SerializeField] private Biome[] biomes;

        private void Start()
        {
            // Biomes are collected from the children at Start, replacing the serialized array.
            biomes = GetComponentsInChildren<Biome>();
        }

        public Biome GetBiome(Vector2 position)
        {
            string biomeName = WorldManager.Instance.GetGroundTileParam<string>("biome", position);
            if (!string.IsNullOrWhiteSpace(biomeName))
            {
                Biome biome = biomes.FirstOrDefault(x => x.name == biomeName);
                if (biome != null)
                {
                    return biome;
                }
            }
            return biomes.FirstOrDefault(x => x.IsInBiome(position));
        }
    }
}
