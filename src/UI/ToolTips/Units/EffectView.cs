/*
 * Shows the icon of a single buff or battle unit modifier by copying its icon sprite into the
 * Image.
 */
using Game.Battle.BattleUnits.Modifiers;
using Testowe.Spele;
using UnityEngine;
using UnityEngine.UI;

namespace UI.ToolTips.Units
{
    public class EffectView : MonoBehaviour
    {
        public Image image;

        public void Init(Buff buff)
        {
            image.sprite = buff.icon;
        }
        
        public void Init(BattleUnitModifier battleUnitModifier)
        {
            image.sprite = battleUnitModifier.icon;
        }
    }
}
