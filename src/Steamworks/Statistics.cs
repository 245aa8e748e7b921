namespace Steamworks
{
    /// <summary>
    /// Steam stat ids; the name is the id sent to Steam. Declared in Steamworks, the parent of
    /// SteamAchievementsManager's namespace, so files that import Steamworks.NET keep
    /// Game.World.GameObjectStatistics.Statistics unambiguous.
    /// </summary>
    public enum Statistics
    {
        STAT_KILL_UNITS,
        STAT_DMG,
        STAT_WIN,
    }
}
