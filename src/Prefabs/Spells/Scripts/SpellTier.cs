namespace Prefabs.Spells.Scripts
{
    /// <summary>
    /// Tier of a spell; no values are named in code.
    /// </summary>
    public enum SpellTier
    {
    }
}
