namespace Game.World.Players.Units.BattleUnits.Creatures
{
    /// <summary>
    /// Type of a creature; no values are named in code.
    /// </summary>
    public enum CreatureType
    {
    }
}
