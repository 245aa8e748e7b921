/*
 * Fills a map tooltip for an artifact. The name, rarity and slot are passed through Translate and
 * the icon is copied. One StatisticsValueView is then spawned under the container for each hero
 * statistic, and the description is handed to the base tooltip as the body. Views left from the
 * previous Show are destroyed first, so the container holds only the current artifact's stats.
 */
using Game.World.GameObjectStatistics;
using Game.World.Items.Artifacts;
using UI.World.PlayerUnits.UnitUI.Info.Statistics;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.ToolTips.Artifacts
{
    public class ArtifactOnMapToolTip : ToolTip
    {
        [SerializeField] protected TMPro.TextMeshProUGUI title;
        [SerializeField] protected TMPro.TextMeshProUGUI rarity;
        [SerializeField] protected TMPro.TextMeshProUGUI slot;
        [SerializeField] protected Image image;

        [SerializeField] private StatisticsValueView statisticsValueViewPrefab;
        [SerializeField] private Transform statisticsContainer;
        
        
        public override ToolTipType ToolTipType => ToolTipType.ArtifactOnMap;

        public override void Show(Vector3 position, object item, float height = 0)
        {
            // Any item that is not ArtifactData leaves the tooltip untouched and unshown.
            if (item is not ArtifactData artifactData)
            {
                return;
            }

            // Must run before SetStats, or each Show would add its views after those of the
            // artifact shown before.
            Clear();
            
            title.text = artifactData.artifactName.Translate();
            rarity.text = artifactData.rarity.ToString().Translate();
            slot.text = artifactData.type.ToString().Translate();
            image.sprite = artifactData.icon;

            SetStats(artifactData);
            
            base.Show(position, artifactData.description, height);
        }

        private void SetStats(ArtifactData artifactData)
        {
            // Only heroStatistics get views here; creature statistics are not listed in this
            // tooltip.
            foreach (var value in artifactData.heroStatistics)
            {
                var statisticValue = Instantiate(statisticsValueViewPrefab, statisticsContainer);
                statisticValue.Init(value);
            }
        }

        private void Clear()
        {
            foreach (var valueView in statisticsContainer.GetComponentsInChildren<StatisticsValueView>())
            {
                Destroy(valueView.gameObject);      
            }
        }

    }
}
