/*
 * Confirmation panel for removing a creature stack from a slot: Open shows the stack's icon and
 * count and remembers the slot, Delete forwards to that slot's Delete and then hides the panel,
 * and Close only hides it.
 */
using System.Linq;
using UI.World.PlayerUnits.UnitUI.Info.Creatures;
using UnityEngine;
using UnityEngine.UI;

namespace UI.World.PlayerUnits
{
    public class DeleteUnitView : MonoBehaviourSingleton<DeleteUnitView>
    {
        public TMPro.TextMeshProUGUI count;
        public Image image;
        private CreatureSlotView _creatureSlotView;
        
        public void Open(CreatureSlotView creatureSlotView)
        {
            // When the owner has a hero, the panel will not open if at most one living stack
            // remains; for example, stacks [alive, dead, null] count as 1, so Open returns early.
            if (creatureSlotView.Owner.hero != null)
            {
                var count = creatureSlotView.Owner.creatures.Count(x=>x != null && x.IsAlive);
                if(count <= 1)
                    return;
            }
            
            gameObject.SetActive(true);
            if (creatureSlotView.Creature == null)
            {
                image.sprite = null;
                count.text = "";
            }
            else
            {
                image.sprite = creatureSlotView.Creature.creatureData.icon;
                count.text = creatureSlotView.Creature.count.ToString();
                _creatureSlotView = creatureSlotView;
            }
        }

        public void Delete()
        {
            if (_creatureSlotView != null)
            {
                _creatureSlotView.Delete();
            }
            Close();
        }

        public void Close()
        {
            gameObject.SetActive(false);
        }
    }
}
