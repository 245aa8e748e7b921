/*
 * Map pick-up that adds resourceValue to the collecting unit's resources, optionally rolling a
 * random amount first. Holding the right button shows a tooltip for the resource, and releasing it
 * or moving the mouse away hides it. None of this happens while the object is hidden.
 */
using System;
using Game.World.Players.Units;
using UnityEngine;
using UnityEngine.Events;

namespace Game.World.Items.Resources
{
    public class Resource: PickUpItem
    {
        /// <summary>
        /// At -1 the value set in resourceValue is used as is; both bounds must be above -1 for a
        /// random roll.
        /// </summary>
        public int minResource = -1;
        public int maxResource = -1;
        
        public ResourceValue resourceValue = new ResourceValue();

        /// <summary>
        /// Lets mouse exit hide only a tooltip this item opened.
        /// </summary>
        private bool tooltipShowed;

        /// <summary>
        /// For example, a value of 5 shows "+5".
        /// </summary>
        protected override string FloatingTextText => $"+{resourceValue.value}";
        
        protected override Sprite FloatingTextSprite => resourceValue.resourceData.icon;
        
        protected override Sprite FadeOutSprite => resourceValue.resourceData.sprite;

        protected override void Start()
        {
            base.Start();
            // Added after base.Start, which caches baseWorldObject.
            baseWorldObject.mouseRightDown.AddListener(OnRightDown);
            baseWorldObject.mouseRightUp.AddListener(OnRightUp);
            baseWorldObject.mouseExit.AddListener(OnMouseExit);
        }

        public override bool OnPickUp(Unit unit)
        {
            if (minResource > -1 && maxResource > -1)
            {
                // Integer overload of Random.Range excludes the upper bound, so one is added to
                // keep both bounds inclusive: 2 and 5 can give 2, 3, 4 or 5.
                resourceValue.value = UnityEngine.Random.Range(minResource, maxResource + 1);
            }

            unit.PickupResource(resourceValue);
            
            // Always accepts, so every in-range pick-up succeeds.
            return true;
        }

        protected virtual void OnRightDown(Players.Player player)
        {
            if (!this.BaseWorldObject.isHidden)
            {
                tooltipShowed = true;
                UI.ToolTips.ToolTipManager.Instance.ShowResourceOnMap(transform.position, this);
            }
        }

        protected virtual void OnRightUp(Players.Player player)
        {
            if (!BaseWorldObject.isHidden)
            {
                tooltipShowed = false;
                UI.ToolTips.ToolTipManager.Instance.Hide(true);
            }
        }

        protected virtual void OnMouseExit()
        {
            if (!BaseWorldObject.isHidden)
            {
                if (tooltipShowed)
                {
                    tooltipShowed = false;
                    UI.ToolTips.ToolTipManager.Instance.Hide(true);
                }
            }
        }
    }
}
