/*
 * Coordinate math for an axial hex grid: neighbour offsets, the direction between hexes, hex
 * sizes, conversion between axial coordinates and world positions for pointy-top and flat-top
 * layouts, cube rounding, and range enumeration. The Directions table drives GetNeighbours and the
 * left and right lookups, which index it by Direction values, so the enum's integer values must
 * match the table order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.HexGrids
{
    public static class HexagonMath
    {
        private static readonly HexCoordinates[] Directions = {
                new HexCoordinates(0, 1),//SE
                new HexCoordinates(1, 0),//E
                new HexCoordinates(1, -1),//NE
                new HexCoordinates(0, -1),//NW
                new HexCoordinates(-1, 0),//W
                new HexCoordinates(-1, 1),//SW
        };
        
        /// <summary>
        /// Classifies the axial difference by sign: zero x gives SE for y ≥ 0 else NW, negative x
        /// gives W for y ≤ 0 else SW, positive x gives E for y ≥ 0 else NE. Identical hexes yield
        /// SE; (0,0) to (2,-1) gives NE.
        /// </summary>
        public static Direction GetDirection(HexCoordinates from, HexCoordinates to)
        {
            HexCoordinates diff =  to - from;
            if (diff.axialCoords.x == 0)
            {
                if (diff.axialCoords.y >= 0)
                {
                    return Direction.SE;
                }
                return Direction.NW;
            }

            if (diff.axialCoords.x < 0)
            {
                if (diff.axialCoords.y <= 0)
                {
                    return Direction.W;
                }
                return Direction.SW;
            }
            
            if (diff.axialCoords.y >= 0)
            {
                return Direction.E;
            }
            return Direction.NE;
        }
        
        /// <summary>
        /// Width and height of one hex for a center-to-corner scale: scale 1 pointy-top gives about
        /// (1.732, 2), and HexScale turns that size back into 1.
        /// </summary>
        public static Vector2 HexSize(HexOrientation hexOrientation, float scale)
        {
            switch (hexOrientation)
            {
                case HexOrientation.PointyTop:
                    return new Vector2(Mathf.Sqrt(3) * scale, 2 * scale);

                case HexOrientation.FlatTop:
                    return new Vector2(2 * scale, Mathf.Sqrt(3) * scale);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static float HexScale(HexOrientation hexOrientation, Vector2 hexSize)
        {
            switch (hexOrientation)
            {
                case HexOrientation.PointyTop:
                    return hexSize.y / 2;

                case HexOrientation.FlatTop:
                    return hexSize.x / 2;

                default:
                    throw new ArgumentOutOfRangeException(nameof(hexOrientation), hexOrientation, null);
            }
        }
        
        /// <summary>
        /// Axial to world position: pointy-top (1,0) at scale 1 maps to about (1.732, 0), and (0,1)
        /// to about (0.866, 1.5); z is always 0.
        /// </summary>
        public static Vector3 ToPosition(float scale, HexOrientation hexOrientation, HexCoordinates hexCoordinates)
        {
            float x = scale;
            float y = scale;
            var sqrt = Mathf.Sqrt(3);
            
            switch (hexOrientation)
            {
                case HexOrientation.PointyTop:
                
                    x *= sqrt * hexCoordinates.axialCoords.x + sqrt / 2 * hexCoordinates.axialCoords.y;
                    y *= 1.5f * hexCoordinates.axialCoords.y;
                    break;

                case HexOrientation.FlatTop:
                
                    x *= 1.5f * hexCoordinates.axialCoords.x;
                    y *= sqrt / 2 * hexCoordinates.axialCoords.x + sqrt * hexCoordinates.axialCoords.y;
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(hexOrientation), hexOrientation, null);
            }

            return new Vector3(x, y, 0);
        }

        /// <summary>
        /// Inverse of ToPosition yielding fractional axial coordinates, which need rounding because
        /// a point inside a hex lies between integers; (1.732, 0) at scale 1 gives x ≈ 1, y = 0.
        /// </summary>
        public static HexCoordinates ToHexCoordinates(float scale, HexOrientation hexOrientation, Vector3 position)
        {
            float x = 0;
            float y = 0;
            
            switch (hexOrientation)
            {
                case HexOrientation.PointyTop:
                    x = (Mathf.Sqrt(3) / 3f * position.x - 1f / 3f * position.y) / scale;
                    y = (2f / 3f * position.y) / scale;
                    break;

                case HexOrientation.FlatTop:
                    x = (2f / 3f * position.x) / scale;
                    y = (-1f / 3f * position.x + Mathf.Sqrt(3) / 3f * position.y) / scale;
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(hexOrientation), hexOrientation, null);
            }

            // Cube coordinates
            return RoundToHexCoordinates(x, -x - y, y);
        }

        /// <summary>
        /// Rounds each cube component, then recomputes the one with the largest rounding error from
        /// the other two so the sum stays zero; a tie never selects x. Example: (0.6, -1.2, 0.6)
        /// rounds to (1, -1, 1), x and z both err by 0.4, so z becomes 0, giving (1, -1, 0).
        /// </summary>
        public static HexCoordinates RoundToHexCoordinates(float x, float y, float z)
        {
            var rX = Mathf.RoundToInt(x);
            var rY = Mathf.RoundToInt(y);
            var rZ = Mathf.RoundToInt(z);

            var xDiff = Mathf.Abs(rX - x);
            var yDiff = Mathf.Abs(rY - y);
            var zDiff = Mathf.Abs(rZ - z);

            if (xDiff > yDiff && xDiff > zDiff)
            {
                rX = -rY - rZ;
            }
            else if (yDiff > zDiff)
            {
                rY = -rX - rZ;
            }
            else
            {
                rZ = -rX - rY;
            }

            return new HexCoordinates(new Vector3Int(rX, rY, rZ));
        }

        /// <summary>
        /// Axial keeps cube x and z; AxialToCube restores the middle value as -x - z, so (2,-1)
        /// becomes (2,-1,-1).
        /// </summary>
        public static Vector2Int CubeToAxial(Vector3Int cube)
        {
            return new Vector2Int(cube.x, cube.z);
        }

        public static Vector3Int AxialToCube(Vector2Int axial)
        {
            return new Vector3Int(axial.x, -axial.x - axial.y, axial.y);
        }

        // Order: Counter-clockwise
        public static HexCoordinates[] GetNeighbours(HexCoordinates coords)
        {
            return new []
            {
                coords + Directions[0],
                coords + Directions[1],
                coords + Directions[2],
                coords + Directions[3],
                coords + Directions[4],
                coords + Directions[5],
            };
        }

        /// <summary>
        /// One step west; GetRightNeighbour gives one step east, and IsWalkable uses these as the
        /// second hex of a larger unit.
        /// </summary>
        public static HexCoordinates GetLeftNeighbour(HexCoordinates coords)
        {
            return coords + Directions[(int)Direction.W];
        }

        public static HexCoordinates GetRightNeighbour(HexCoordinates coords)
        {
            return coords + Directions[(int)Direction.E];
        }

        /// <summary>
        /// Yields every hex within radius by hex distance, including the center once.
        /// </summary>
        public static List<HexCoordinates> GetInRange(HexCoordinates center, int radius)
        {
            var result = new List<HexCoordinates>();
            // For each x the y bounds keep the third cube coordinate within radius, giving
            // 3r(r+1)+1 hexes: 7 for radius 1, 19 for radius 2, none for a negative radius.
            for (var x = -radius; x <= radius; x++)
            {
                for (var y = Mathf.Max(-radius, -x - radius); y <= Mathf.Min(radius, -x + radius); y++)
                {
                    result.Add(center + new HexCoordinates(new Vector2Int(x,y)));
                }
            }

            return result;
        }
    }
}
