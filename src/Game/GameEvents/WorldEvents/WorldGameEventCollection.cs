/*
 * Fires calendar-driven world events. At each day, week and month end reported by TurnManager, it
 * picks one random GameEvent of that calendar type that is not registered to the turn manager. It
 * removes that event from the list and triggers it, so each listed event fires at most once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.World.GameManagers;
using UnityEngine;

namespace Game.GameEvents.WorldEvents
{
        public class WorldGameEventCollection : MonoBehaviourSingleton<WorldGameEventCollection>
    {
        [SerializeField] private List<GameEvent> gameEvents = new List<GameEvent>();

        void Start()
        {
            TurnManager.Instance.OnDayEnd += () =>
            {
                TriggerEvent(global::Game.World.GameManagers.CalendarEventType.DayEnd);
            };
            TurnManager.Instance.OnWeekEnd += () =>
            {
                TriggerEvent(global::Game.World.GameManagers.CalendarEventType.WeekEnd);
            };
            TurnManager.Instance.OnMonthEnd += () =>
            {
                TriggerEvent(global::Game.World.GameManagers.CalendarEventType.MonthEnd);
            };
        }

        void TriggerEvent(CalendarEventType calendarEventType)
        {
            if (gameEvents == null || !gameEvents.Any())
            {
                return;
            }

            // Ordering by random keys and taking the first gives a random pick. With no match the
            // result is null and nothing happens.
            GameEvent evt = gameEvents.Where(x => x.calendarEventType == calendarEventType && !x.registerToTurnManager).
                OrderBy(x => UnityEngine.Random.Range(0, gameEvents.Count)).FirstOrDefault();
            if (evt == null)
            {
                return;
            }
            // The event is removed before Trigger so it cannot be chosen at a later calendar end.
            gameEvents.Remove(evt);
            evt.Trigger();

        }
    }
}
