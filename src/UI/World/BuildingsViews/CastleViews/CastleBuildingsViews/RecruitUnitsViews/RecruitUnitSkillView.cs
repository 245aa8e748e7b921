/*
 * Holds one creature skill, shows its icon and forwards tooltip requests for that skill to
 * ToolTipManager.
 */
using Game.Battle.BattleUnits.Modifiers;
using UI.ToolTips;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace UI.World.BuildingsViews.CastleViews.CastleBuildingsViews.RecruitUnitsViews
{
    public class RecruitUnitSkillView : MonoBehaviour
    {
        private BattleUnitModifier _skill;
        [SerializeField] private Image icon;

        public void Init(BattleUnitModifier skill)
        {
            // A null skill leaves the previous skill and icon in place.
            if (skill == null) return;
            _skill = skill;
            icon.sprite = skill.icon;
        }

        public void ShowTooltip(Vector3 position, float height)
        {
            // No tooltip is shown until Init has received a skill.
            if (_skill == null) return;
            ToolTipManager.Instance.ShowBattleUnitSkill(position, _skill, height);
        }
    }
}
