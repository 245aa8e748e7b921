// Stand-in for FoW.FogOfWarTeam (FoW - Fog of War asset): one team's fog grid, cleared around its units.
using System.Collections.Generic;
using UnityEngine;

namespace FoW
{
    /// <summary>
    /// Fog over a square map area of <see cref="mapSize"/> world units centred on <see cref="mapOffset"/>
    /// (x/y plane), kept as a <see cref="mapResolution"/>² byte grid: 255 is fogged, 0 is clear.
    /// Cells inside an enabled <see cref="FogOfWarUnit"/> of this team's circle are cleared and stay
    /// cleared (explored). The grid is refreshed every frame and whenever it is read in a new frame.
    /// </summary>
    public class FogOfWarTeam : MonoBehaviour
    {
        private static readonly List<FogOfWarTeam> _teams = new List<FogOfWarTeam>();

        public int team;
        public int mapResolution = 128;
        public float mapSize = 128f;
        public Vector2 mapOffset;
        public byte[] fogValuesTotal;

        private int _refreshedFrame = -1;

        static FogOfWarTeam()
        {
            EngineLoop.Resetting += () => _teams.Clear();
        }

        /// <summary>The first enabled team with this number, or null.</summary>
        public static FogOfWarTeam GetTeam(int team)
        {
            return _teams.Find(t => t.team == team);
        }

        /// <summary>0 (clear) to 255 (fogged); positions off the map are fogged.</summary>
        public byte GetFogValue(Vector3 position)
        {
            Refresh();
            int x = ToCell(position.x - mapOffset.x);
            int y = ToCell(position.y - mapOffset.y);
            if (x < 0 || y < 0 || x >= mapResolution || y >= mapResolution)
            {
                return 255;
            }

            return fogValuesTotal[y * mapResolution + x];
        }

        public void GetTotalFogValues(ref byte[] values)
        {
            Refresh();
            if (values == null || values.Length != fogValuesTotal.Length)
            {
                values = new byte[fogValuesTotal.Length];
            }

            fogValuesTotal.CopyTo(values, 0);
        }

        public void SetTotalFogValues(byte[] values)
        {
            EnsureGrid();
            System.Array.Copy(values, fogValuesTotal, System.Math.Min(values.Length, fogValuesTotal.Length));
        }

        private void Awake()
        {
            EnsureGrid();
        }

        private void OnEnable()
        {
            _teams.Add(this);
        }

        private void OnDisable()
        {
            _teams.Remove(this);
        }

        private void Update()
        {
            _refreshedFrame = -1;
            Refresh();
        }

        private void EnsureGrid()
        {
            if (fogValuesTotal == null || fogValuesTotal.Length != mapResolution * mapResolution)
            {
                fogValuesTotal = new byte[mapResolution * mapResolution];
                System.Array.Fill(fogValuesTotal, (byte)255);
            }
        }

        private int ToCell(float offsetFromCentre)
        {
            return Mathf.FloorToInt((offsetFromCentre / mapSize + 0.5f) * mapResolution);
        }

        /// <summary>Clears the cells under this team's units, once a frame.</summary>
        private void Refresh()
        {
            EnsureGrid();
            if (_refreshedFrame == Time.frameCount)
            {
                return;
            }

            _refreshedFrame = Time.frameCount;
            float cell = mapSize / mapResolution;
            foreach (FogOfWarUnit unit in FogOfWarUnit.Registered)
            {
                if (unit.Team != team)
                {
                    continue;
                }

                Vector3 p = unit.transform.position;
                int r = Mathf.CeilToInt(unit.circleRadius / cell);
                int cx = ToCell(p.x - mapOffset.x);
                int cy = ToCell(p.y - mapOffset.y);
                for (int y = System.Math.Max(cy - r, 0); y <= System.Math.Min(cy + r, mapResolution - 1); y++)
                {
                    for (int x = System.Math.Max(cx - r, 0); x <= System.Math.Min(cx + r, mapResolution - 1); x++)
                    {
                        // Distance from the unit to the cell's centre.
                        float dx = mapOffset.x + ((x + 0.5f) / mapResolution - 0.5f) * mapSize - p.x;
                        float dy = mapOffset.y + ((y + 0.5f) / mapResolution - 0.5f) * mapSize - p.y;
                        if (dx * dx + dy * dy <= unit.circleRadius * unit.circleRadius)
                        {
                            fogValuesTotal[y * mapResolution + x] = 0;
                        }
                    }
                }
            }
        }
    }
}
