/*
 * Scripted hero action that walks to a castle and takes its units once within the castle's
 * interaction range. Unlike the sibling actions in this namespace, it moves straight away without
 * awaiting base.RunSi and relies on the inherited CanContinue.
 */
using System.Collections.Generic;
using Game.World.Buildings.Castles;
using MEC;
using UnityEngine;

namespace SI.SIScriptedActions
{
    [System.Serializable]
    public class SiGetUnitsFromCastle : SiTurnAction
    {
        public Castle castle;

        public override GameObject Target => castle.gameObject;

        public override IEnumerator<float> RunSi(HeroUnitSI heroUnitSi)
        {
            if (!CanContinue(heroUnitSi))
            {
                completed = true;
                yield break;
            }

            heroUnitSi.unit.turnBasedNavAgent.moveToCoroutine = Timing.RunCoroutine(heroUnitSi.unit.turnBasedNavAgent
                ._MoveTo(castle.transform.position).CancelWith(heroUnitSi.gameObject));
            yield return Timing.WaitUntilDone(heroUnitSi.unit.turnBasedNavAgent.moveToCoroutine.Value);

            yield return Timing.WaitForOneFrame;
            if (!CanContinue(heroUnitSi))
            {
                completed = true;
                yield break;
            }

            // If the hero stopped short of range, completed stays false.
            if (castle.BaseWorldObject.Interactable != null &&
                castle.BaseWorldObject.Interactable.IsInRange(heroUnitSi.unit))
            {
                castle.TakeUnits(heroUnitSi.unit);
                completed = true;
            }
        }
    }
}
