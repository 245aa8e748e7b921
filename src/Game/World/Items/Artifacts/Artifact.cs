/*
 * World pickup for an artifact. It supplies the base pickup's floating text, icon and fade-out
 * sprite from its ArtifactData. Holding the right mouse button over a visible artifact shows its
 * tooltip, which hides on release or when the pointer leaves.
 */
using System;
using Utils.Extensions;
using Game.World.GameManagers;
using Game.World.Players;
using Game.World.Players.Units;
using UnityEngine;
using UnityEngine.Events;

namespace Game.World.Items.Artifacts
{
    [Serializable]
    public class Artifact : PickUpItem
    {
        public ArtifactData artifactData;
        /// <summary>
        /// Tracks whether this artifact opened the tooltip, so that mouse exit hides the tooltip
        /// only in that case.
        /// </summary>
        private bool tooltipShowed;

        protected override string FloatingTextText => artifactData.artifactName.Translate();
        protected override Sprite FloatingTextSprite => artifactData.icon;
        protected override Sprite FadeOutSprite => artifactData.groundSprite;

        protected override void Start()
        {
            base.Start();
            baseWorldObject.mouseRightDown.AddListener(OnRightDown);
            baseWorldObject.mouseRightUp.AddListener(OnRightUp);
            baseWorldObject.mouseExit.AddListener(OnMouseExit);
        }

        protected virtual void OnRightDown(Player player)
        {
            if (BaseWorldObject.isHidden == false)
            {
                tooltipShowed = true;
                UI.ToolTips.ToolTipManager.Instance.ShowArtifactOnMap(transform.position, this);
            }
        }

        protected virtual void OnRightUp(Player player)
        {
            if (BaseWorldObject.isHidden == false)
            {
                tooltipShowed = false;
                UI.ToolTips.ToolTipManager.Instance.Hide(true);
            }
        }

        protected virtual void OnMouseExit()
        {
            if (BaseWorldObject.isHidden == false && tooltipShowed)
            {
                tooltipShowed = false;
                UI.ToolTips.ToolTipManager.Instance.Hide(true);
            }
        }

        /// <summary>
        /// An empty equipment slot is tried first, then the inventory. The result is false only
        /// when both reject the artifact.
        /// </summary>
        public override bool OnPickUp(Unit unit)
        {
            if (unit.equipment.AddItemToEmptySlot(artifactData))
            {
                return true;
            }
            return unit.inventory.Add(artifactData);
        }
    }
}
