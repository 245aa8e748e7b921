// Stand-in for FoW.HideInFog (FoW - Fog of War asset): tells whether its object is out of a team's fog.
using UnityEngine;

namespace FoW
{
    /// <summary>
    /// Visible when the fog of the viewing <see cref="team"/> at the object's position is below
    /// <see cref="minFogStrength"/> of full fog; with no such team there is no fog.
    /// </summary>
    public class HideInFog : MonoBehaviour
    {
        public int team;
        public float minFogStrength = 0.2f;

        public bool IsVisible()
        {
            FogOfWarTeam fog = FogOfWarTeam.GetTeam(team);
            return fog == null || fog.GetFogValue(transform.position) < minFogStrength * 255;
        }
    }
}
