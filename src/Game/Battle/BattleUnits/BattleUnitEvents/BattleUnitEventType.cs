namespace Game.Battle.BattleUnits.BattleUnitEvents
{
    /// <summary>
    /// Phase of an attack, in the order the phases happen.
    /// </summary>
    public enum BattleUnitEventType
    {
        PreAttack,
        Attack,
        AfterAttack,
        AfterHit,
    }
}
