/*
 * One-shot event that shows its message in the EventPopoutMsgView popup and then destroys its own
 * GameObject, with or without a triggering unit.
 */
using Game.World.Players.Units;
using UnityEngine;

namespace Game.GameEvents.DialogEvent
{
    public class EventPopoutMsg : GameEvent
    {
        protected override void EventTriggered(Unit targetUnit)
        {
            MonoBehaviourSingleton<EventPopoutMsgView>.Instance.Open(message);
            Destroy(gameObject);
        }
        protected override void EventTriggered()
        {
            MonoBehaviourSingleton<EventPopoutMsgView>.Instance.Open(message);
            Destroy(gameObject);
        }
    }
}
