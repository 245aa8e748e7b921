/*
 * Preview ranges for an attack: damage, critical damage and chance, block chance, and units
 * killed, each as min and max.
 */
namespace Game.Battle.BattleUnits.Calculations
{
    public class MinMaxAttack
    {
        public MinMaxValue Damage;
        public MinMaxValue CriticalDamage;
        public MinMaxValue CriticalHitChance;
        public MinMaxValue BlockChance;
        public MinMaxValueI UnitsToDie;
        public MinMaxValueI CriticalUnitsToDie;
    }
}
