namespace SaveSystem.SaveItems
{
    /// <summary>
    /// Kind of saved object; it chooses the prefab spawned on load.
    /// </summary>
    public enum SaveItemType
    {
        Object,
        Castle,
    }
}
