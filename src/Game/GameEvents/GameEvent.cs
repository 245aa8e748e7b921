/*
 * Base behaviour for world events: a subclass supplies the two EventTriggered overloads, and this
 * class decides when they run. The parameterless Trigger runs from Awake, OnEnable or Start when
 * their flags are set, and from a TurnManager calendar event when registered in Start. The unit
 * overload runs when a collider carrying a Unit enters this object's 2D trigger. Both paths check
 * canBeFired, then run at once or after delay seconds through a MEC coroutine, recording the path
 * in gameEventTriggeredFor; OnDestroy detaches the calendar handlers.
 */
using System.Collections.Generic;
using Game.GameEvents.DialogEvent;
using Game.World.GameManagers;
using Game.World.Players.Units;
using JetBrains.Annotations;
using MEC;
using Unity.Collections;
using UnityEngine;

namespace Game.GameEvents
{
    /// <summary>
    /// Records which Trigger path ran: the parameterless path sets None and the unit path sets
    /// Unit; subclasses may overwrite it inside EventTriggered, as Player is set for the
    /// all-players case.
    /// </summary>
    public enum GameEventTriggeredFor { None = 0, Self = 1, Player = 2, Unit = 3}
    
    public abstract class GameEvent : MonoBehaviour
    {
        /// <summary>
        /// Unity calls Awake, then OnEnable, then Start, so with several of these flags on the
        /// event fires once per flag unless the first run clears canBeFired or destroys the object.
        /// </summary>
        [SerializeField] private bool fireOnAwake;
        [SerializeField] private bool fireOnEnabled;
        [SerializeField] private bool fireOnStart;
        
        // How much time should this event be delayed before triggering it.
        [SerializeField] private float delay;

        [SerializeField] public CalendarEventType calendarEventType;
        [SerializeField] public bool registerToTurnManager;
        
        [SerializeField, ReadOnly] protected GameEventTriggeredFor gameEventTriggeredFor;
        [SerializeField, ReadOnly] protected bool canBeFired = true;

        public string message;
        
        protected abstract void EventTriggered(Unit targetUnit);
        protected abstract void EventTriggered();

        protected virtual void Awake()
        {
            if (fireOnAwake)
            {
                Trigger();
            }
        }
        
        protected virtual void Start()
        {
            if (fireOnStart)
            {
                Trigger();
            }

            // Subscribes the parameterless Trigger, so calendar firings take the None path and
            // repeat at each matching period end while canBeFired stays true and the object lives.
            if (calendarEventType == CalendarEventType.None || !registerToTurnManager) return;
                        
            switch (calendarEventType)
            {
                case CalendarEventType.None:
                    break;
                case CalendarEventType.DayEnd:
                    MonoBehaviourSingleton<TurnManager>.Instance.OnDayEnd += Trigger;
                    break;
                case CalendarEventType.WeekEnd:
                    MonoBehaviourSingleton<TurnManager>.Instance.OnWeekEnd += Trigger;
                    break;
                case CalendarEventType.MonthEnd:
                    MonoBehaviourSingleton<TurnManager>.Instance.OnMonthEnd += Trigger;
                    break;
                default:
                    Debug.LogError("GameEvent CalendarEventType not supported");
                    break;
            }
        }
        
        /// <summary>
        /// A destroyed event, such as one that paid out, no longer fires on calendar ends.
        /// </summary>
        private void OnDestroy()
        {
            // Removes Trigger from all three calendar events whatever was subscribed; removing a
            // handler that was never added leaves a C# event unchanged.
            var turnManager = MonoBehaviourSingleton<TurnManager>.Instance;
            if (turnManager != null)
            {
                turnManager.OnDayEnd -= Trigger;
                turnManager.OnWeekEnd -= Trigger;
                turnManager.OnMonthEnd -= Trigger;
            }
        }

        protected virtual void OnEnable()
        {
            if (fireOnEnabled)
            {
                Trigger();
            }
        }

        public virtual void Trigger()
        {
            if (!canBeFired) return;
            // A zero or negative delay runs EventTriggered within this call; otherwise the run is
            // scheduled, and canBeFired is not checked again when the wait ends.
            if (delay <= 0)
            {
                gameEventTriggeredFor = GameEventTriggeredFor.None;
                EventTriggered();
                return;
            }
            
            Timing.RunCoroutine(_Trigger());
        }

        [UsedImplicitly]
        protected virtual IEnumerator<float> _Trigger()
        {
            yield return Timing.WaitForSeconds(delay);
            gameEventTriggeredFor = GameEventTriggeredFor.None;
            EventTriggered();
        }
        
        /// <param name="unit">Unit that triggered this event</param>
        protected virtual void Trigger(Unit unit)
        {
            if (!canBeFired) return;
            if (delay <= 0)
            {
                gameEventTriggeredFor = GameEventTriggeredFor.Unit;
                EventTriggered(unit);
                return;
            }
            
            Timing.RunCoroutine(_Trigger(unit));
        }
        
        [UsedImplicitly]
        protected virtual IEnumerator<float> _Trigger(Unit unit)
        {
            yield return Timing.WaitForSeconds(delay);
            gameEventTriggeredFor = GameEventTriggeredFor.Unit;
            EventTriggered(unit);
        }

        protected virtual void OnTriggerEnter2D(Collider2D other)
        {
            var unit = other.gameObject.GetComponent<Unit>();
            if (unit != null && canBeFired)
            {
                Trigger(unit);
            }
        }
        
        public void PopoutMessage()
        {
            MonoBehaviourSingleton<EventPopoutMsgView>.Instance.Open(message);
        }
    }
}
