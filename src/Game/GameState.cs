namespace Game
{
    /// <summary>
    /// Which manager runs the scene; GameManager enables the manager mapped to the current state.
    /// Play is the world map's state under the name PlayerUnitHandler reads.
    /// </summary>
    public enum GameState
    {
        World,
        Battle,
        Castle,
        GameWon,
        GameLost,
        Play = World,
    }
}
