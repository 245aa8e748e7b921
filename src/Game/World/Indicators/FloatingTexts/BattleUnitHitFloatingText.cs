/*
 * Formats damage as a coloured rich-text label with a matching icon and pops it through the base
 * FloatingText. For both colour and sprite, critical takes precedence over blocked, and blocked
 * takes precedence over plain damage.
 */
using Game.Battle.BattleUnits.Calculations;
using UnityEngine;

namespace Game.World.Indicators.FloatingTexts
{
    public class BattleUnitHitFloatingText : FloatingText
    {
        [SerializeField] private string dmgColor = "#FF7F50";
        [SerializeField] private string blockedColor = "#FFFFFF";
        [SerializeField] private string criticalColor = "#FF0000";
        
        [SerializeField] private Sprite dmgSprite;
        [SerializeField] private Sprite blockSprite;
        [SerializeField] private Sprite criticalSprite;
        [SerializeField] private Vector3 offset;
        
        /// <summary>
        /// AttackResult supplies the damage and the critical flag. isBlocked stays false on this
        /// path.
        /// </summary>
        public void Pop(Vector3 position, AttackResult attackResult)
        {
            Pop(position, attackResult.Damage, attackResult.IsCritical);
        }

        public void Pop(Vector3 position, float damage, bool isCritical = false, bool isBlocked = false)
        {
            var color = GetDamageColor(isCritical, isBlocked);
            Pop(position + offset, GetText(color, damage, isCritical), GetSprite(isCritical, isBlocked));
        }

        private string GetText(string color, float damage, bool isCritical)
        {
            // Wraps the text in a TextMeshPro color tag, for example <color=#FF0000>Critical
            // 12</color>. The whole string, tags included, then goes through Translate in the base
            // Pop.
            return "<color=" + color + ">" + GetText(damage, isCritical) + "</color>";
        }

        private string GetText(float damage, bool isCritical)
        {
            // Damage is floored, so 12.7 shows as 12 and -0.5 shows as -1.
            var text = Mathf.FloorToInt(damage).ToString();
            if (isCritical)
            {
                text = "Critical " + text;
            }
            return text;
        }

        private Sprite GetSprite(bool isCritical, bool isBlocked)
        {
            if (isCritical)
            {
                return criticalSprite;
            }
            if (isBlocked)
            {
                return blockSprite;
            }
            return dmgSprite;
        }

        private string GetDamageColor(bool isCritical, bool isBlocked)
        {
            if (isCritical)
            {
                return criticalColor;
            }
            if (isBlocked)
            {
                return blockedColor;
            }
            return dmgColor;
        }
    }
}
