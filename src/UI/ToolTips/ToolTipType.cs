namespace UI.ToolTips
{
    /// <summary>
    /// Kind of tooltip; ToolTipManager keeps one tooltip per kind.
    /// </summary>
    public enum ToolTipType
    {
        Default,
        ArtifactData,
        ArtifactOnMap,
        Creature,
        CreatureOnMap,
        DamageIndicator,
        UnitOnMap,
        CastleOnMap,
        BuildingOnMap,
        BuildingInCastle,
        ResourceOnMap,
        Skill,
        Spell,
        BattleUnitSkill,
        Statistics,
    }
}
