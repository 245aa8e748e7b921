/*
 * Fills the unit skill tooltip from a UnitSkill: translated title and icon, with the description
 * handed to the base ToolTip.Show for translation, positioning and activation.
 */
using Game.World.Players.Units.UnitSkills;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.ToolTips
{
    public class SkillToolTip : ToolTip
    {
        [SerializeField] protected TextMeshProUGUI title;
        [SerializeField] protected Image image;
        public override ToolTipType ToolTipType => ToolTipType.Skill;

        public override void Show(Vector3 position, object item, float height = 0)
        {
            UnitSkill data = item as UnitSkill;
            title.text = data.title.Translate();
            image.sprite = data.icon;
            base.Show(position, data.description, height);
        }
    }
}
