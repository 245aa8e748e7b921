/*
 * Fills the map variant of the creature tooltip from a live Creature only, then passes the
 * description text to the base ToolTip. It shows the creature's current statistics, its data's
 * skills, and its non-skill modifiers and buffs. Show stores the creature and sets the title, tier
 * color and icon. It then rebuilds the skill and effect views after clearing the ones left from
 * the previous show.
 */
using System;
using System.Text;
using Game.World.GameObjectStatistics;
using Game.World.Players.Units.BattleUnits.Creatures;
using UI;
using UI.ToolTips;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using TMPro;
using UI.World.BuildingsViews.CastleViews.CastleBuildingsViews.RecruitUnitsViews;
using UI.World.PlayerUnits.UnitUI.Info.Statistics;
using Utils.Extensions;
using Object = UnityEngine.Object;

// ReSharper disable once CheckNamespace
namespace UI.ToolTips.Units
{
    public class CreatureToolTipOnMap : ToolTip
    {
        [SerializeField] protected TextMeshProUGUI title;
        [SerializeField] protected Image image;
        [SerializeField] protected StatisticsView statisticsView;
        [SerializeField] protected RecruitUnitSkillView recruitUnitSkillViewPrefab;
        [SerializeField] protected Transform skillTransform;
        [SerializeField] protected Transform effectsTransform;
        [SerializeField] protected EffectView effectViewPrefab;
        
        public override ToolTipType ToolTipType => ToolTipType.CreatureOnMap;
        private Creature _creature;
        
        /// <summary>
        /// Only a Creature is accepted; CreatureData or null returns before anything changes, and
        /// the previous content stays on the panel.
        /// </summary>
        public override void Show(Vector3 position, object item, float height = 0)
        {
            var creature = item as Creature;
            if (creature == null)
            {
                return;
            }

            // Replaced on every accepted Show.
            _creature = creature;
            var creatureData = creature.creatureData;
            
            title.text = creatureData.creatureName.Translate();
            // A tier outside Tier1 to Tier4 throws here, leaving the new title text together with
            // the old icon, statistics and views.
            title.color = GetTierColor(creatureData.tier);
            image.sprite = creatureData.icons.sprite;

            // Uses the creature's current statistics rather than creatureData.baseStatistics.
            statisticsView.Init(creature.statistics);
            var text = GetContent(creatureData);

            // Clear-then-set keeps the panel reusable; destroyed views stay in the hierarchy until
            // the end of the frame.
            ClearSkills();
            SetSkills(creatureData);
            ClearEffects();
            // Effects are rebuilt on every accepted Show, since each accepted item is a live
            // Creature.
            SetEffects(creature);
            
            base.Show(position, text, height);
        }

        /// <summary>
        /// Creates one RecruitUnitSkillView under skillTransform for each skill, in list order.
        /// </summary>
        private void SetSkills(CreatureData creatureData)
        {
            foreach (var skill in creatureData.skills)
            {
                var view = Instantiate(recruitUnitSkillViewPrefab, skillTransform);
                view.Init(skill);
            }
        }
        
        private void ClearSkills()
        {
            if (skillTransform == null)
            {
                return;
            }
            // Only active RecruitUnitSkillView components are found, since includeInactive is not
            // passed.
            var views = skillTransform.gameObject.GetComponentsInChildren<RecruitUnitSkillView>();
            foreach (var view in views)
            {
                Destroy(view.gameObject);
            }
        }

        private void SetEffects(Creature creature)
        {
            // Non-skill modifiers are added first and buffs after them, each as an EffectView
            // under effectsTransform.
            foreach (var skill in creature.GetModifiers().Where(x => !x.IsSkill))
            {
                var view = Instantiate(effectViewPrefab, effectsTransform);
                view.Init(skill);
            }
            // buffs
            foreach (var skill in creature.GetBuffs())
            {
                var view = Instantiate(effectViewPrefab, effectsTransform);
                view.Init(skill);
            }
        }
        
        private void ClearEffects()
        {
            if (effectsTransform == null)
            {
                return;
            }
            // Same pattern for effects: only active EffectView components under effectsTransform
            // are destroyed.
            var views = effectsTransform.gameObject.GetComponentsInChildren<EffectView>();
            foreach (var view in views)
            {
                Destroy(view.gameObject);
            }
        }
        
        private string GetContent(CreatureData creatureData)
        {
            var sb = new StringBuilder();
            sb.Append(GetDescription(creatureData));
            return sb.ToString();
        }
        
        private void AddHeader(StringBuilder sb, string text)
        {
            sb.Append("<size=20><color=#00FFFF><b>")
                .Append(text)
                .Append("</b></color></size>")
                .AppendLine();
        }

        /// <summary>
        /// Returns an empty string when description is null, empty or whitespace, so the base
        /// tooltip gets blank text.
        /// </summary>
        private string GetDescription(CreatureData creatureData)
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(creatureData.description))
            {
                sb.Append(creatureData.description);
            }

            return sb.ToString();
        }
        
        private string GetStatistics(CreatureData creatureData)
        {
            var sb = new StringBuilder();
            AddHeader(sb, "Statistics:");
            sb.Append(GetStatistics(creatureData.baseStatistics)).AppendLine();
            return sb.ToString();
        }
        
        private string GetStatistics(Statistics statistics)
        {
            var sb = new StringBuilder();
            foreach (var statisticValue in statistics)
            {
                sb.Append(statisticValue.statisticsData.name + ": " + GetStatisticValue(statisticValue)).AppendLine();
            }

            return sb.ToString();
        }
        
        private string GetStatisticValue(StatisticsValue statisticsValue)
        {
            var value = statisticsValue.statisticsData.isPercentage
                ? $"{Mathf.Round(statisticsValue.value * 100)}%"
                : statisticsValue.value.ToString();

            return "<color=" + GetColor(statisticsValue) + ">" + value + "</color>";
        }

        private string GetColor(StatisticsValue statisticsValue)
        {
            const string red = "#FF0000";
            const string green = "#00FF00";
            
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
       
        /// <summary>
        /// Maps Tier1 to Tier4 to white, cyan, magenta and yellow; any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private Color GetTierColor(CreatureTier tier)
        {
            switch (tier)
            {
                case CreatureTier.Tier1:
                    return Color.white;
                case CreatureTier.Tier2:
                    return Color.cyan;
                case CreatureTier.Tier3:
                    return Color.magenta;
                case CreatureTier.Tier4:
                    return Color.yellow;
                default:
                    throw new ArgumentOutOfRangeException(nameof(tier), tier, null);
            }
        }

        /// <summary>
        /// Does nothing, so a Hide call leaves the panel open; HideClick deactivates it instead.
        /// </summary>
        public override void Hide()
        {
        }
        

        public void HideClick()
        {
            gameObject.SetActive(false);
        }
    }
}
