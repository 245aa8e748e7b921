/*
 * Base for scripted AI actions. Each action carries the turn it belongs to, flags for delay,
 * skipping and completion, and an optional guard action that must finish first. Subclasses supply
 * a target object and may override the player-level or hero-level run coroutines, which do nothing
 * by default apart from running the guard.
 */
using System;
using System.Collections.Generic;
using Game.World;
using Game.World.Players;
using Game.World.Players.Units;
using MEC;
using UnityEngine;

namespace SI.SIScriptedActions
{
    [Serializable]
    // Base
    public abstract class SiTurnAction
    {
        public int turn;
        public bool canBeDelayed;
        public bool completed;
        /// <summary>
        /// Each instance gets a fresh id when it is constructed.
        /// </summary>
        public Guid id = Guid.NewGuid();
        public bool canSkip = true;
        
        public SiTurnAction guardedByAction;
        public abstract GameObject Target { get; }

        public SiTurnAction() { }
        
        /// <summary>
        /// If the guarding unit is alive, a battle action against it is attached as the guard.
        /// </summary>
        public SiTurnAction(Unit guardedBy)
        {
            if (guardedBy != null)
            {
                guardedByAction = GetGuardedBattleAction(guardedBy);
            }
        }

        public virtual IEnumerator<float> RunSi(PlayerSi playerSi)
        {
            yield break;
        }

        /// <summary>
        /// The guard runs first and only if it is not yet completed; it stops if the hero's object
        /// is destroyed.
        /// </summary>
        public virtual IEnumerator<float> RunSi(HeroUnitSI heroUnitSi)
        {
            if (guardedByAction != null && !guardedByAction.completed)
            {
                yield return Timing.WaitUntilDone(guardedByAction.RunSi(heroUnitSi).CancelWith(heroUnitSi.gameObject));
            }
        }
        
        public static bool CanRunAction(BaseWorldObject baseWorldObject, Func<Unit, bool> canDefeatUnit)
        {
            // A missing world object means nothing guards it, so the action can run.
            if (baseWorldObject == null) return true;
            return CanRunAction(baseWorldObject.guardedBy, canDefeatUnit);
        }
        
        public static bool CanRunAction(Unit guardedBy, Func<Unit, bool> canDefeatUnit)
        {
            // The action can run if the guard is absent, dead, or judged beatable by the caller's
            // check.
            return guardedBy == null || !guardedBy.isAlive || canDefeatUnit.Invoke(guardedBy);
        }

        public static SiTurnAction GetGuardedBattleAction(Unit guardedBy)
        {
            if (guardedBy == null || !guardedBy.isAlive) return null;
            
            // The battle action is itself guarded by whatever guards the guard's own world object.
            // Its follow range is unlimited.
            return new SiBattleUnit(guardedBy.BaseWorldObject.guardedBy)
            {
                followRange = float.MaxValue,
                unit = guardedBy
            };
        }

        public virtual bool CanContinue(HeroUnitSI heroUnitSi)
        {
            // An action can continue only while its hero and that hero's unit exist and the unit
            // is alive.
            if (heroUnitSi == null || heroUnitSi.unit == null || !heroUnitSi.unit.isAlive) return false;

            return true;
        }
    }
}
