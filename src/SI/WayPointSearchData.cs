/*
 * Tracks when a waypoint may next be searched. The refresh turn is set a fixed number of turns
 * ahead. Instances compare and hash by the waypoint's id, so sets and dictionaries treat wrappers
 * of the same waypoint as one entry.
 */
using System;
using Game.Actions;
using Game.World.GameManagers;

namespace SI
{
    [Serializable]
    public class WayPointSearchData : IEquatable<WayPointSearchData>
    {
        public int refreshAt = 0;
        public WayPoint wayPoint;
        /// <summary>
        /// The id is read through the wrapped waypoint, so it follows that waypoint's identity.
        /// </summary>
        public Guid id => wayPoint.id;

        public WayPointSearchData(WayPoint wayPoint)
        {
            this.wayPoint = wayPoint;
            SetRefreshAt();
        }

        public void SetRefreshAt()
        {
            // Without shared data the refresh turn is fixed at 8 rather than set relative to the
            // current turn.
            if(SiSharedData.Instance == null) {refreshAt = 0 + 8; return;}
            // With the default of 12, a waypoint set at turn 5 becomes checkable at turn 17.
            refreshAt = TurnManager.Instance.turn + SiSharedData.Instance.refreshWaypointAfter;
        }

        public bool IsValidToCheck()
        {
            // A waypoint is checkable once that turn is reached and only while it still has
            // objects.
            return TurnManager.Instance.turn >= refreshAt && wayPoint.HasObjects;
        }

        /// <summary>
        /// Equality uses only the waypoint id, to match GetHashCode.
        /// </summary>
        public bool Equals(WayPointSearchData other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return id.Equals(other.id);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((WayPointSearchData) obj);
        }

        public override int GetHashCode()
        {
            return id.GetHashCode();
        }
    }
}
