/*
 * Keeps a row of resource views in step with the current human player's resources. On each
 * FixedUpdate, UpdateView reads that player's resource list. It refreshes the existing view for
 * each resource type and instantiates a new view from the prefab for any type not yet seen. When
 * there is no such player, or the player is neutral or AI, the existing views are hidden rather
 * than destroyed, and they are shown again once a valid player returns.
 */
using System.Collections.Generic;
using Game.World.GameManagers;
using Game.World.Items.Resources;
using UnityEngine;

namespace UI.World.Items.Resources
{
    public class ResourceInventoryView : MonoBehaviour
    {
        [SerializeField]
        private GameObject resourceViewPrefab;
        [SerializeField]
        private RectTransform targetTransform;
        /// <summary>
        /// Holds at most one view per resource type, keyed by the type in each resource's data.
        /// </summary>
        private Dictionary<ResourceType, ResourceView> resourceViews = new Dictionary<ResourceType, ResourceView>();

        private void Awake()
        {
            // Without an assigned parent, new views are placed under this object's own
            // RectTransform.
            if (targetTransform == null)
            {
                targetTransform = GetComponent<RectTransform>();
            }
        }

        private void Start()
        {
            if (resourceViews == null)
            {
                resourceViews = new Dictionary<ResourceType, ResourceView>();
            }
        }

        private void FixedUpdate()
        {
            UpdateView();
        }

        private void Create(ResourceValue resourceValue)
        {
            var o = Instantiate(resourceViewPrefab, targetTransform);
            var resourceView = o.GetComponent<ResourceView>();
            resourceView.Init(resourceValue);
            
            // Dictionary.Add throws on a duplicate key; here it is reached only after TryGetValue
            // has missed for this type.
            resourceViews.Add(resourceValue.resourceData.resourceType, resourceView);
        }

        public void UpdateView()
        {
            // Until a TurnManager exists there is no player to read, so the views are left as they
            // are.
            if (TurnManager.Instance == null)
            {
                return;
            }
            
            var player = TurnManager.Instance.GetCurrentPlayerNonAi();

            if (player == null || player.playerData.isNeutral || player.playerData.isAi)
            {
                foreach (var resourceView in resourceViews.Values)
                {
                    resourceView.gameObject.SetActive(false);
                }
                
                return;
            }
            
            foreach (var resourceValue in player.ResourceInventory.resourceValues)
            {
                // Entries without resource data are logged and skipped, and this repeats on every
                // FixedUpdate while they stay that way.
                if (resourceValue.resourceData == null)
                {
                    Debug.LogWarning("ResourceInventoryView resourceValue.resourceData = null");
                    continue;
                }
                
                if (resourceViews.TryGetValue(resourceValue.resourceData.resourceType, out var resourceView))
                {
                    // Reactivates a view that an earlier pass hid while no valid player was
                    // current.
                    if (!resourceView.gameObject.activeSelf)
                    {
                        resourceView.gameObject.SetActive(true);
                    }
                
                    resourceView.RefreshView(resourceValue);
                
                    continue;
                }
                
                Create(resourceValue);
            }
            
            
        }
    }
}
