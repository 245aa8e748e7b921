/*
 * Fills a creature tooltip panel from either a CreatureData template or a live Creature, then
 * hands the description text to the base ToolTip. Show picks the statistics source, sets the
 * title, tier color and icon, and rebuilds the skill views from the data's skills. Only for a live
 * creature does it also rebuild effect views from its non-skill modifiers and buffs. Old views are
 * cleared before new ones are made, because the same panel is reused between shows.
 */
using System;
using System.Text;
using Game.World.GameObjectStatistics;
using Game.World.Players.Units.BattleUnits.Creatures;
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
    public class CreatureToolTip : ToolTip
    {
        [SerializeField] protected TextMeshProUGUI title;
        [SerializeField] protected Image image;
        [SerializeField] protected StatisticsView statisticsView;
        [SerializeField] protected RecruitUnitSkillView recruitUnitSkillViewPrefab;
        [SerializeField] protected Transform skillTransform;
        [SerializeField] protected Transform effectsTransform;
        [SerializeField] protected EffectView effectViewPrefab;

        public override ToolTipType ToolTipType => ToolTipType.Creature;

        /// <summary>
        /// Accepts CreatureData, which gives base statistics and no effects, or a Creature, which
        /// gives its current statistics plus effects; any other item, including null, returns with
        /// the panel unchanged and without calling base.Show.
        /// </summary>
        public override void Show(Vector3 position, object item, float height = 0)
        {
            Statistics statistics = null;
            var creatureData = item as CreatureData;

            Creature creature = null;
            
            // CreatureData is tried first; a Creature is unwrapped to its creatureData so both
            // paths share the layout code below.
            if (creatureData == null)
            {
                creature = item as Creature;
                if (creature == null)
                {
                    return;    
                }

                statistics = creature.statistics;
                creatureData = creature.creatureData;
            }
            else
            {
                statistics = creatureData.baseStatistics;
            }
            
            title.text = creatureData.creatureName.Translate();
            // A tier outside Tier1 to Tier4 throws here, after title.text is already set and
            // before the statistics, views and base.Show are updated.
            title.color = GetTierColor(creatureData.tier);
            image.sprite = creatureData.icons.sprite;

            statisticsView.Init(statistics);
            // Only the description reaches the base tooltip text; statisticsView shows the
            // statistics.
            var text = GetContent(creatureData);
            
            // Clearing first stops views from piling up when the panel is shown again; Destroy
            // takes effect at the end of the frame, so old and new views sit side by side until
            // then.
            ClearSkills();
            SetSkills(creatureData);
            // Effects are cleared for CreatureData too, so a previous creature's effects do not
            // linger; only a live Creature adds new ones.
            ClearEffects();
            if (creature != null)
            {
                SetEffects(creature);
            }
            
            base.Show(position, text, height);
        }

        /// <summary>
        /// One RecruitUnitSkillView per entry in creatureData.skills, parented under skillTransform
        /// in list order; an empty list leaves the area empty.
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
            // GetComponentsInChildren without includeInactive finds only active views, and it also
            // checks the object of skillTransform itself.
            var views = skillTransform.gameObject.GetComponentsInChildren<RecruitUnitSkillView>();
            foreach (var view in views)
            {
                Destroy(view.gameObject);
            }
        }

        private void SetEffects(Creature creature)
        {
            // Modifiers flagged IsSkill are skipped here; the rest come first and buffs follow,
            // all under effectsTransform.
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
            // Uses the same clearing pattern as ClearSkills, matching EffectView components under
            // effectsTransform.
            var views = effectsTransform.gameObject.GetComponentsInChildren<EffectView>();
            foreach (var view in views)
            {
                Destroy(view.gameObject);
            }
        }
        
        /// <summary>
        /// Wraps GetDescription; a null or whitespace description gives an empty string.
        /// </summary>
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
        /// Example: Tier2 gives cyan and Tier4 gives yellow; values outside the four tiers throw.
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
        /// Left empty, so a Hide call leaves this panel visible; HideClick closes it by
        /// deactivating the object.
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
