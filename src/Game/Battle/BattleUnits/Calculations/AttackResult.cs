/*
 * Outcome of one resolved attack: damage dealt, units killed, and whether it was blocked or
 * critical.
 */
namespace Game.Battle.BattleUnits.Calculations
{
    public class AttackResult
    {
        public float Damage { get; set; }
        public int UnitsDied { get; set; }
        public bool IsBlocked { get; set; }
        public bool IsCritical { get; set; }
    }
}
