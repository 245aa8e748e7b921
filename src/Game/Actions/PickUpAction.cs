/*
 * Activates the listed GameObjects and destroys itself when pickUpItem is picked up. Start
 * registers OnPickUp on the item's OnPickUpItem event once, guarded by the serialized initialized
 * flag; without an item nothing is registered and the action never completes.
 */
using System.Collections.Generic;
using System.Linq;
using Game.World.Items;
using Game.World.Items.Artifacts;
using Game.World.Players.Units;
using UnityEngine;

namespace Game.Actions
{
    public class PickUpAction: MonoBehaviour
    {
        [SerializeField]
        private List<GameObject> activateOnCompletes;

        [SerializeField]
        private PickUpItem pickUpItem;

        [HideInInspector]
        [SerializeField]
        private bool initialized;
        
        
        private void Start()
        {
            if (!initialized && pickUpItem != null)
            {
                pickUpItem.OnPickUpItem.AddListener(OnPickUp);
                initialized = true;
            }
        }

        private void OnPickUp(PickUpItem item, Unit unit)
        {
            if (activateOnCompletes != null)
            {
                // Null entries in the list are skipped, and a null list activates nothing before
                // the destroy.
                foreach (GameObject activateOnComplete in activateOnCompletes.Where(x => x != null))
                {
                    activateOnComplete.SetActive(true);
                }
            }
            Destroy(gameObject);
        }
    }
}
