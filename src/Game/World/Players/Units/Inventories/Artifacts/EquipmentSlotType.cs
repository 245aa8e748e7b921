namespace Game.World.Players.Units.Inventories.Artifacts
{
    /// <summary>
    /// Equipment slot. Equipment indexes its nine-slot array by this value cast to int, so
    /// the values run 0 to 8 in slot order.
    /// </summary>
    public enum EquipmentSlotType
    {
        Weapon,
        Offhand,
        LeftRing,
        RightRing,
        Necklaces,
        Helmet,
        Armor,
        Belt,
        Boots,
    }
}
