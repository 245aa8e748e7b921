/*
 * Fills the battle-unit skill tooltip from a BattleUnitModifier. The translated modifier name
 * becomes the title and its icon the image. Its description goes to the base ToolTip.Show, which
 * translates it, places the tooltip and activates it.
 */
using Game.Battle.BattleUnits.Modifiers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Utils.Extensions;

namespace UI.ToolTips
{
    public class BattleUnitSkillToolTip : ToolTip
    {
        [SerializeField] protected TextMeshProUGUI title;
        [SerializeField] protected Image image;
        public override ToolTipType ToolTipType => ToolTipType.BattleUnitSkill;

        public override void Show(Vector3 position, object item, float height = 0)
        {
            BattleUnitModifier data = item as BattleUnitModifier;
            title.text = data.modifierName.Translate();
            image.sprite = data.icon;
            base.Show(position, data.description, height);
        }
    }
}
