/*
 * Builds the rich-text body of an artifact tooltip and passes it to the base tooltip, with the
 * title tinted by rarity. The body is a description section followed by hero and creature
 * statistics sections, each under a cyan header. Each statistic line gives its name and a value
 * colored by whether the change helps or hurts. Percentage values are scaled by 100.
 */
using System;
using System.Text;
using Game.World.GameObjectStatistics;
using Game.World.Items.Artifacts;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.ToolTips.Artifacts
{
    public class ArtifactToolTip : ToolTip
    {
        [SerializeField] protected TMPro.TextMeshProUGUI title;
        [SerializeField] protected TMPro.TextMeshProUGUI slot;
        [SerializeField] protected Image image;

        public override ToolTipType ToolTipType => ToolTipType.ArtifactData;

        public override void Show(Vector3 position, object item, float height = 0)
        {
            // Non-artifact items are ignored and nothing is shown.
            if (item is not ArtifactData artifactData)
            {
                return;
            }

            title.text = artifactData.artifactName.Translate();
            title.color = GetRarityColor(artifactData.rarity);
            image.sprite = artifactData.icon;
            slot.text = artifactData.type.ToString().Translate();
            string content = GetContent(artifactData);
            base.Show(position, content, height);
        }

        private string GetContent(ArtifactData artifactData)
        {
            StringBuilder sb = new StringBuilder();
            // The order here sets the layout: description first, then statistics. Either part may
            // be an empty string.
            sb.Append(GetDescription(artifactData));
            sb.Append(GetStatistics(artifactData));

            return sb.ToString();
        }

        private string GetDescription(ArtifactData artifactData)
        {
            StringBuilder sb = new StringBuilder();
            // A null, empty or whitespace-only description adds no header at all, so the body then
            // starts with the statistics.
            if (!string.IsNullOrWhiteSpace(artifactData.description))
            {
                AddHeader(sb, "Description:");
                sb.Append(artifactData.description).AppendLine().AppendLine();
            }

            return sb.ToString();
        }

        private string GetStatistics(ArtifactData artifactData)
        {
            StringBuilder sb = new StringBuilder();

            // A null or empty statistics list skips its whole section, so an artifact with no
            // stats adds nothing after the description.
            if (artifactData.heroStatistics != null && artifactData.heroStatistics.Count > 0)
            {
                AddHeader(sb, "Hero statistics:");
                sb.Append(GetStatistics(artifactData.heroStatistics)).AppendLine();
            }

            if (artifactData.creatureStatistics != null && artifactData.creatureStatistics.Count > 0)
            {
                AddHeader(sb, "Creature statistics:");
                sb.Append(GetStatistics(artifactData.creatureStatistics)).AppendLine();
            }

            return sb.ToString();
        }

        private void AddHeader(StringBuilder sb, string text)
        {
            // TextMeshPro rich-text tags: size 20, cyan and bold, followed by a line break.
            sb.Append("<size=20><color=#00FFFF><b>").Append(text).Append("</b></color></size>").AppendLine();
        }

        private string GetStatistics(Statistics statistics)
        {
            var sb = new StringBuilder();

            foreach (var value in statistics)
            {
                sb.Append(value.statisticsData.name + ": " + GetStatisticValue(value)).AppendLine();
            }

            return sb.ToString();
        }

        private string GetStatisticValue(StatisticsValue statisticsValue)
        {
            // Percentage stats are stored as fractions: 0.15 shows as 15% and -0.1 as -10%. Other
            // values use plain ToString.
            var value = statisticsValue.statisticsData.isPercentage
                ? $"{Mathf.Round(statisticsValue.value * 100)}%"
                : statisticsValue.value.ToString();
            return "<color=" + GetColor(statisticsValue) + ">" + value + "</color>";
        }

        private string GetColor(StatisticsValue statisticsValue)
        {
            string red = "#FF0000";
            string green = "#00FF00";

            // Green marks a change that is good for the holder. For stats flagged
            // negativeValueIsPositive the colors swap, so -5 shows green and +5 shows red. A value
            // of exactly zero is white.
            if (statisticsValue.value < 0)
            {
                if (statisticsValue.statisticsData.negativeValueIsPositive)
                {
                    return green;
                }

                return red;
            }

            if (statisticsValue.value > 0)
            {
                if (statisticsValue.statisticsData.negativeValueIsPositive)
                {
                    return red;
                }

                return green;
            }

            return "#FFFFFF";
        }

        private Color GetRarityColor(Rarity rarity)
        {
            switch (rarity)
            {
                case Rarity.Common:
                    return Color.white;
                case Rarity.Rare:
                    return Color.cyan;
                case Rarity.Epic:
                    return Color.magenta;
                case Rarity.Legendary:
                    return Color.yellow;
                default:
                    // Any rarity other than the four handled here throws. Show then stops after
                    // the title text, before the icon, slot and body are set.
                    throw new ArgumentOutOfRangeException(nameof(rarity), rarity, null);
            }
        }
    }
}
