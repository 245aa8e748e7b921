/*
 * Serializable float pair holding the lower and upper bound of a rolled or previewed quantity.
 */
using System;

namespace Game.Battle.BattleUnits.Calculations
{
    [Serializable]
    public struct MinMaxValue
    {
        public float min;
        public float max;

        public MinMaxValue(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }
}
