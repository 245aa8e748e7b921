// Stand-in for FoW.FogOfWarLegacy (FoW - Fog of War asset): the camera's fog display; holds the team shown.
using UnityEngine;

namespace FoW
{
    /// <summary>Draws nothing; only names the team whose fog the camera shows.</summary>
    public class FogOfWarLegacy : MonoBehaviour
    {
        public int team;
    }
}
