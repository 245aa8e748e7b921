/*
 * Holds one creature's battle record: the creature, how many it lost, and its slot index.
 */
using Game.Battle.BattleUnits;

namespace Game.Battle
{
    public class BattleResultBattleUnit
    {
        public BattleResultBattleUnit()
        {
        }

        public BattleUnit BattleUnit { get; set; }
        public int UnitsLost { get; set; }
        public int Slot { get; set; }
    }
}
