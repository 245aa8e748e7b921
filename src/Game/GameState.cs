namespace Game
{
    /// <summary>
    /// Which manager runs the scene; GameManager enables the manager mapped to the current state.
    /// Play is the world map being played: PlayerUnitHandler checks it while World is set.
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
