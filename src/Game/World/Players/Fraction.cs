namespace Game.World.Players
{
    /// <summary>
    /// Faction of a player, building or unit. Starts at 1: the player setup dropdown shows
    /// (int)fraction - 1.
    /// </summary>
    public enum Fraction
    {
        Poland = 1,
        USA,
        Russia,
        Germany,
        China,
        UK,
        Polandball,
        Neutral,
    }
}
