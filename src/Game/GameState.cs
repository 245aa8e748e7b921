namespace Game
{
    /// <summary>
    /// Which manager runs the scene; GameManager enables the manager mapped to the current state.
    /// Play is checked by PlayerUnitHandler but set by no caller.
    /// </summary>
    public enum GameState
    {
        World,
        Battle,
        Castle,
        GameWon,
        GameLost,
        Play,
    }
}
