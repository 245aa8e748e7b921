namespace Game.Battle.BattleUnits.Spells
{
    /// <summary>
    /// Whose units a spell may target. Spell uses Player, Enemy and Both; HeroSpell uses Friend
    /// and Enemy.
    /// </summary>
    public enum SpellTeamTarget
    {
        Player,
        Enemy,
        Both,
        Friend,
    }
}
