namespace Game.World.Items.Resources
{
    /// <summary>
    /// Kind of resource; inventories, costs and saves match resources by it.
    /// </summary>
    public enum ResourceType
    {
        Gold,
        Wood,
        Stone,
    }
}
