namespace Game.World.Players.Units.BattleUnits.Creatures
{
    /// <summary>
    /// Outcome of a creature's move-and-attack order.
    /// </summary>
    public enum MoveToAndAttackResultEnum
    {
        NoPath,
        Moved,
        Attacked,
    }
}
