namespace Game.Battle.BattleUnits
{
    /// <summary>
    /// What a battle unit is doing; it accepts new orders only when Idle.
    /// </summary>
    public enum BattleUnitState
    {
        Idle,
        Move,
        Attack,
    }
}
