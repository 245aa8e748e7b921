/*
 * Holds the result of one path search. Init writes it once, and the getters read under a lock, so
 * a reader on another thread sees the waypoints and both flags together.
 */
using System.Collections.Generic;

namespace Pathfinding
{
    public class Path
    {
        private readonly object lockObj = new object();
        private bool isReady;
        private bool isValid;
        /// <summary>
        /// Set by the finder before the search runs, and read and written without the lock.
        /// </summary>
        public GraphNode Target;
        private List<GraphNode> wayPoints;

        public bool IsReady
        {
            get
            {
                lock (lockObj) {
                    return isReady;
                }
            }
        }

        public bool IsValid
        {
            get
            {
                lock (lockObj) {
                    return isValid;
                }
            }
        }

        public List<GraphNode> WayPoints
        {
            get
            {
                lock (lockObj) {
                    // Returns the stored list itself, and null until Init runs.
                    return wayPoints;
                }
            }
        }

        public void Init(List<GraphNode> nodes, bool isValid)
        {
            lock (lockObj) {
                wayPoints = nodes;
                isReady = true;
                this.isValid = isValid;
            }
        }
    }
}
