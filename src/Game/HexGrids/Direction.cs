namespace Game.HexGrids
{
    /// <summary>
    /// Hex direction, in the order of HexagonMath's axial offsets (SE, E, NE, NW, W, SW).
    /// Any stands for either side when a wide unit passes through a hex.
    /// </summary>
    public enum Direction
    {
        SE,
        E,
        NE,
        NW,
        W,
        SW,
        Any,
    }
}
