namespace Game.World.Players.Units.BattleUnits.Creatures
{
    /// <summary>
    /// Tier of a creature; higher tiers count for more power.
    /// </summary>
    public enum CreatureTier
    {
        Tier1,
        Tier2,
        Tier3,
        Tier4,
    }
}
