/*
 * Asset that describes one resource kind: its id, type, name, description and two sprites.
 */
using UnityEngine;

namespace Game.World.Items.Resources
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "Data", menuName = "GameData/ResourceData", order = 1)]
    public class ResourceData : ScriptableObject
    {
        //id of Resource
        public int id;

        // Picture Resource
        [SerializeField] public Sprite icon;
        /// <summary>
        /// Inventories and cost checks match entries by this type.
        /// </summary>
        [SerializeField] public ResourceType resourceType;

        //Resource name
        [SerializeField] public string resourceName;

        //Description of Resource
        [SerializeField] public string description;

        /// <summary>
        /// Resource items use this sprite for the fade-out, and icon for the floating text.
        /// </summary>
        [SerializeField] public Sprite sprite;
    }
}
