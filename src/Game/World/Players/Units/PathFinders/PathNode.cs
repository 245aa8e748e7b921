/*
 * Plain data for one step of a path: a world position and its cost.
 */
using UnityEngine;

namespace Game.World.Players.Units.PathFinders
{
    public class PathNode
    {
        public Vector3 position;
        public float   cost;
        
        public PathNode(Vector3 position, float cost)
        {
            this.position = position;
            this.cost     = cost;
        }
    }
}
