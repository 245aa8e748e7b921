/*
 * On unit contact, takes requiredArtifact out of the unit's inventory and activates
 * activateObject; a unit without it gets the SelfDialogEvent handling instead. The object is not
 * destroyed, so it can fire again.
 */
using System.Collections.Generic;
using System.Linq;
using Game.GameEvents.DialogEvent;
using Game.World.Items.Artifacts;
using Game.World.Items.Resources;
using Game.World.Players.Units;
using MEC;
using UnityEngine;

namespace Game.GameEvents.WorldEvents
{
    public class ItemRequiredToEnterObjective : SelfDialogEvent
    {
        public ArtifactData requiredArtifact;
        public GameObject activateObject;
        
        protected override void EventTriggered(Unit targetUnit)
        {
            if (targetUnit.inventory.Contains(requiredArtifact))
            {
                targetUnit.inventory.Remove(requiredArtifact);
                activateObject.gameObject.SetActive(true);
                return;
            }

            base.EventTriggered(targetUnit);
        }
    }
}
