/*
 * Turns a start and a destination into a TurnPath split by movement points. GetPath snaps the
 * destination to the nearest walkable node and keeps the start's z. It then waits frame by frame
 * until the PathFinder request is ready and lets TurnPath.Init divide the result using the points
 * left and the per-turn maximum.
 */
using System.Collections.Generic;
using Game.World.GameManagers;
using MEC;
using Pathfinding;
using UnityEngine;

namespace Game.World.Players.Units.PathFinders
{
    /// <summary>
    /// Calculates path from point A to point B for current unit.
    /// Also contains information about penalties for different terrain and geo objects.
    /// </summary>
    public class TurnBasedPathFinder : MonoBehaviourSingleton<TurnBasedPathFinder>
    {
        public int[] tagPenalties;

        private void Awake()
        {
        }

        public Vector3 GetClosest(Vector3 start, Vector3 end)
        {
            var node = PathFinder.Instance.GetClosest(end, (x) => { return x.Walkable; }, start);

            return node?.worldPosition ?? end;
        }

        public IEnumerator<float> GetPath(Vector3 start, Vector3 end, float pointsLeft, float maxCostPerTurn,
            TurnPath turnPath, Unit unit)
        {
            // When start and end match in x and y, the TurnPath is built from an empty path with
            // the requested end.
            if (Vector2.Distance(start, end) <= float.Epsilon)
            {
                turnPath.Init(end, PathFinder.Instance.GetEmpty(), pointsLeft, maxCostPerTurn);

                yield break;
            }

            var node = PathFinder.Instance.GetClosest(end, x => x.Walkable, start);

            if (node != null)
            {
                end = node.worldPosition;
            }

            end.z = start.z;

            var path = PathFinder.Instance.GetPath(start, end, unit);

            while (!path.IsReady)
            {
                yield return Timing.WaitForOneFrame;
            }

            turnPath.Init(end, path, pointsLeft, maxCostPerTurn);
        }
    }
}
