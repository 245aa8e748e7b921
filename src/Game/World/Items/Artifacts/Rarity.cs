namespace Game.World.Items.Artifacts
{
    /// <summary>
    /// Rarity of an artifact; it sets the tooltip colour.
    /// </summary>
    public enum Rarity
    {
        Common,
        Rare,
        Epic,
        Legendary,
    }
}
