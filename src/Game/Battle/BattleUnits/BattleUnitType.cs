namespace Game.Battle.BattleUnits
{
    /// <summary>
    /// Kind of battle unit; modifiers and taunts filter by it.
    /// </summary>
    public enum BattleUnitType
    {
        Creature,
        Hero,
    }
}
