/*
 * Holds one side's battle outcome: its world unit, whether it won, XP awarded, and its creature
 * records.
 */
using System.Collections.Generic;
using Game.World.Players.Units;

namespace Game.Battle
{
    public class BattleResultUnit
    {
        public BattleResultUnit()
        {
        }

        public float XpGained { get; set; }
        public bool Won { get; set; }

        public Unit Unit { get; set; }

        public List<BattleResultBattleUnit> BattleUnits { get; set; }
    }
}
