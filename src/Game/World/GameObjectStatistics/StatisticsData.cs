/*
 * Asset that describes one statistic type: its key, icon, display name, description, and how
 * StatisticsValue formats and colours it.
 */
using UnityEngine;

namespace Game.World.GameObjectStatistics
{
    public class StatisticsData : ScriptableObject
    {
        public StatisticsType statisticsType;
        public Sprite icon;
        public string statisticsName;
        public string description;
        public bool isPercentage;
        public bool negativeValueIsPositive;
    }

}
