/*
 * Scripted hero action that walks to a building's interaction point and opens it. Like the other
 * movement actions, it rechecks CanContinue before and after the base step and after moving, and
 * treats failure as completion. CanContinue here also requires the building to exist with its
 * GameObject active. The action completes only after OpenBySi has finished and one more frame has
 * passed.
 */
using System.Collections.Generic;
using Game.World.Buildings;
using Game.World.Players.Units;
using MEC;
using UnityEngine;

namespace SI.SIScriptedActions
{
    [System.Serializable]
    public class SiOpenBuilding : SiTurnAction
    {
        public Building building;

        public override GameObject Target => building.gameObject;

        public SiOpenBuilding(Unit guardedBy)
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

            // Targets the Interactable's position rather than the building's own transform.
            heroUnitSi.unit.turnBasedNavAgent.moveToCoroutine = Timing.RunCoroutine(heroUnitSi.unit.turnBasedNavAgent
                ._MoveTo(building.BaseWorldObject.Interactable.transform.position).CancelWith(heroUnitSi.gameObject));
            yield return Timing.WaitUntilDone(heroUnitSi.unit.turnBasedNavAgent.moveToCoroutine.Value);

            yield return Timing.WaitForOneFrame;
            if (!CanContinue(heroUnitSi))
            {
                completed = true;
                yield break;
            }

            // Being out of range after moving leaves completed false.
            if (building.BaseWorldObject.Interactable != null &&
                building.BaseWorldObject.Interactable.IsInRange(heroUnitSi.unit))
            {
                yield return Timing.WaitUntilDone(building.OpenBySi(heroUnitSi.unit));
                yield return Timing.WaitForOneFrame;
                completed = true;
            }
        }

        public override bool CanContinue(HeroUnitSI heroUnitSi)
        {
            return base.CanContinue(heroUnitSi) && building != null && building.gameObject.activeSelf;
        }
    }
}
