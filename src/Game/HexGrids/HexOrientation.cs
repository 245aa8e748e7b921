namespace Game.HexGrids
{
    /// <summary>
    /// Whether hexes have a pointed or a flat top.
    /// </summary>
    public enum HexOrientation
    {
        PointyTop,
        FlatTop,
    }
}
