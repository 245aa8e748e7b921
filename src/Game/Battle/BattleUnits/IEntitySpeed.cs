namespace Game.Battle.BattleUnits
{
    /// <summary>
    /// Marks an entity that moves at a speed; no members are used.
    /// </summary>
    public interface IEntitySpeed
    {
    }
}
