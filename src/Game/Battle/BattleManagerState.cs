namespace Game.Battle
{
    /// <summary>
    /// Whether a battle is running or has ended.
    /// </summary>
    public enum BattleManagerState
    {
        Battle,
        EndBattle,
    }
}
