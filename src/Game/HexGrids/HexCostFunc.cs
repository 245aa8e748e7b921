using Game.Battle.BattleUnits;

namespace Game.HexGrids
{
    /// <summary>
    /// Cost for the battle unit to enter a hex.
    /// </summary>
    public delegate float HexCostFunc(HexCoordinates hexCoordinates, BattleUnit battleUnit);
}
