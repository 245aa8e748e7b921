/*
 * Pairs a float with the StatisticsData that gives it a type and display rules, and turns it into
 * display text and a colour.
 */
using System;
using UnityEngine;

namespace Game.World.GameObjectStatistics
{
    [Serializable]
    public class StatisticsValue : IEquatable<StatisticsValue>
    {
        public float value;
        [HideInInspector] public StatisticsData statisticsData;

        public StatisticsValue()
        {
        }
        
        /// <summary>
        /// Copies the value and shares the same StatisticsData reference.
        /// </summary>
        public StatisticsValue(StatisticsValue statisticsValue)
        {
            value = statisticsValue.value;
            statisticsData = statisticsValue.statisticsData;
        }

        public StatisticsValue(float value, StatisticsData statisticsData)
        {
            this.value = value;
            this.statisticsData = statisticsData;
        }

        public StatisticsValue(StatisticsData statisticsData)
        {
            value = 0f;
            this.statisticsData = statisticsData;
        }

        /// <summary>
        /// Two values are equal only when both have data, their types match and the floats are
        /// exactly equal. Missing data on either side gives false.
        /// </summary>
        public bool Equals(StatisticsValue other)
        {
            if (statisticsData == null || other.statisticsData == null)
            {
                return false;
            }
            return statisticsData.statisticsType == other.statisticsData.statisticsType && value == other.value;
        }

        public string ToDisplayString()
        {
            // Percentages are stored as fractions and scaled by 100 before rounding, so 0.25
            // displays as "25%".
            if (!statisticsData.isPercentage) return value.ToString();
            return $"{Mathf.Round(value * 100)}%";
        }

        public Color GetDisplayColor()
        {
            var blueish = Color.green;
            var reddish = Color.red;
            var neutral = Color.white;
            // Zero shows white. Otherwise green marks a favourable value and red an unfavourable
            // one. negativeValueIsPositive flips which sign counts as favourable, so -2 shows
            // green when it is set.
            if (Math.Abs(value) < Mathf.Epsilon)
            {
                return neutral;
            }
            if (statisticsData.negativeValueIsPositive)
            {
                return value < 0 ? blueish : reddish;
            }
            return value > 0 ? blueish : reddish;
        }
        
        
    }
}
