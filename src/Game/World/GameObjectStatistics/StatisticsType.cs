namespace Game.World.GameObjectStatistics
{
    /// <summary>
    /// Kind of a statistic value; StatisticsData assets and Statistics look values up by it.
    /// </summary>
    public enum StatisticsType
    {
        Health,
        MaxHealth,
        Mana,
        MaxMana,
        ManaRegen,
        Strenght,
        SpellPower,
        Damage,
        DamageRange,
        Armor,
        ArmorPenetration,
        CriticalChance,
        CriticalDamage,
        AttackRange,
        AttacksBack,
        MovmentRange,
        MovmentSpeed,
        Priority,
        Experience,
    }
}
