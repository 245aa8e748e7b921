/*
 * Scripted hero action that walks to a pickup item and collects it. Each stage rechecks
 * CanContinue, which fails once the item is gone or already picked up, and such a failure ends the
 * action as completed. The action completes normally only when PickUp reports success; a failed
 * pickup leaves it incomplete.
 */
using System.Collections.Generic;
using Game.World.Items;
using Game.World.Items.Resources;
using Game.World.Players;
using Game.World.Players.Units;
using MEC;
using UnityEngine;

namespace SI.SIScriptedActions
{
    [System.Serializable]
    public class SiCollectPickupItem : SiTurnAction
    {
        public PickUpItem pickUpItem;

        public override GameObject Target => pickUpItem.gameObject;

        public SiCollectPickupItem(Unit guardedBy)
            : base(guardedBy)
        {
        }

        public override IEnumerator<float> RunSi(HeroUnitSI heroUnitSi)
        {
            if (!CanContinue(heroUnitSi))
            {
                completed = true;
                yield break;
            }

            yield return Timing.WaitUntilDone(base.RunSi(heroUnitSi).CancelWith(heroUnitSi.gameObject));

            if (!CanContinue(heroUnitSi))
            {
                completed = true;
                yield break;
            }

            // The move is cancelled if the hero's GameObject is destroyed, and the nav agent holds
            // its handle while it runs.
            heroUnitSi.unit.turnBasedNavAgent.moveToCoroutine = Timing.RunCoroutine(heroUnitSi.unit.turnBasedNavAgent
                ._MoveTo(pickUpItem.transform.position).CancelWith(heroUnitSi.gameObject));
            yield return Timing.WaitUntilDone(heroUnitSi.unit.turnBasedNavAgent.moveToCoroutine.Value);

            yield return Timing.WaitForOneFrame;
            if (!CanContinue(heroUnitSi))
            {
                completed = true;
                yield break;
            }

            if (pickUpItem != null && pickUpItem.PickUp(heroUnitSi.unit))
            {
                // One frame passes before completion is reported.
                yield return Timing.WaitForOneFrame;
                completed = true;
            }
        }

        public override bool CanContinue(HeroUnitSI heroUnitSi)
        {
            // An item picked up by anyone else makes the action end early as completed.
            return base.CanContinue(heroUnitSi) && pickUpItem != null && !pickUpItem.pickedUp;
        }
    }
}
