namespace GameSelection
{
    /// <summary>
    /// Difficulty of a level. The menus cast a dropdown index to it; no values are named in code.
    /// </summary>
    public enum DifficultyType
    {
    }
}
