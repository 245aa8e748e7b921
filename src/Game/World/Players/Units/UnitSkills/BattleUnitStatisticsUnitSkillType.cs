namespace Game.World.Players.Units.UnitSkills
{
    /// <summary>
    /// Whose statistics a statistics skill raises: the hero (BattleUnit or Hero) or the creatures.
    /// </summary>
    public enum BattleUnitStatisticsUnitSkillType
    {
        BattleUnit,
        Hero,
        Creature,
    }
}
