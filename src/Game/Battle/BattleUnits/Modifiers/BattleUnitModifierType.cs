namespace Game.Battle.BattleUnits.Modifiers
{
    /// <summary>
    /// Whether a modifier helps or harms its unit.
    /// </summary>
    public enum BattleUnitModifierType
    {
        Positive,
        Negative,
    }
}
