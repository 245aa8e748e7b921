namespace Prefabs.Spells.Scripts
{
    /// <summary>
    /// Spell category; the spell book filters by its name.
    /// </summary>
    public enum SpellType
    {
        Damage,
    }
}
