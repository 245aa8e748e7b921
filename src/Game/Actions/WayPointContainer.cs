using System.Collections.Generic;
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
    }
}
