/*
 * Displays one creature stack cell and shows a creature tooltip for occupied cells. It switches
 * between active and inactive backgrounds depending on whether a stack is assigned.
 */
using Game.World.Players.Units.BattleUnits.Creatures;
using UI.ToolTips;
using UnityEngine;
using UnityEngine.UI;

namespace UI.World.PlayerUnits.UnitUI
{
    public class CreatureCountView : MonoBehaviour
    {
        [SerializeField]
        private Sprite activeBg;
        [SerializeField]
        private Sprite inactiveBg;
        [SerializeField]
        private Image bg;
        [SerializeField]
        private Image icon;
        [SerializeField]
        private TMPro.TextMeshProUGUI count;
        [SerializeField]
        private Image countBg;
        [SerializeField]
        private Sprite countActiveBg;
        [SerializeField]
        private Sprite countInactiveBg;

        private CreatureCount _creatureCount;

        /// <summary>
        /// A null stack marks the cell empty: inactive sprites are used and the icon and count are
        /// hidden. The stored null reference also makes ShowToolTip do nothing.
        /// </summary>
        public void Init(CreatureCount creatureCount)
        {
            _creatureCount = creatureCount;
            if (creatureCount == null)
            {
                countBg.sprite = countInactiveBg;
                bg.sprite = inactiveBg;
                icon.gameObject.SetActive(false);
                count.gameObject.SetActive(false);
            }
            else
            {
                countBg.sprite = countActiveBg;
                bg.sprite = activeBg;
                icon.gameObject.SetActive(true);
                count.gameObject.SetActive(true);
                icon.sprite = creatureCount.creatureData.icon;
                count.text = creatureCount.count.ToString();
            }
        }
        
        public void ShowToolTip(Vector3 pos,float height)
        {
            if (_creatureCount == null)
            {
                return;
            }
            // Anchors the tooltip at this cell's transform position and passes height through.
            ToolTipManager.Instance.ShowCreature(transform.position,
                _creatureCount.creatureData,false, height);
        }
    }
}
