/*
 * Makes a world object clickable and reachable by units. Its collider is forced into a trigger, so
 * units entering or leaving it raise unitEnter and unitLeave, and mouse hover raises the hover
 * events. On a click with an active unit, a guarded object passes the click to its guard.
 * Otherwise the object checks whether the unit stands inside the collider and, when allowed,
 * routes the unit toward the object before raising mouseUp.
 */
using System;
using Game.World.Interactables;
using Game.World.Players.Units;
using Game.World.Players.Units.PathFinders;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Game.World.Interactables
{
    [Serializable]
    public class UnitEnterEvent : UnityEvent<Unit>
    {
    }

    [Serializable]
    public class UnitLeaveEvent : UnityEvent<Unit>
    {
    }

    [Serializable]
    public class MouseUpEvent : UnityEvent<Unit, bool>
    {
    }

    [Serializable]
    public class MouseEnterEvent : UnityEvent
    {
    }

    [Serializable]
    public class MouseExitEvent : UnityEvent
    {
    }

    [RequireComponent(typeof(Collider2D))]
    public class Interactable : MonoBehaviour
    {
        /// <summary>
        /// When true, a click made while the unit is outside the collider sends the unit toward
        /// this object.
        /// </summary>
        public bool moveUnitIfNotInRange;
        public UnitEnterEvent unitEnter;
        public UnitLeaveEvent unitLeave;
        public MouseUpEvent mouseUp;

        private Collider2D _intractableCollider2D;
        private BaseWorldObject _baseWorldObject;

        public MouseEnterEvent mouseEnterEvent;
        public MouseExitEvent mouseLeaveEvent;

        private void Awake()
        {
            _baseWorldObject = GetComponent<BaseWorldObject>();
            _intractableCollider2D = GetComponent<Collider2D>();
            // As a trigger, the collider raises OnTriggerEnter2D and OnTriggerExit2D for units
            // instead of blocking them.
            _intractableCollider2D.isTrigger = true;
        }

        private void OnMouseEnter()
        {
            mouseEnterEvent?.Invoke();
        }

        private void OnMouseExit()
        {
            mouseLeaveEvent?.Invoke();
        }

        /// <summary>
        /// A unit is in range when its transform position lies inside this collider. The collider
        /// is fetched again if Awake has not run.
        /// </summary>
        public bool IsInRange(Unit unit)
        {
            if (unit == null)
            {
                return false;
            }
            if (_intractableCollider2D == null)
            {
                _intractableCollider2D = GetComponent<Collider2D>();
            }
            return _intractableCollider2D.OverlapPoint(unit.transform.position);
        }

        public void OnMouseUp()
        {
            // Clicks that land on UI are ignored.
            if (EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }
            var unit = Game.World.GameManagers.WorldManager.ActiveUnit;
            if (unit == null)
            {
                return;
            }
            if (_baseWorldObject != null && _baseWorldObject.guardedBy != null)
            {
                // The guard's Interactable handles the click instead, and this object's mouseUp is
                // not raised.
                _baseWorldObject.guardedBy.BaseWorldObject.Interactable.OnMouseUp();
                return;
            }
            var inRange = IsInRange(unit);
            if (!inRange && moveUnitIfNotInRange)
            {
                var point = unit.PathIndicator.GetTargetPos();
                // If the unit's current path already ends inside this collider, the path end is
                // tagged with this interactable and the unit moves. Otherwise a new target is set,
                // and OnPathTargetSet tags the path once the target is known.
                if (_intractableCollider2D.OverlapPoint(point))
                {
                    unit.PathIndicator.pathEndIndicator.interact = new Interact { interactable = this };
                    unit.turnBasedNavAgent.MoveTo(point);
                }
                else
                {
                    unit.SetTarget(transform.position, OnPathTargetSet);
                }
            }
            // Raised after any movement request. inRange reflects the unit's position before it
            // moved.
            mouseUp?.Invoke(unit, inRange);
        }

        /// <summary>
        /// Tags the path end only if the computed target falls inside this collider.
        /// </summary>
        private void OnPathTargetSet(Unit unit)
        {
            var point = unit.PathIndicator.GetTargetPos();
            if (_intractableCollider2D.OverlapPoint(point))
            {
                unit.PathIndicator.pathEndIndicator.interact = new Interact { interactable = this };
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            var unit = other.gameObject.GetComponent<Unit>();
            if (unit != null)
            {
                unitEnter?.Invoke(unit);
            }
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            var unit = other.gameObject.GetComponent<Unit>();
            if (unit != null)
            {
                unitLeave?.Invoke(unit);
            }
        }
    }
}
