/*
 * Base for actions that move a hero toward a target object. It can suggest a waypoint on the way
 * when the target is far off. For each candidate it measures distances in the XY plane, keeps
 * waypoints that lie near the target and add little detour, and chooses the one with the shortest
 * route through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Actions;
using UnityEngine;

namespace SI.SIScriptedActions
{
    [Serializable]
    public abstract class SiPrimaryAction : SiTurnAction
    {
        /// <summary>
        /// A waypoint qualifies only if its distance to the target is at most the hero's distance
        /// to the target times this factor.
        /// </summary>
        public float wayPointDistanceToCastleMultiplier = 1.2f;
        /// <summary>
        /// A waypoint qualifies only if hero-to-waypoint plus waypoint-to-target is at most the
        /// direct distance times this factor, which limits the detour.
        /// </summary>
        public float newDistanceToCastleMultiplier = 1.42f;
        /// <summary>
        /// At or within this distance of the target, GetBestWaypoint suggests no waypoint.
        /// </summary>
        public float distanceToTargetStopMoveTroughWayPoints = 15f;
        public GameObject target;
        public bool canMoveToCloseWaypoints = false;
        
        /// <summary>
        /// Distances for one waypoint: hero to target, waypoint to target, and the length of the
        /// route through the waypoint.
        /// </summary>
        public struct WaypointToTargetDistance
        {
            public readonly WayPoint wayPoint;
            public readonly float distanceToTarget;
            public readonly float distanceWaypointToCastle;
            public readonly float newDistance;

            public WaypointToTargetDistance(HeroUnitSI heroUnitSi, GameObject target, WayPoint wayPoint)
            {
                var heroTransform = heroUnitSi.unit.transform.position;
                var castleTransform = target.transform.position;
                var wayPointTransform = wayPoint.transform.position;
                distanceToTarget = Vector2.Distance(castleTransform, heroTransform);
                distanceWaypointToCastle = Vector2.Distance(wayPointTransform, castleTransform);

                newDistance = Vector2.Distance(wayPointTransform, heroTransform)
                              + distanceWaypointToCastle;
                this.wayPoint = wayPoint;
            }
        }

        /// <summary>
        /// Returns false whenever canMoveToCloseWaypoints is off.
        /// </summary>
        protected virtual bool CanMoveToWayPoint(WaypointToTargetDistance waypointToTargetDistance)
        {
            if(!canMoveToCloseWaypoints) {return false;}
            
            // With the hero 20 from the target, a waypoint qualifies only if it lies within 24 of
            // the target and the route through it is at most 28.4.
            if (waypointToTargetDistance.distanceWaypointToCastle >
                (waypointToTargetDistance.distanceToTarget * wayPointDistanceToCastleMultiplier))
                return false;

            if (waypointToTargetDistance.newDistance >
                (waypointToTargetDistance.distanceToTarget * newDistanceToCastleMultiplier))
                return false;

            return true;
        }

        public virtual WayPoint GetBestWaypoint(HeroUnitSI heroUnitSi, IEnumerable<WayPoint> wayPoint)
        {
            // No waypoint is suggested when the feature is off, the target or hero is missing, or
            // the hero is already close enough.
            if (!canMoveToCloseWaypoints ||
                target == null ||
                heroUnitSi == null ||
                heroUnitSi.unit == null ||
                distanceToTargetStopMoveTroughWayPoints >= Vector2.Distance(heroUnitSi.unit.transform.position, target.transform.position))
            {
                return null;
            }

            // Of the qualifying waypoints, the one with the shortest route through it wins; the
            // result is null if none qualifies.
            return wayPoint.Select(x =>
                    new WaypointToTargetDistance(heroUnitSi, target, x))
                .Where(CanMoveToWayPoint)
                .OrderBy(x => x.newDistance)
                .Select(x => x.wayPoint)
                .FirstOrDefault();
        }

        private WaypointToTargetDistance GetDistanceWaypointToTarget(HeroUnitSI heroUnitSi, WayPoint wayPoint)
        {
            return new WaypointToTargetDistance(heroUnitSi, target, wayPoint);
        }
    }
}
