/*
 * Serializable integer pair holding lower and upper bounds, used for counts such as units killed.
 */
using System;

namespace Game.Battle.BattleUnits.Calculations
{
    [Serializable]
    public struct MinMaxValueI
    {
        public int min;
        public int max;

        public MinMaxValueI(int min, int max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
