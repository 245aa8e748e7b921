/*
 * Scripted hero action that walks toward a target unit and fights it. RunSi gives up and marks
 * itself completed whenever CanContinue fails or the target is farther than followRange. It checks
 * both before and after the base SiTurnAction step. Otherwise the hero moves to the target, waits
 * out any battle the target is already in, and starts its own battle when in interaction range.
 * The move and battle coroutines are tied to the hero's GameObject through CancelWith, so
 * destroying the hero cancels them.
 */
using System.Collections.Generic;
using Game.World.Players.Units;
using MEC;
using UnityEngine;

namespace SI.SIScriptedActions
{
    [System.Serializable]
    public class SiBattleUnit : SiTurnAction
    {
        public Unit unit;
        public float followRange;

        public override GameObject Target => unit.gameObject;

        public SiBattleUnit(Unit guardedBy)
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

            if (Vector2.Distance(heroUnitSi.unit.transform.position, unit.transform.position) > followRange)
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

            if (Vector2.Distance(heroUnitSi.unit.transform.position, unit.transform.position) > followRange)
            {
                completed = true;
                yield break;
            }

            // Stored on the nav agent so the running move can be reached through it.
            heroUnitSi.unit.turnBasedNavAgent.moveToCoroutine = Timing.RunCoroutine(heroUnitSi.unit.turnBasedNavAgent
                ._MoveTo(unit.transform.position).CancelWith(heroUnitSi.gameObject).CancelWith(heroUnitSi.gameObject));
            yield return Timing.WaitUntilDone(heroUnitSi.unit.turnBasedNavAgent.moveToCoroutine.Value);

            yield return Timing.WaitForOneFrame;
            if (!CanContinue(heroUnitSi))
            {
                completed = true;
                yield break;
            }

            if (unit.inBattle)
            {
                // The wait also ends if the target is destroyed.
                yield return Timing.WaitUntilFalse(() => unit != null && unit.inBattle);
            }

            yield return Timing.WaitForSeconds(Time.fixedDeltaTime);

            if (unit != null && unit.isAlive && heroUnitSi != null && heroUnitSi.unit != null && heroUnitSi.unit.isAlive
                && unit.BaseWorldObject.Interactable.IsInRange(heroUnitSi.unit))
                yield return Timing.WaitUntilDone(heroUnitSi.unit.SiStartBattle(unit)
                    .CancelWith(heroUnitSi.unit.gameObject));

            // Done when the target is gone or dead, or still in range; otherwise completed stays
            // false.
            if (unit == null || !unit.isAlive || unit.BaseWorldObject.Interactable != null &&
                unit.BaseWorldObject.Interactable.IsInRange(heroUnitSi.unit))
            {
                completed = true;
            }
        }

        public override bool CanContinue(HeroUnitSI heroUnitSi)
        {
            // Adds that the target exists and is active and that the hero is alive.
            return base.CanContinue(heroUnitSi) && unit != null && unit.IsActive() && heroUnitSi.unit.isAlive;
        }
    }
}
