namespace SaveSystem.SaveItems
{
    /// <summary>
    /// Kind of saved object; SaveItemTypePrefab pairs a kind with a prefab.
    /// </summary>
    public enum SaveItemType
    {
        Object,
        Castle,
    }
}
