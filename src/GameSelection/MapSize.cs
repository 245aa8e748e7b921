namespace GameSelection
{
    /// <summary>
    /// Size of a level's map, shown in the menus; no values are named in code.
    /// </summary>
    public enum MapSize
    {
    }
}
