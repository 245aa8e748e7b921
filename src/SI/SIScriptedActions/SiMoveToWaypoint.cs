/*
 * Scripted hero action that walks to a waypoint after the base SiTurnAction step, and ends as
 * completed early whenever CanContinue fails.
 */
using System.Collections.Generic;
using Game.Actions;
using Game.World.Players.Units;
using MEC;
using Music;
using TMPro;
using UnityEngine;

namespace SI.SIScriptedActions
{
    [System.Serializable]
    public class SiMoveToWaypoint : SiTurnAction
    {
        public WayPoint wayPoint;

        public override GameObject Target => wayPoint.gameObject;

        public SiMoveToWaypoint(Unit guardedBy)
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

            heroUnitSi.unit.turnBasedNavAgent.moveToCoroutine = Timing.RunCoroutine(heroUnitSi.unit.turnBasedNavAgent
                ._MoveTo(wayPoint.transform.position).CancelWith(heroUnitSi.gameObject));
            yield return Timing.WaitUntilDone(heroUnitSi.unit.turnBasedNavAgent.moveToCoroutine.Value);

            yield return Timing.WaitForOneFrame;
            if (!CanContinue(heroUnitSi))
            {
                completed = true;
                yield break;
            }

            // Arrival counts within the waypoint's searchRange by 2D distance; e.g. searchRange 2
            // and distance 1.5 completes, while distance 3 leaves the action incomplete.
            if (Vector2.Distance(wayPoint.transform.position, heroUnitSi.unit.transform.position) <=
                wayPoint.searchRange)
            {
                completed = true;
            }
        }
    }
}
