namespace Game
{
    /// <summary>
    /// Called when a battle ends, with whether the attacker won.
    /// </summary>
    public delegate void OnBattleEndDelegate(bool attackerWon);
}
