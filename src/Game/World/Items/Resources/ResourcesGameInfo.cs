/*
 * Asset that lists every ResourceData in the game.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game.World.Items.Resources
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "Data", menuName = "GameData/ResourcesGameInfo", order = 1)]
    public class ResourcesGameInfo : ScriptableObject
    {
        [SerializeField]
        public List<ResourceData> resources = new List<ResourceData>();
        
        /// <summary>
        /// Returns the first data of the given type, or null.
        /// </summary>
        public ResourceData this[ResourceType type] =>
            resources.FirstOrDefault(x => x.resourceType == type);
        
    }
}
