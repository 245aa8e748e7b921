/*
 * Shows its popup message and destroys itself on either trigger path, applying no other effect, so
 * it fires at most once.
 */
using Game.GameEvents.DialogEvent;
using Game.World.Items.Artifacts;
using Game.World.Players.Units;
using UnityEngine;

namespace Game.GameEvents.WorldEvents
{
    public class FakeGameEvent : GameEvent
    {
        protected override void EventTriggered(Unit targetUnit)
        {
            PopoutMessage();
            Destroy(gameObject);
        }
        
        protected override void EventTriggered()
        {
            PopoutMessage();
            Destroy(gameObject);
        }
    }
}
