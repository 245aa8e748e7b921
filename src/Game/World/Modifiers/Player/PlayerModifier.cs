/*
 * Timed modifier on a player. In Awake it joins TurnManager's day-end event, and at each day end
 * it counts duration down. When a day ends with duration at 0, it raises playerModifierDestroy,
 * leaves the event and destroys its object. Owner is read through the container, which
 * PlayerModifiersContainer.Add sets.
 */
using UnityEngine;
using UnityEngine.Events;
using TurnManager = Game.World.GameManagers.TurnManager;

namespace Game.World.Modifiers.Player
{
    public abstract class PlayerModifier : MonoBehaviour
    {
        public PlayerModifiersContainer playerModifiersContainer;
        public string modifierName;
        public string description;
        public Sprite icon;
        public int duration;

        public PlayerModifierDestroy playerModifierDestroy;

        public Game.World.Players.Player Owner => playerModifiersContainer.owner;

        protected virtual void Awake()
        {
            MonoBehaviourSingleton<TurnManager>.Instance.OnDayEnd += OnDayEnd;
        }

        /// <summary>
        /// Duration 2 survives two day ends (2 to 1, 1 to 0) and is removed at the third.
        /// </summary>
        protected virtual void OnDayEnd()
        {
            if (duration == 0)
            {
                Remove();
                return;
            }
            duration--;
        }

        protected virtual void Remove()
        {
            // Raised before destruction, so the container can drop its reference.
            playerModifierDestroy?.Invoke(this);
            MonoBehaviourSingleton<TurnManager>.Instance.OnDayEnd -= OnDayEnd;
            Destroy(gameObject);
        }
    }
    [System.Serializable]
    public class PlayerModifierDestroy : UnityEvent<PlayerModifier>
    {
        
    }
}
