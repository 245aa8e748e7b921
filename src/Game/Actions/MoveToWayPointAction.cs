/*
 * Walks unit through wayPoints in list order on the MEC coroutine scheduler, then destroys every
 * waypoint and itself. OnEnable resets _index and starts _MoveToNext; each step issues a move,
 * waits for it to end, and starts a fresh coroutine for the next index. With no unit, or once the
 * list is empty or used up, Clear runs instead.
 */
using System.Collections.Generic;
using System.Linq;
using Game.World.Players.Units;
using MEC;
using UnityEngine;

namespace Game.Actions
{
    public class MoveToWayPointAction: MonoBehaviour
    {
        [SerializeField]
        private Unit unit;

        [SerializeField]
        private List<WayPoint> wayPoints;

        private int _index;
        
        private void OnEnable()
        {
            _index = 0;
            
            if (unit != null)
            {
                Timing.RunCoroutine(_MoveToNext());
            }
            else
            {
                Clear();
            }
        }

        private IEnumerator<float> _MoveToNext()
        {
            if (wayPoints == null || !wayPoints.Any() || _index >= wayPoints.Count)
            {
                Clear();
                yield break;
            }
         
            unit.turnBasedNavAgent.MoveTo(wayPoints[_index].transform.position);
            
            // The fixed one-second wait comes before IsMoving is polled, so polling starts only
            // after the move was issued.
            yield return Timing.WaitForSeconds(1f);
            yield return Timing.WaitUntilFalse(()=> unit.turnBasedNavAgent.IsMoving);

            _index++;
            // Each step starts a new coroutine rather than looping: with three waypoints, _index
            // runs 0, 1, 2, and the fourth call sees 3 >= Count and clears.
            Timing.RunCoroutine(_MoveToNext());
        }

        private void Clear()
        {
            if (wayPoints != null)
            {
                foreach (WayPoint wayPoint in wayPoints)
                {
                    Destroy(wayPoint.gameObject);
                }
            }
            Destroy(gameObject);
        }
    }
}
