using Game.Battle.BattleUnits;

namespace Game.HexGrids
{
    /// <summary>
    /// Whether the battle unit may enter a hex; isEndNode is true for a hex the unit would stop on.
    /// </summary>
    public delegate bool HexIsWalkableFunc(HexCoordinates hexCoordinates, BattleUnit battleUnit,
        bool isEndNode);
}
