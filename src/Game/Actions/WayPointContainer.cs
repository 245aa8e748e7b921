using System;
using System.Collections.Generic;
using System.Linq;
using SI;
using UnityEngine;

namespace Game.Actions
{
    /// <summary>
    /// Collects the WayPoint children of this object on Awake.
    /// </summary>
    public class WayPointContainer : MonoBehaviour
    {
        public Color wayPointColor = Color.cyan;
        public bool show = true;

        private WayPoint[] wayPoints;

        public WayPoint[] WayPoints => wayPoints;

        public List<WayPointContainer> followUpWithContainers;

        private void Awake()
        {
            if (wayPoints == null)
            {
                wayPoints = new WayPoint[0];
            }
            // This replaces the empty array set just above.
            wayPoints = GetComponentsInChildren<WayPoint>();
        }

        /// <summary>
        /// The waypoint nearest to position that passes filter, skipping those still waiting in
        /// the search history (an entry counts again once IsValidToCheck); null when none is left.
        /// </summary>
        public WayPoint GetClosest(Vector3 position, List<WayPointSearchData> searched, Func<WayPoint, bool> filter)
        {
            if (wayPoints == null)
            {
                return null;
            }

            return wayPoints
                .Where(x => x != null && searched.All(s => s.id != x.id || s.IsValidToCheck()) && filter(x))
                .OrderBy(x => Vector3.Distance(position, x.transform.position))
                .FirstOrDefault();
        }
    }
}
