namespace Game.Battle.BattleUnits
{
    /// <summary>
    /// Kind of battle unit: a creature stack or a hero.
    /// </summary>
    public enum BattleUnitType
    {
        Creature,
        Hero,
    }
}
