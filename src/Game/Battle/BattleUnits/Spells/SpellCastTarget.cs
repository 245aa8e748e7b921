namespace Game.Battle.BattleUnits.Spells
{
    /// <summary>
    /// What a spell is cast on; None means it takes no target.
    /// </summary>
    public enum SpellCastTarget
    {
        Hex,
        Unit,
        None,
    }
}
