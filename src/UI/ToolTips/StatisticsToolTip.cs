using Game.World.GameObjectStatistics;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.ToolTips
{
    /// <summary>
    /// Tooltip for a statistic. It expects a StatisticsValue with its data set.
    /// </summary>
    public class StatisticsToolTip : ToolTip
    {
        [SerializeField] protected TextMeshProUGUI title;
        [SerializeField] protected Image image;
        public override ToolTipType ToolTipType => ToolTipType.Statistics;

        public override void Show(Vector3 position, object item, float height = 0)
        {
            StatisticsValue statisticsValue = item as StatisticsValue;
            title.text = statisticsValue.statisticsData.statisticsName.Translate();
            image.sprite = statisticsValue.statisticsData.icon;
            base.Show(position, statisticsValue.statisticsData.description, height);
        }
    }
}
