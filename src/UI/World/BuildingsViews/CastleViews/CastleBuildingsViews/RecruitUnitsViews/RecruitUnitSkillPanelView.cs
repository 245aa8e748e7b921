/*
 * Fills a panel with one skill icon view for each skill of a creature. The previous creature's
 * views are removed first, so calling Init again replaces the icons instead of adding to them.
 */
using Game.World.Players.Units.BattleUnits.Creatures;
using UI.ToolTips;
using UnityEngine;

namespace UI.World.BuildingsViews.CastleViews.CastleBuildingsViews.RecruitUnitsViews
{
    public class RecruitUnitSkillPanelView : MonoBehaviour
    {
        [SerializeField] private RecruitUnitSkillView recruitUnitSkillViewPrefab;
        [SerializeField] private Transform targetTransform;


        public void Init(CreatureData creatureData)
        {
            Clear();

            foreach (var skill in creatureData.skills)
            {
                Instantiate(recruitUnitSkillViewPrefab, targetTransform).Init(skill);                
            }
        }

        /// <summary>
        /// Destroy takes effect only at the end of the frame, but the old views are collected
        /// before any new ones are instantiated, so the new views are not caught.
        /// </summary>
        private void Clear()
        {
            var views = GetViews();
            foreach (var v in views)
            {
                Destroy(v.gameObject);
            }
        }

        private RecruitUnitSkillView[] GetViews()
        {
            return targetTransform.GetComponentsInChildren<RecruitUnitSkillView>();
        }
    }
}
