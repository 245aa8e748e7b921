/*
 * Grants resourceInventory once and destroys itself: the unit path adds it to the contacting
 * unit's player, the parameterless path adds the same amounts to each non-null player, and both
 * show the popup first.
 */
using System.Linq;
using Game.World.Items.Resources;
using Game.World.Players.Units;
using UnityEngine;

namespace Game.GameEvents.WorldEvents
{
    public class ResourceGameEvent : GameEvent
    {
        [SerializeField] private ResourceInventory resourceInventory;
        
        protected override void EventTriggered(Unit targetUnit)
        {
            targetUnit.Player.ResourceInventory.Add(resourceInventory);
            PopoutMessage();
            Destroy(gameObject);
        }

        protected override void EventTriggered()
        {
            foreach (var player in GameManager.Instance.players.Where(x => x != null))
            {
                player.ResourceInventory.Add(resourceInventory);
            }
            
            PopoutMessage();
            Destroy(gameObject);
        }
    }
}
