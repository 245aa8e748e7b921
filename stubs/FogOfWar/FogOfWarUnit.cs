// Stand-in for FoW.FogOfWarUnit (FoW - Fog of War asset): clears its team's fog within a circle.
using System.Collections.Generic;
using UnityEngine;

namespace FoW
{
    /// <summary>
    /// Clears the fog of team <see cref="Team"/> within <see cref="circleRadius"/> world units of
    /// its position; registered with the fog while enabled.
    /// </summary>
    public class FogOfWarUnit : MonoBehaviour
    {
        internal static readonly List<FogOfWarUnit> Registered = new List<FogOfWarUnit>();

        public float circleRadius = 5f;

        static FogOfWarUnit()
        {
            EngineLoop.Resetting += () => Registered.Clear();
        }

        public int Team { get; set; }

        private void OnEnable()
        {
            Registered.Add(this);
        }

        private void OnDisable()
        {
            Registered.Remove(this);
        }
    }
}
