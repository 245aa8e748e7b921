/*
 * Marks the end of a unit's planned path with a sprite tinted by walkability, and sends the unit
 * there when the marker is clicked. Awake connects the required Interactable's mouse-up,
 * unit-enter and unit-leave events to MoveUnit, UnitEnter and UnitLeave, and each of these ignores
 * units other than the one passed to Init. When the owning unit reaches the marker, the sprite
 * hides. If an Interact target is pending, a coroutine then waits for the unit to stop and
 * triggers that interactable. Moving the marker with SetTarget drops any pending target, so an
 * interaction only fires at the spot it was queued for.
 */
using System;
using System.Collections.Generic;
using Game.World.Interactables;
using MEC;
using UnityEngine;
using UnityEngine.Events;


namespace Game.World.Players.Units.PathFinders
{
    [RequireComponent(typeof(SpriteRenderer))]
    [RequireComponent(typeof(BoxCollider2D))]
    [RequireComponent(typeof(Interactable))]
    public class PathEndIndicator : MonoBehaviour
    {
        private         Unit           _unit;
        private         SpriteRenderer _spriteRenderer;
        public          Interact       interact;
        /// <summary>
        /// Last position given to SetTarget, kept to tell a real move from setting the same spot
        /// again.
        /// </summary>
        private         Vector3        _prevTarget;

        public Color walkableColor    = Color.green;
        public Color notWalkableColor = Color.red;
        
        /// <summary>
        /// Must run before the event handlers matter, since each one compares against _unit; the
        /// marker starts on top of the unit.
        /// </summary>
        public void Init(Unit unit)
        {
            _unit = unit;
            transform.position = _unit.transform.position;
        }

        public void SetWalkable(bool isWalkable)
        {
            _spriteRenderer.color = isWalkable ? walkableColor : notWalkableColor;
        }

        private void Awake()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
            var interactable = GetComponent<Interactable>();
            interactable.mouseUp.AddListener(MoveUnit);
            interactable.unitEnter.AddListener(UnitEnter);
            interactable.unitLeave.AddListener(UnitLeave);
        }

        public void SetTarget(Vector3 position)
        {
            // A move of more than float.Epsilon discards the pending interaction, while setting
            // the same position again keeps it.
            if (Vector3.Distance(_prevTarget, position) > float.Epsilon) interact = null;
            transform.position = position;
            _prevTarget = position;
        }
        
        public void UnitEnter(Unit unit)
        {
            if (unit == _unit)
            {
                _spriteRenderer.enabled = false;
                if (interact != null)
                {
                    Timing.RunCoroutine(InteractOnEnter());
                }
            }
        }

        private IEnumerator<float> InteractOnEnter()
        {
            // Yields every frame until the nav agent reports it is no longer moving.
            yield return Timing.WaitUntilFalse(()=> _unit.turnBasedNavAgent.IsMoving);
            // Re-checked after the wait because SetTarget may have cleared interact meanwhile, and
            // the unit must be within the interactable's range.
            if (interact != null && interact.interactable != null && interact.interactable.IsInRange(_unit))
            {
                interact.interactable.OnMouseUp();
                // Cleared so the same interaction fires only once per arrival.
                interact = null;
            }
        }
        
        public void UnitLeave(Unit unit)
        {
            if (unit == _unit)
            {
                _spriteRenderer.enabled = true;
            }
        }

        /// <summary>
        /// Only the owning unit is sent, and it heads to wherever the marker currently sits.
        /// </summary>
        public void MoveUnit(Unit unit, bool inIn)
        {
            if (unit == _unit)
            {
                _unit.turnBasedNavAgent.MoveTo(transform.position);
            }
        }
    }

    [Serializable]
    public class Interact
    {
        public Interactable interactable;
    }
}
