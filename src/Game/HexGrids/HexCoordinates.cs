using UnityEngine;

namespace Game.HexGrids
{
    /// <summary>
    /// A hex position kept in both axial and cube form; every constructor fills both from the one
    /// given.
    /// </summary>
    [System.Serializable]
    public struct HexCoordinates : System.IEquatable<HexCoordinates>
    {
        public static HexCoordinates Zero => new HexCoordinates(0, 0);

        public Vector2Int axialCoords;
        public Vector3Int cubeCoords;
        
        public HexCoordinates(int x, int y)
        {
            axialCoords = new Vector2Int(x, y);
            cubeCoords = HexagonMath.AxialToCube(axialCoords);
        }

        public HexCoordinates(Vector2Int axialCoords)
        {
            this.axialCoords = axialCoords;
            cubeCoords = HexagonMath.AxialToCube(axialCoords);
        }
        
        public HexCoordinates(int x, int y, int z)
        {
            cubeCoords = new Vector3Int(x, y, z);
            axialCoords = HexagonMath.CubeToAxial(cubeCoords);
        }
        
        public HexCoordinates(Vector3Int cubeCoords)
        {
            axialCoords = HexagonMath.CubeToAxial(cubeCoords);
            this.cubeCoords = cubeCoords;
        }

        /// <summary>
        ///  Get distance (number of hexes between 'this' and 'other'.)
        /// </summary>
        public int GetDistance(HexCoordinates other)
        {
            // Cube distance is half the sum of the axis differences, e.g. (0,0,0) to (2,-1,-1)
            // gives (2+1+1)/2 = 2.
            return (Mathf.Abs(cubeCoords.x - other.cubeCoords.x) + Mathf.Abs(cubeCoords.y - other.cubeCoords.y) + Mathf.Abs(cubeCoords.z - other.cubeCoords.z)) / 2;
        }

        /// <summary>
        ///  If two HexCoordinates have same axialCoords in 2D space, then they
        ///  are representing the same hex.
        /// </summary>
        public static bool operator == (HexCoordinates a, HexCoordinates b)
        {
            // Equality uses axial coordinates only, while Equals also compares cube ones; both
            // agree when cube coordinates came from the conversion.
            return a.axialCoords == b.axialCoords;
        }

        public static bool operator != (HexCoordinates a, HexCoordinates b)
        {
            return !(a == b);
        }
        
        /// <summary>
        /// Add methods adds other to current cubeCoordinates.
        /// </summary>
        public static HexCoordinates Add(HexCoordinates a, HexCoordinates b)
        {
            // Built from the cube sum, so axial coordinates are recomputed from the result.
            return new HexCoordinates(a.cubeCoords + b.cubeCoords);
        }
        
        public static HexCoordinates operator + (HexCoordinates a, HexCoordinates b)
        {
            return HexCoordinates.Add(a, b);
        }
        
        public static HexCoordinates Subtract(HexCoordinates a, HexCoordinates b)
        {
            return new HexCoordinates(a.cubeCoords - b.cubeCoords);
        }
        
        /// <summary>
        ///  Scale a current value with 'k'.
        ///  So multiply x-axis of the hex, y and z-axis.
        ///  Basically this scales current hex.
        /// </summary>
        public static HexCoordinates Scale(HexCoordinates a, int k)
        {
            // Multiplies every cube axis by k, e.g. (1,-1,0) * 3 gives (3,-3,0), three hexes along
            // the same direction.
            return new HexCoordinates(a.cubeCoords * k);
        }
        
        public static HexCoordinates operator * (int k, HexCoordinates a)
        {
            return HexCoordinates.Scale(a, k);
        }
        
        public static HexCoordinates operator * (HexCoordinates a, int k)
        {
            return HexCoordinates.Scale(a, k);
        }
       
        /// <summary>
        /// Get distance between two coordinates.
        /// </summary>
        public static int Distance(HexCoordinates a, HexCoordinates b)
        {
            // Same result as GetDistance, taken as the length of the difference.
            return HexCoordinates.Subtract(a, b).Length();
        }
        
        public static HexCoordinates operator - (HexCoordinates a, HexCoordinates b)
        {
            return HexCoordinates.Subtract(a, b);
        }

        /// <summary>
        ///  Returns if current coordinates are equal to another coordinates.
        /// </summary>
        public bool Equals(HexCoordinates other)
        {
            return cubeCoords.Equals(other.cubeCoords) && axialCoords.Equals(other.axialCoords);
        }

        public override bool Equals(object obj)
        {
            if (obj is HexCoordinates)
            {
                var other = (HexCoordinates)obj;
                return this.Equals(other);
            }
            return false;
        }
        
        /// <summary>
        ///  Get length of a coordinates
        /// </summary>
        public int Length()
        {
            // Half the absolute axis sum, e.g. (2,-3,1) has length (2+3+1)/2 = 3.
            return (Mathf.Abs(cubeCoords.x) + Mathf.Abs(cubeCoords.y) + Mathf.Abs(cubeCoords.z)) / 2;
        }
        
        public override string ToString()
        {
            return string.Format("[X: {0}; Y: {1}; Z: {2}]", cubeCoords.x, cubeCoords.y, cubeCoords.z);
        }

        /// <summary>
        /// Hash uses axial coordinates only, matching operator ==; the large odd multiplier keeps
        /// (x, y) and (y, x) apart for normal grid sizes.
        /// </summary>
        public override int GetHashCode()
        {
            // Make sure the hash is different for X and Y
            return (axialCoords.x + 15101) + (axialCoords.y + 15013) * 30011;
        }
    }
}
