/*
 * Runs one computer-controlled hero's turn. RunSi first spends skill points. It then repeatedly
 * asks GetNextAction for a SiTurnAction, runs it as a MEC coroutine and waits out any battle it
 * starts. The loop stops when no action is found, movement points reach zero, two actions leave
 * movement unchanged, or 50 actions have run. GetNextAction tries shared scripted actions, then
 * taking a castle when the player owns none, castle units, attacks on nearby non-neutral enemies,
 * resuming the previous action, and finally choices driven by waypoints. Coroutines return their
 * results through small mutable holder objects, since iterator methods cannot have out parameters.
 * Shared state includes wayPointsSearched, which keeps visited waypoints out of the search until
 * they may be rechecked, and completedSharedActions, which lets each shared scripted entry fire at
 * most once for this hero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Actions;
using Game.World;
using Game.World.Buildings;
using Game.World.Buildings.Castles;
using Game.World.Buildings.CreatureBarracksBuildings;
using Game.World.Buildings.ExperienceBuildings;
using Game.World.Buildings.MovementRegenBuildings;
using Game.World.Buildings.ManaRegenBuildings;
using Game.World.Buildings.ResourceBuildings;
using Game.World.Buildings.RewardBuildings;
using Game.World.Buildings.SkillPointsBuildings;
using Game.World.Buildings.StatisticsBuildings;
using Game.World.GameManagers;
using Game.World.Indicators;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.Players.Units.UnitSkills;
using MEC;
using Newtonsoft.Json;
using Pathfinding;
using SI.SIScriptedActions;
using Utils;
using UnityEngine;

namespace SI
{
    /// <summary>
    /// Component that sits on the hero's GameObject. Awake reads the Unit from that same object, so
    /// the two must be attached together.
    /// </summary>
    public class HeroUnitSI : MonoBehaviour
    {
        /// <summary>
        /// Filled by Awake and hidden from the inspector. Most methods return early or return null
        /// when it is null or no longer alive.
        /// </summary>
        [HideInInspector]
        public Unit unit;

        /// <summary>
        /// Container whose waypoints drive exploration. The WayPointContainer property may replace
        /// it with a follow-up container or the nearest shared one.
        /// </summary>
        public WayPointContainer wayPointContainer;
        /// <summary>
        /// When true, GetNextWaypointAction requests a path to each candidate waypoint and skips
        /// any whose path is invalid. When false, the candidates are taken in distance order
        /// without a path check.
        /// </summary>
        public bool checkIfCanMoveToWayPoint;

        /// <summary>
        /// Waypoint whose surroundings GetBuildingAction, GetBattleAction and GetPickupItemAction
        /// scan. While it is null, all three return no action.
        /// </summary>
        [SerializeField]
        private WayPoint currentWayPoint;

        /// <summary>
        /// Action last run by RunSi. GetNextAction reads canSkip on it to decide whether an attack
        /// may replace it, and resumes it while it is not completed.
        /// </summary>
        private SiTurnAction _siTurnAction;

        /// <summary>
        /// Radius, in world units, used by both battle searches. The follow range below is handed
        /// only to attacks on non-neutral units.
        /// </summary>
        public float enemyHeroSearch = 5f;
        public float enemyHeroFollowRange = 10f;

        /// <summary>
        /// Resolves the container to explore, in this order: the current one while it still has a
        /// usable waypoint, then the nearest follow-up container, then the nearest container from
        /// SiSharedData. The chosen container is stored in wayPointContainer, so the next read
        /// starts from it.
        /// </summary>
        public WayPointContainer WayPointContainer
        {
            get
            {
                // A waypoint counts as usable here only if GetClosest finds one that passes both
                // the searched list and FilterWayPoint.
                if (wayPointContainer != null && HasAnyWayPoints(wayPointContainer))
                {
                    return wayPointContainer;
                }
                
                if (wayPointContainer != null && wayPointContainer.followUpWithContainers != null)
                {
                    // A follow-up qualifies when at least one of its waypoints has no search
                    // entry, or has an entry that reports IsValidToCheck. Containers are ranked by
                    // their nearest waypoint. For example, follow-up A has waypoints 3 and 8 units
                    // away and B has one 5 units away; A wins because 3 < 5.
                    var firstOrDefault = wayPointContainer.followUpWithContainers.Where(x =>
                            x.WayPoints != null && x.WayPoints.Length > 0 && x.WayPoints.Any(z =>
                                wayPointsSearched.All(v => v.id != z.id || v.IsValidToCheck())))
                        .OrderBy(x => x.WayPoints.Min(z => Vector3.Distance(unit.transform.position, z.transform.position)))
                        .FirstOrDefault();

                    if (firstOrDefault != null)
                    {
                        wayPointContainer = firstOrDefault;
                        return wayPointContainer;
                    }
                }

                // Falls back to the shared container list, using the same test for unsearched
                // waypoints.
                if (MonoBehaviourSingleton<SiSharedData>.Instance != null && MonoBehaviourSingleton<SiSharedData>.Instance.wayPointContainers != null && MonoBehaviourSingleton<SiSharedData>.Instance.wayPointContainers.Any())
                {
                    var findClosest = MonoBehaviourSingleton<SiSharedData>.Instance.wayPointContainers
                        .Where(x => x.WayPoints != null && x.WayPoints.Any(z => wayPointsSearched.All(v => v.id != z.id || v.IsValidToCheck())))
                        .OrderBy(x => x.WayPoints.Min(z => Vector3.Distance(unit.transform.position, z.transform.position))).FirstOrDefault();

                    if (findClosest != null)
                    {
                        wayPointContainer = findClosest;
                    }
                    else
                    {
                        // Every shared container's waypoints are blocked, so the search history is
                        // wiped. With an empty list, All is true for every waypoint, so any
                        // container that has waypoints can qualify below.
                        wayPointsSearched = new List<WayPointSearchData>();
                        var findClosest2 = MonoBehaviourSingleton<SiSharedData>.Instance.wayPointContainers
                            .Where(x => x.WayPoints != null && x.WayPoints.Any(z => wayPointsSearched.All(v => v.id != z.id || v.IsValidToCheck())))
                            .OrderBy(x => x.WayPoints.Min(z => Vector2.Distance(unit.transform.position, z.transform.position))).FirstOrDefault();

                        if (findClosest2 != null)
                        {
                            wayPointContainer = findClosest2;
                        }
                    }
                }

                // Can still return the previous value, which may be null when nothing is assigned
                // and no shared containers qualify.
                return wayPointContainer;
            }
        }

        /// <summary>
        /// Gets an entry each time a waypoint is chosen as a move target. An entry blocks its
        /// waypoint until IsValidToCheck returns true, and CleanUpWayPoints drops such entries at
        /// the start of each turn.
        /// </summary>
        public List<WayPointSearchData> wayPointsSearched = new List<WayPointSearchData>();

        /// <summary>
        /// Ids of SiSharedData scripted entries this hero has already taken. Once an id is in this
        /// list, its entry is never returned again.
        /// </summary>
        [SerializeField]
        private List<Guid> completedSharedActions = new List<Guid>();

        /// <summary>
        /// True when the container still offers a waypoint to this hero, judged from the
        /// component's own position, the searched list and FilterWayPoint.
        /// </summary>
        public bool HasAnyWayPoints(WayPointContainer checkWayPointContainer)
        {
            return checkWayPointContainer != null && checkWayPointContainer.GetClosest(transform.position, wayPointsSearched, FilterWayPoint) != null;
        }

        /// <summary>
        /// A waypoint passes when its guard clears CanRunAction, using the random CanDefeatUnit
        /// test, and it either ignores the filter or still has objects.
        /// </summary>
        private bool FilterWayPoint(WayPoint wayPoint)
        {
            return SiTurnAction.CanRunAction(wayPoint.guardedBy, CanDefeatUnit) && (wayPoint.ignoreFilter || wayPoint.HasObjects);
        }

        /// <summary>
        /// A randomized decision on whether to fight. A null defender means there is nothing to
        /// beat, so the result is true. A non-enemy gives false. Otherwise the attacker's share of
        /// total power picks a band from unitAttackChance. For example, attacker 300 and defender
        /// 100 give a share of 0.75. If the band [0.7, 0.8) has chance 0.9, the result is true when
        /// the roll is at most 0.9. With no table or no matching band, the result is true.
        /// </summary>
        public bool CanDefeatUnit(Unit defendingUnit)
        {
            if (defendingUnit == null)
            {
                return true;
            }

            if (!defendingUnit.IsEnemyTo(unit))
            {
                return false;
            }

            var defendingUnitPower = defendingUnit.GetPower();
            var attackingUnitPower = unit.GetPower();
            var totalUnitPower = defendingUnitPower + attackingUnitPower;
            var unitPower = attackingUnitPower / totalUnitPower;

            // A fresh roll on every call, so two calls about the same unit can disagree. The
            // building and battle filters call this more than once.
            var chance = UnityEngine.Random.Range(0f, 1f);

            if (MonoBehaviourSingleton<SiSharedData> .Instance != null && MonoBehaviourSingleton<SiSharedData>.Instance.unitAttackChance != null && MonoBehaviourSingleton<SiSharedData>.Instance.unitAttackChance.Any())
            {
                // Bands are half-open, [min, max), and the first matching band is used.
                var findPower = MonoBehaviourSingleton<SiSharedData>.Instance.unitAttackChance.FirstOrDefault(x => x.power.min <= unitPower && x.power.max > unitPower);

                if (findPower != null)
                {
                    return chance <= findPower.chance;
                }
            }

            return true;
        }


        /// <summary>
        /// Caches the Unit sitting on the same GameObject.
        /// </summary>
        void Awake()
        {
            unit = GetComponent<Unit>();
        }

        /// <summary>
        /// Turn loop for this hero. Each pass fetches one action, runs it to completion and then
        /// checks whether the hero is still alive, in battle or making progress.
        /// </summary>
        public IEnumerator<float> RunSi()
        {
            var tries = 0;
            var actionCount = 0;

            // Releases expired search entries before any waypoint choice is made this turn.
            CleanUpWayPoints();
            // Skill points are spent before the first action, so the power used by CanDefeatUnit
            // already includes any level-ups.
            yield return Timing.WaitUntilDone(AddSkillPoints());
            yield return Timing.WaitForOneFrame;


            do
            {
                // Snapshot used after the action to tell whether it consumed any movement.
                var previousMovementPoints = unit.turnBasedNavAgent.GetMovementPointsLeft();

                var turnActionResult = new GetSiTurnActionResult();
                yield return Timing.WaitUntilDone(GetNextAction(turnActionResult));
                yield return Timing.WaitForOneFrame;
                // Stored so that the next GetNextAction can resume this action or check its
                // canSkip flag.
                _siTurnAction = turnActionResult.siTurnAction;

                if (_siTurnAction == null)
                {
                    break;
                }

                // CancelWith ties the action's coroutine to the hero's GameObject, so the action
                // ends together with that object.
                yield return Timing.WaitUntilDone(_siTurnAction.RunSi(this).CancelWith(unit.gameObject));

                // The hero may have died or been destroyed during the action, so the turn ends
                // here.
                if (unit == null || !unit.isAlive)
                {
                    yield break;
                }

                if (unit.inBattle)
                {
                    // The battle runs elsewhere. This waits until the unit is gone or no longer in
                    // battle.
                    yield return Timing.WaitUntilFalse(() => unit != null && unit.inBattle);
                }

                yield return Timing.WaitForSeconds(.01f);

                // Counts a stall: movement points remain but did not change. For example, 12
                // before and 12 after adds one try, and the second stall ends the loop.
                if (unit.turnBasedNavAgent.GetMovementPointsLeft() > 0 && Math.Abs(previousMovementPoints - unit.turnBasedNavAgent.GetMovementPointsLeft()) < float.Epsilon)
                {
                    tries++;
                }
                actionCount++;

                // The loop condition stops on a missing unit, two stalls, zero movement points or
                // 50 actions, whichever comes first.
                yield return Timing.WaitForSeconds(Time.fixedDeltaTime);
            } while (unit != null && tries < 2 && unit.turnBasedNavAgent.GetMovementPointsLeft() > 0 && actionCount < 50);
        }

        /// <summary>
        /// Drops every entry whose waypoint may be checked again.
        /// </summary>
        private void CleanUpWayPoints()
        {
            if (wayPointsSearched != null && wayPointsSearched.Any())
            {
                // Walks backwards so that RemoveAt does not shift entries that have not been
                // visited yet.
                for (var a = wayPointsSearched.Count - 1; a >= 0; a--)
                {
                    var check = wayPointsSearched[a];
                    if (check.IsValidToCheck())
                    {
                        wayPointsSearched.RemoveAt(a);
                    }
                }
            }
        }

        /// <summary>
        /// Spends skill points one level-up at a time, at most 5 per turn, waiting one frame
        /// between them. The skill is picked again after each level-up because the remaining points
        /// change.
        /// </summary>
        IEnumerator<float> AddSkillPoints()
        {
            if (this.unit == null || !this.unit.isAlive ||this.unit.skillTree.skillPoints < 1)
            {
                yield break;
            }

            var levelUps = 0;
            var skillToLevelUp = GetSkillToLevelUp();
            while (skillToLevelUp != null && levelUps < 5)
            {
                skillToLevelUp.LevelUp();
                skillToLevelUp = GetSkillToLevelUp();
                levelUps++;
                yield return Timing.WaitForOneFrame;
            }
        }

        /// <summary>
        /// Picks a random skill the hero can learn with its current points, drawn from every tree
        /// and branch. OrderBy computes a random key once per skill and takes the first. Returns
        /// null when nothing is learnable or no points remain.
        /// </summary>
        private UnitSkill GetSkillToLevelUp()
        {
            if (unit != null && unit.isAlive && unit.skillTree.skillPoints > 0)
            {
                return this.unit.skillTree.unitSkillTrees.SelectMany(x => x.unitSkillBranches).SelectMany(x => x.unitSkills)
                    .Where(x => x.CanLearn(unit.skillTree.skillPoints))
                    .OrderBy(x => UnityEngine.Random.Range(0, 1000)).FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Fills the holder with the next action, or leaves it null when nothing applies. Priority
        /// runs from scripted shared entries to waypoint exploration. Single frames are yielded
        /// between the heavier scans.
        /// </summary>
        private IEnumerator<float> GetNextAction(GetSiTurnActionResult getSiTurnActionResult)
        {
            if (unit == null || !unit.isAlive)
            {
                yield break;
            }
            // A due shared entry always wins and skips every other check.
            var extraUnits = GetExtraUnitsFromThinAir();
            if (extraUnits != null)
            {
                getSiTurnActionResult.siTurnAction = extraUnits;
                yield break;
            }
            yield return Timing.WaitForOneFrame;

            // A player without a castle targets the nearest castle in the scene, whoever owns it,
            // before anything else.
            if (!unit.Player.castles.Any(x => x != null))
            {
                var castle = Utils.ObjectFinder.FindObjectInScene<Castle>().Where(x => x != null)
                    .OrderBy(x => Vector3.Distance(x.transform.position, unit.transform.position)).FirstOrDefault();

                if (castle != null)
                {
                    getSiTurnActionResult.siTurnAction = new SiOpenBuilding(castle.BaseWorldObject.guardedBy)
                    {
                        building = castle,
                    };
                    yield break;
                }
            }

            SiTurnAction currentBestAction = null;


            // A due castle-units entry is marked used inside this call even when no castle ends up
            // qualifying.
            var getUnitsFromCastle = GetUnitsFromCastle();
            if (getUnitsFromCastle != null)
            {
                currentBestAction = getUnitsFromCastle;
            }

            yield return Timing.WaitForOneFrame;


            // Attacks on non-neutral enemies are considered only when there is no previous action
            // or the previous one may be skipped.
            var potentialBattleActionAttackPlayer = GetBattleActionAttackPlayer();
            if (potentialBattleActionAttackPlayer != null)
            {
                if (_siTurnAction == null || _siTurnAction.canSkip)
                {
                    var selectedSiTurnAction = new SelectedSiTurnAction();
                    // The result replaces currentBestAction even when it is null. So a
                    // castle-units action is dropped here if neither it nor the attack is
                    // reachable.
                    yield return Timing.WaitUntilDone(GetBestAction(currentBestAction, potentialBattleActionAttackPlayer, selectedSiTurnAction));
                    currentBestAction = selectedSiTurnAction.SiTurnAction;
                }
            }


            yield return Timing.WaitForOneFrame;

            // An unfinished previous action is resumed while it is still reachable, unless castle
            // units are due (their entry is already marked as used). It replaces an attack choice
            // made above.
            if (getUnitsFromCastle == null && _siTurnAction != null && !_siTurnAction.completed)
            {
                // The previous action is resumed only if its target, or its unfinished guard, can
                // still be reached.
                var canMoveTo = new CanMoveToResult();
                yield return Timing.WaitUntilDone(CanMoveToTarget(_siTurnAction, canMoveTo));
                if (canMoveTo.Result)
                {
                    getSiTurnActionResult.siTurnAction = _siTurnAction;
                    yield break;
                }
            }

            // If earlier checks produced an action, it is final. Otherwise the scan moves on to
            // the current waypoint.
            getSiTurnActionResult.siTurnAction = currentBestAction;
            if (currentBestAction != null)
            {
                yield break;
            }

            yield return Timing.WaitForOneFrame;

            // First looks for buildings, pickups and neutral battles around the current waypoint.
            yield return Timing.WaitUntilDone(GetWayPointAction(getSiTurnActionResult));

            yield return Timing.WaitForOneFrame;

            if (getSiTurnActionResult.siTurnAction != null)
            {
                yield break;
            }

            yield return Timing.WaitForOneFrame;

            {
                // Nothing is left around the current waypoint, so a new waypoint is chosen.
                yield return Timing.WaitUntilDone(GetNextWaypointAction(getSiTurnActionResult));
            }

        }

        /// <summary>
        /// Compares two candidate actions by reachability, then by path cost. If only one is
        /// reachable, it wins. If neither is reachable, the holder is set to null. If both are, the
        /// strictly cheaper one wins and ties go to currentAction. For example, current cost 12
        /// against potential cost 8 gives potential. When one side is null and the other is
        /// unreachable, nothing is written and the holder keeps its earlier value.
        /// </summary>
        private IEnumerator<float> GetBestAction(SiTurnAction currentAction, SiTurnAction potentialAction, SelectedSiTurnAction selectedSiTurnAction)
        {
            if (currentAction == null)
            {
                var potentialCanMoveTo = new CanMoveToResult();
                yield return Timing.WaitUntilDone(CanMoveToTarget(potentialAction, potentialCanMoveTo));
                if (potentialCanMoveTo.Result)
                {
                    selectedSiTurnAction.SiTurnAction = potentialAction;
                }

                yield break;
            }

            if (potentialAction == null)
            {
                var currentCanMoveTo = new CanMoveToResult();
                yield return Timing.WaitUntilDone(CanMoveToTarget(currentAction, currentCanMoveTo));
                if (currentCanMoveTo.Result)
                {
                    selectedSiTurnAction.SiTurnAction = currentAction;
                }

                yield break;
            }

            var canMoveToCurrent = new CanMoveToResult();
            yield return Timing.WaitUntilDone(CanMoveToTarget(currentAction, canMoveToCurrent));

            var canMoveToPotential = new CanMoveToResult();
            yield return Timing.WaitUntilDone(CanMoveToTarget(potentialAction, canMoveToPotential));

            if (!canMoveToCurrent.Result && canMoveToPotential.Result)
            {
                selectedSiTurnAction.SiTurnAction = potentialAction;
                yield break;
            }

            if (!canMoveToPotential.Result && canMoveToCurrent.Result)
            {
                selectedSiTurnAction.SiTurnAction = currentAction;
                yield break;
            }

            if (!canMoveToCurrent.Result && !canMoveToPotential.Result)
            {
                selectedSiTurnAction.SiTurnAction = null;
                yield break;
            }

            if (canMoveToPotential.Distance < canMoveToCurrent.Distance)
            {
                selectedSiTurnAction.SiTurnAction = potentialAction;
                yield break;
            }

            selectedSiTurnAction.SiTurnAction = currentAction;
        }

        /// <summary>
        /// Holder for the action chosen by GetNextAction and its helpers.
        /// </summary>
        class GetSiTurnActionResult
        {
            public SiTurnAction siTurnAction;
        }

        /// <summary>
        /// Holder for GetBestAction's choice. It is reused across several comparisons within one
        /// scan.
        /// </summary>
        class SelectedSiTurnAction
        {
            public SiTurnAction SiTurnAction { get; set; }
        }

        /// <summary>
        /// Holder for a reachability check. Distance is a path cost, not a world distance, and
        /// stays 0 when the path has no nodes.
        /// </summary>
        class CanMoveToResult
        {
            public bool Result;
            public float Distance;
        }

        /// <summary>
        /// Checks whether the hero can reach the action's target. While a guard action is
        /// unfinished, the guard's target is checked instead. The path goes to the object's
        /// Interactable when it has a BaseWorldObject. Each path node adds its penalty when that is
        /// above 0.05, and 1 otherwise. For example, penalties 0, 0.5 and 0 give a cost of 1 + 0.5
        /// + 1 = 2.5.
        /// </summary>
        private IEnumerator<float> CanMoveToTarget(SiTurnAction siTurnAction, CanMoveToResult canMoveToResult)
        {
            if (siTurnAction == null)
            {
                canMoveToResult.Result = false;
                yield break;
            }

            var baseGameObject = siTurnAction.Target;

            if (siTurnAction.guardedByAction != null && !siTurnAction.guardedByAction.completed)
            {
                baseGameObject = siTurnAction.guardedByAction.Target;
            }

            var targetPosition = baseGameObject.transform.position;

            var baseWorldObject = baseGameObject.GetComponent<BaseWorldObject>();
            if (baseWorldObject != null)
            {
                targetPosition = baseWorldObject.Interactable.transform.position;
            }

            var path = MonoBehaviourSingleton<PathFinder>.Instance.GetPath(unit.transform.position, targetPosition, unit);

            // The path finder works asynchronously, so the check polls once per frame until the
            // path is ready.
            while (!path.IsReady)
            {
                yield return Timing.WaitForOneFrame;
            }

            canMoveToResult.Result = path.IsValid;

            if (path.WayPoints.Any())
            {
                canMoveToResult.Distance = 0;
                foreach (var wayPoint in path.WayPoints)
                {
                    if (wayPoint.penalty > 0.05)
                    {
                        canMoveToResult.Distance += wayPoint.penalty;
                    }
                    else
                    {
                        canMoveToResult.Distance++;
                    }
                }
            }

            // An invalid path still counts when its last node lies within 2 grid cells of the
            // target. For example, last node (4,5) and target (5,6) are 1.41 apart, which passes.
            // (4,5) against (6,7) is 2.83 apart, which does not.
            if (!canMoveToResult.Result && path.WayPoints.Any() && Vector2Int.Distance(path.WayPoints.Last().gridPosition, path.Target.gridPosition) <= 2f)
            {
                canMoveToResult.Result = true;
            }
        }


        /// <summary>
        /// Returns the first siMultiplyUnits entry whose turn has arrived and that this hero has
        /// not used yet, and marks it used. The entry is returned as the action itself. It runs
        /// only when SiSharedData exists with a non-null siGetUnitsFromCastles list.
        /// </summary>
        private SiTurnAction GetExtraUnitsFromThinAir()
        {
            if (MonoBehaviourSingleton<SiSharedData>.Instance != null && MonoBehaviourSingleton<SiSharedData>.Instance.siGetUnitsFromCastles != null)
            {
                var data = MonoBehaviourSingleton<SiSharedData>.Instance.siMultiplyUnits
                    .FirstOrDefault(x => !completedSharedActions.Contains(x.id) && x.turn <= MonoBehaviourSingleton<TurnManager>.Instance.turn);

                if (data != null)
                {
                    completedSharedActions.Add(data.id);
                    return data;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds an action to collect units from one of the player's castles once a due
        /// siGetUnitsFromCastles entry is found. The entry's id is marked used at once, so it is
        /// never offered again, even if no castle qualifies.
        /// </summary>
        private SiTurnAction GetUnitsFromCastle()
        {
            if (MonoBehaviourSingleton<SiSharedData>.Instance != null && MonoBehaviourSingleton<SiSharedData>.Instance.siGetUnitsFromCastles != null)
            {
                var siGetUnitsFromCastle = MonoBehaviourSingleton<SiSharedData>.Instance.siGetUnitsFromCastles
                    .FirstOrDefault(x => !completedSharedActions.Contains(x.id) && x.turn <= MonoBehaviourSingleton<TurnManager>.Instance.turn);

                if (siGetUnitsFromCastle != null)
                {
                    completedSharedActions.Add(siGetUnitsFromCastle.id);
                    // Starting at -1 lets the first qualifying castle always take the lead, since
                    // every qualifying castle has at least one creature.
                    var powerCount = -1;
                    Castle useCastle = null;

                    foreach (var castle in unit.Player.castles.Where(x => x != null && x.DefendingUnit != null && x.DefendingUnit.creatures.Any(z => z != null && z.count > 0)))
                    {
                        // The castle with the most creatures wins, and a tie goes to the nearer
                        // one. For example, two castles with 30 creatures each at distances 8 and
                        // 5: the one at 5 is chosen.
                        var castlePowerCount = castle.DefendingUnit.creatures.Where(x => x != null).Sum(x => x.count);

                        if (castlePowerCount > powerCount)
                        {
                            useCastle = castle;
                            powerCount = castlePowerCount;
                        }
                        else if (castlePowerCount == powerCount && useCastle != null)
                        {
                            var distance = Vector2.Distance(unit.transform.position, useCastle.transform.position);

                            if (Vector2.Distance(unit.transform.position, castle.transform.position) < distance)
                            {
                                useCastle = castle;
                            }
                        }
                    }

                    if (useCastle != null)
                    {
                        return new SiGetUnitsFromCastle()
                        {
                            castle = useCastle
                        };
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Chooses the next waypoint and an action for it. Candidates are every waypoint in the
        /// resolved container other than the current one, not blocked by a search entry, and
        /// passing FilterWayPoint. They are tried nearest first.
        /// </summary>
        private IEnumerator<float> GetNextWaypointAction(GetSiTurnActionResult getSiTurnActionResult)
        {
            getSiTurnActionResult.siTurnAction = null;


            var nextWayPoints = WayPointContainer.WayPoints.Where(x =>
            {
                if (x != null)
                {
                    if (currentWayPoint == null || currentWayPoint.id != x.id)
                    {
                        if (wayPointsSearched.All(z => z.id != x.id || z.IsValidToCheck()))
                        {
                            return FilterWayPoint(x);
                        }
                    }
                }

                return false;
            }).OrderBy(x => Vector3.Distance(x.transform.position, unit.transform.position)).ToList();

            

            WayPoint selectedWayPoint = null;

            foreach (var nextWayPoint in nextWayPoints)
            {
                if (checkIfCanMoveToWayPoint)
                {
                    CanMoveToResult canMoveToResult = new CanMoveToResult();
                    // This check sums raw node penalties and has no near-target allowance, unlike
                    // CanMoveToTarget.
                    yield return Timing.WaitUntilDone(CanMoveTo(nextWayPoint, canMoveToResult));

                    yield return Timing.WaitForOneFrame;

                    if (!canMoveToResult.Result)
                    {
                        continue;
                    }

                    
                }

                
                // Recorded before the guard check, so a waypoint left for a guard battle still
                // becomes currentWayPoint.
                selectedWayPoint = nextWayPoint;
                if (nextWayPoint.guardedBy != null && CanDefeatUnit(nextWayPoint.guardedBy))
                {
                    // A beatable guard is attacked first. No search entry is added, so the
                    // waypoint stays a candidate afterwards.
                    getSiTurnActionResult.siTurnAction = SiTurnAction.GetGuardedBattleAction(nextWayPoint.guardedBy);
                    yield break;
                }

                // Waypoints flagged moveFirstToWaypoint are travelled to straight away and marked
                // as searched.
                if (nextWayPoint.moveFirstToWaypoint)
                {
                    getSiTurnActionResult.siTurnAction = new SiMoveToWaypoint(nextWayPoint.guardedBy)
                    {
                        wayPoint = nextWayPoint,
                    };
                    wayPointsSearched.Add(new WayPointSearchData(nextWayPoint));
                    break;
                }


                // GetWayPointAction reads currentWayPoint, which at this point is still the
                // previous waypoint, not this candidate.
                yield return Timing.WaitUntilDone(GetWayPointAction(getSiTurnActionResult));

                yield return Timing.WaitForOneFrame;

                // The scan found nothing, so the hero moves to the candidate and marks it
                // searched. If the scan found an action, the loop goes on to later candidates with
                // that action kept in the holder.
                if (getSiTurnActionResult.siTurnAction == null)
                {
                    getSiTurnActionResult.siTurnAction = new SiMoveToWaypoint(nextWayPoint.guardedBy)
                    {
                        wayPoint = nextWayPoint,
                    };
                    wayPointsSearched.Add(new WayPointSearchData(nextWayPoint));
                    break;
                }

                yield return Timing.WaitForOneFrame;
            }

            // When the hero leaves a waypoint, its search entry gets SetRefreshAt, so the entry
            // can later become valid to check again.
            if (currentWayPoint != null)
            {
                if (selectedWayPoint == null || currentWayPoint.id != selectedWayPoint.id)
                {
                    wayPointsSearched.FirstOrDefault(x => x.id == currentWayPoint.id)?.SetRefreshAt();
                }
            }

            currentWayPoint = selectedWayPoint;

            // With no action, no waypoint is kept. The next turn then starts without a current
            // waypoint.
            if (getSiTurnActionResult.siTurnAction == null)
            {
                currentWayPoint = null;
            }
        }

        /// <summary>
        /// Compares the best building action with the nearest reachable pickup, then with the
        /// nearest neutral battle. Each step goes through GetBestAction, so a later candidate
        /// replaces an earlier one only when it is reachable and either strictly cheaper or the
        /// earlier one is unreachable.
        /// </summary>
        private IEnumerator<float> GetWayPointAction(GetSiTurnActionResult getSiTurnActionResult)
        {

            getSiTurnActionResult.siTurnAction = null;

            yield return Timing.WaitUntilDone(GetBuildingAction(getSiTurnActionResult));
            yield return Timing.WaitForOneFrame;

            var currentBestAction = getSiTurnActionResult.siTurnAction;

            var selectedSiTurnAction = new SelectedSiTurnAction();

            var potentialPickupItemAction = GetPickupItemAction();
            yield return Timing.WaitUntilDone(GetBestAction(currentBestAction, potentialPickupItemAction, selectedSiTurnAction));
            currentBestAction = selectedSiTurnAction.SiTurnAction;
            yield return Timing.WaitForOneFrame;

            var potentialBattleAction = GetBattleAction();
            yield return Timing.WaitUntilDone(GetBestAction(currentBestAction, potentialBattleAction, selectedSiTurnAction));
            currentBestAction = selectedSiTurnAction.SiTurnAction;

            yield return Timing.WaitForOneFrame;

            getSiTurnActionResult.siTurnAction = currentBestAction;

        }

        /// <summary>
        /// Visits eight building kinds near the current waypoint in a fixed order: castle, reward,
        /// resource, statistics, skill points, experience, barracks, movement and mana regen. The
        /// nearest qualifying building of each kind is compared against the best so far. A
        /// candidate needs a beatable entrance unit or none, a beatable defender, and a non-null
        /// world object. Because CanDefeatUnit rolls each time, a farther building can be chosen
        /// when the roll fails for a nearer one.
        /// </summary>
        private IEnumerator<float> GetBuildingAction(GetSiTurnActionResult getSiTurnActionResult)
        {
            getSiTurnActionResult.siTurnAction = null;

            if (currentWayPoint == null)
            {
                yield break;
            }

            SiTurnAction currentBestAction = null;

            var selectedSiTurnAction = new SelectedSiTurnAction();

            // Castles already owned by this hero's player are skipped. Ownership is compared by
            // the instance id of the player's GameObject.
            var castle = currentWayPoint.GetBuildings<Castle>().Where(x => SiTurnAction.CanRunAction(x.BaseWorldObject, CanDefeatUnit) && !(x.owner != null && x.owner.gameObject.GetInstanceID() == unit.Player.gameObject.GetInstanceID()))
                .OrderBy(x => Vector2.Distance(x.transform.position, unit.transform.position))
                .FirstOrDefault(x =>
                {
                    if (x.EntranceUnit == null || CanDefeatUnit(x.EntranceUnit))
                    {
                        if (CanDefeatUnit(x.DefendingUnit))
                        {
                            return CanMoveTo(x.BaseWorldObject);
                        }
                    }

                    return false;
                });
            
            if (castle != null)
            {
                var potentialCastleAction = new SiOpenBuilding(castle.BaseWorldObject.guardedBy)
                {
                    building = castle,
                };
                
                yield return Timing.WaitUntilDone(GetBestAction(currentBestAction, potentialCastleAction, selectedSiTurnAction));
                currentBestAction = selectedSiTurnAction.SiTurnAction;
            }

            yield return Timing.WaitForOneFrame;

            // Reward buildings are skipped once empty.
            var rewardBuilding = currentWayPoint.GetBuildings<RewardBuilding>().Where(x => SiTurnAction.CanRunAction(x.BaseWorldObject, CanDefeatUnit) && !x.isEmpty)
                .OrderBy(x => Vector2.Distance(x.transform.position, unit.transform.position))
                .FirstOrDefault(x =>
                 {
                     if (x.EntranceUnit == null || CanDefeatUnit(x.EntranceUnit))
                     {
                         if (CanDefeatUnit(x.DefendingUnit))
                         {
                             return CanMoveTo(x.BaseWorldObject);
                         }
                     }

                     return false;
                 });

            if (rewardBuilding != null)
            {
                var potentialRewardBuildingAction = new SiOpenBuilding(rewardBuilding.BaseWorldObject.guardedBy)
                {
                    building = rewardBuilding,
                };

                yield return Timing.WaitUntilDone(GetBestAction(currentBestAction, potentialRewardBuildingAction, selectedSiTurnAction));
                currentBestAction = selectedSiTurnAction.SiTurnAction;
            }

            yield return Timing.WaitForOneFrame;

            // Resource buildings use the same ownership test as castles.
            var resourceBuilding = currentWayPoint.GetBuildings<ResourceBuilding>().Where(x => SiTurnAction.CanRunAction(x.BaseWorldObject, CanDefeatUnit) && !(x.owner != null && x.owner.gameObject.GetInstanceID() == unit.Player.gameObject.GetInstanceID()))
                .OrderBy(x => Vector2.Distance(x.transform.position, unit.transform.position))
                .FirstOrDefault(x =>
                 {
                     if (x.EntranceUnit == null || CanDefeatUnit(x.EntranceUnit))
                     {
                         if (CanDefeatUnit(x.DefendingUnit))
                         {
                             return CanMoveTo(x.BaseWorldObject);
                         }
                     }

                     return false;
                 });

            if (resourceBuilding != null)
            {
                var potentialResourceBuildingAction = new SiOpenBuilding(resourceBuilding.BaseWorldObject.guardedBy)
                {
                    building = resourceBuilding,
                };

                yield return Timing.WaitUntilDone(GetBestAction(currentBestAction, potentialResourceBuildingAction, selectedSiTurnAction));
                currentBestAction = selectedSiTurnAction.SiTurnAction;
            }

            yield return Timing.WaitForOneFrame;

            // Statistics, skill-point, experience and regen buildings are offered only when
            // ValidUnit accepts this hero.
            var statisticsBuilding = currentWayPoint.GetBuildings<StatisticsBuilding>().Where(x => SiTurnAction.CanRunAction(x.BaseWorldObject, CanDefeatUnit) && x.ValidUnit(unit))
                .OrderBy(x => Vector2.Distance(x.transform.position, unit.transform.position))
                .FirstOrDefault(x =>
                 {
                     if (x.EntranceUnit == null || CanDefeatUnit(x.EntranceUnit))
                     {
                         if (CanDefeatUnit(x.DefendingUnit))
                         {
                             return CanMoveTo(x.BaseWorldObject);
                         }
                     }

                     return false;
                 });

            if (statisticsBuilding != null)
            {
                var potentialStatisticsBuildingAction = new SiOpenBuilding(statisticsBuilding.BaseWorldObject.guardedBy)
                {
                    building = statisticsBuilding,
                };


                yield return Timing.WaitUntilDone(GetBestAction(currentBestAction, potentialStatisticsBuildingAction, selectedSiTurnAction));
                currentBestAction = selectedSiTurnAction.SiTurnAction;
            }

            yield return Timing.WaitForOneFrame;

            var skillPointsBuilding = currentWayPoint.GetBuildings<SkillPointsBuilding>().Where(x => SiTurnAction.CanRunAction(x.BaseWorldObject, CanDefeatUnit) && x.ValidUnit(unit))
                .OrderBy(x => Vector2.Distance(x.transform.position, unit.transform.position))
                .FirstOrDefault(x =>
                 {
                     if (x.EntranceUnit == null || CanDefeatUnit(x.EntranceUnit))
                     {
                         if (CanDefeatUnit(x.DefendingUnit))
                         {
                             return CanMoveTo(x.BaseWorldObject);
                         }
                     }

                     return false;
                 });

            if (skillPointsBuilding != null)
            {
                var potentialSkillPointsBuildingAction = new SiOpenBuilding(skillPointsBuilding.BaseWorldObject.guardedBy)
                {
                    building = skillPointsBuilding,
                };


                yield return Timing.WaitUntilDone(GetBestAction(currentBestAction, potentialSkillPointsBuildingAction, selectedSiTurnAction));
                currentBestAction = selectedSiTurnAction.SiTurnAction;
            }

            yield return Timing.WaitForOneFrame;

            var experienceBuilding = currentWayPoint.GetBuildings<ExperienceBuilding>().Where(x => SiTurnAction.CanRunAction(x.BaseWorldObject, CanDefeatUnit) && x.ValidUnit(unit))
                .OrderBy(x => Vector2.Distance(x.transform.position, unit.transform.position))
                .FirstOrDefault(x =>
                {
                    if (x.EntranceUnit == null || CanDefeatUnit(x.EntranceUnit))
                    {
                        if (CanDefeatUnit(x.DefendingUnit))
                        {
                            return CanMoveTo(x.BaseWorldObject);
                        }
                    }

                    return false;
                });

            if (experienceBuilding != null)
            {
                var potentialExperienceBuildingAction = new SiOpenBuilding(experienceBuilding.BaseWorldObject.guardedBy)
                {
                    building = experienceBuilding,
                };


                yield return Timing.WaitUntilDone(GetBestAction(currentBestAction, potentialExperienceBuildingAction, selectedSiTurnAction));
                currentBestAction = selectedSiTurnAction.SiTurnAction;
            }

            yield return Timing.WaitForOneFrame;

            // Barracks are offered only when SiShouldEnter accepts this hero.
            var unitBarracksBuilding = currentWayPoint.GetBuildings<CreatureBarracksWorldBuilding>().Where(x => SiTurnAction.CanRunAction(x.BaseWorldObject, CanDefeatUnit) && x.SiShouldEnter(unit))
                .OrderBy(x => Vector2.Distance(x.transform.position, unit.transform.position))
                .FirstOrDefault(x =>
                 {
                     if (x.EntranceUnit == null || CanDefeatUnit(x.EntranceUnit))
                     {
                         if (CanDefeatUnit(x.DefendingUnit))
                         {
                             return CanMoveTo(x.BaseWorldObject);
                         }
                     }

                     return false;
                 });

            if (unitBarracksBuilding != null)
            {
                var potentialCreatureBarrackWorldBuildingAction = new SiOpenBuilding(unitBarracksBuilding.BaseWorldObject.guardedBy)
                {
                    building = unitBarracksBuilding,
                };
                yield return Timing.WaitUntilDone(GetBestAction(currentBestAction, potentialCreatureBarrackWorldBuildingAction, selectedSiTurnAction));
                currentBestAction = selectedSiTurnAction.SiTurnAction;
            }

            yield return Timing.WaitForOneFrame;

            var movementRegenBuilding = currentWayPoint.GetBuildings<MovementRegenBuilding>().Where(x => SiTurnAction.CanRunAction(x.BaseWorldObject, CanDefeatUnit) && x.ValidUnit(unit))
                .OrderBy(x => Vector2.Distance(x.transform.position, unit.transform.position))
                .FirstOrDefault(x =>
                {
                    if (x.EntranceUnit == null || CanDefeatUnit(x.EntranceUnit))
                    {
                        if (CanDefeatUnit(x.DefendingUnit))
                        {
                            return CanMoveTo(x.BaseWorldObject);
                        }
                    }

                    return false;
                });

            if (movementRegenBuilding != null)
            {
                var potentialMovementRegenBuildingAction = new SiOpenBuilding(movementRegenBuilding.BaseWorldObject.guardedBy)
                {
                    building = movementRegenBuilding,
                };


                yield return Timing.WaitUntilDone(GetBestAction(currentBestAction, potentialMovementRegenBuildingAction, selectedSiTurnAction));
                currentBestAction = selectedSiTurnAction.SiTurnAction;
            }
            
            yield return Timing.WaitForOneFrame;
            
            var manaRegenBuilding = currentWayPoint.GetBuildings<ManaRegenBuilding>().Where(x => SiTurnAction.CanRunAction(x.BaseWorldObject, CanDefeatUnit) && x.ValidUnit(unit))
                .OrderBy(x => Vector2.Distance(x.transform.position, unit.transform.position))
                .FirstOrDefault(x =>
                {
                    if (x.EntranceUnit == null || CanDefeatUnit(x.EntranceUnit))
                    {
                        if (CanDefeatUnit(x.DefendingUnit))
                        {
                            return CanMoveTo(x.BaseWorldObject);
                        }
                    }

                    return false;
                });

            if (manaRegenBuilding != null)
            {
                var potentialManaRegenBuildingAction = new SiOpenBuilding(manaRegenBuilding.BaseWorldObject.guardedBy)
                {
                    building = manaRegenBuilding,
                };


                yield return Timing.WaitUntilDone(GetBestAction(currentBestAction, potentialManaRegenBuildingAction, selectedSiTurnAction));
                currentBestAction = selectedSiTurnAction.SiTurnAction;
            }

            yield return Timing.WaitForOneFrame;

            // Null when no building kind produced a reachable candidate.
            getSiTurnActionResult.siTurnAction = currentBestAction;
        }

        /// <summary>
        /// Finds the nearest neutral enemy unit registered in the current waypoint's range. It must
        /// lie within enemyHeroSearch of the hero, pass the random defeat test and have a world
        /// object. Returns null when the waypoint is missing, the hero is gone, or no such unit
        /// exists.
        /// </summary>
        private SiTurnAction GetBattleAction()
        {
            if (currentWayPoint == null || unit == null || !unit.isAlive)
            {
                return null;
            }
            var unitInRange = currentWayPoint.GetUnitsInRange().Where(x => x != null
                && x.gameObject.activeSelf
                && x.isAlive
                && SiTurnAction.CanRunAction(x.BaseWorldObject, CanDefeatUnit)
                && x.IsEnemyTo(unit)
                && x.gameObject.GetInstanceID() != unit.gameObject.GetInstanceID()).Where(x => x.Player.playerData.isNeutral)
                .Select(x => new
                {
                    x,
                    distance = Vector3.Distance(x.transform.position, transform.position)
                })
                .OrderBy(x => x.distance)
                .Where(x => x.distance <= enemyHeroSearch && CanDefeatUnit(x.x) && CanMoveTo(x.x.BaseWorldObject))
                .OrderBy(x => x.distance)
                .Select(x => x.x)
                .FirstOrDefault();

            if (unitInRange == null)
            {
                return null;
            }

            return new SiBattleUnit(unitInRange.BaseWorldObject.guardedBy)
            {
                unit = unitInRange,
                followRange = unitInRange.Player.playerData.isNeutral ? float.MaxValue : currentWayPoint.searchRange
            };
        }



        /// <summary>
        /// Finds the nearest non-neutral enemy unit within enemyHeroSearch anywhere in the scene.
        /// It skips the hero itself and any inactive or dead unit.
        /// </summary>
        private SiTurnAction GetBattleActionAttackPlayer()
        {
            var unitInRange = Utils.ObjectFinder.FindObjectInScene<Unit>(transform.position, enemyHeroSearch).Where(x => SiTurnAction.CanRunAction(x.BaseWorldObject, CanDefeatUnit) && x != null
                    && x.gameObject.activeSelf
                    && x.isAlive
                    && x.IsEnemyTo(unit)
                    && x.gameObject.GetInstanceID() != unit.gameObject.GetInstanceID()).Where(x => !x.Player.playerData.isNeutral)
                .Select(x => new
                {
                    x,
                    distance = Vector3.Distance(x.transform.position, transform.position)
                })
                .OrderBy(x => x.distance)
                .Where(x => x.distance <= enemyHeroSearch && CanDefeatUnit(x.x) && CanMoveTo(x.x.BaseWorldObject))
                .OrderBy(x => x.distance)
                .Select(x => x.x)
                .FirstOrDefault();

            if (unitInRange == null)
            {
                return null;
            }

            // canSkip false means a later GetNextAction will not replace this attack with another
            // one, and it is resumed while unfinished and reachable.
            return new SiBattleUnit(unitInRange.BaseWorldObject.guardedBy)
            {
                unit = unitInRange,
                canSkip = false,
                followRange = enemyHeroFollowRange
            };
        }

        /// <summary>
        /// Returns an action for the nearest pickup in range of the current waypoint that is not
        /// yet picked up and whose guard passes CanRunAction.
        /// </summary>
        private SiTurnAction GetPickupItemAction()
        {
            if (currentWayPoint == null)
            {
                return null;
            }

            var pickUpItem = currentWayPoint.GetPickUpsInRange().Where(x => x != null && !x.pickedUp && SiTurnAction.CanRunAction(x.BaseWorldObject, CanDefeatUnit))
                .OrderBy(x => Vector3.Distance(x.transform.position, transform.position))
                .FirstOrDefault(x => CanMoveTo(x.BaseWorldObject));

            if (pickUpItem == null)
            {
                return null;
            }

            return new SiCollectPickupItem(pickUpItem.BaseWorldObject.guardedBy)
            {
                pickUpItem = pickUpItem,
            };
        }

        /// <summary>
        /// Returns true for any non-null object. The real path check happens later, in
        /// GetBestAction through CanMoveToTarget.
        /// </summary>
        private bool CanMoveTo(BaseWorldObject baseWorldObject)
        {
            if (baseWorldObject == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Path check toward a waypoint's own position that polls once per fixed time step.
        /// Distance is the plain sum of node penalties. GetNextWaypointAction reads only Result.
        /// </summary>
        private IEnumerator<float> CanMoveTo(WayPoint wayPoint, CanMoveToResult canMoveToResult)
        {
            if (wayPoint == null || unit == null)
            {
                canMoveToResult.Result = false;
                yield break;
            }

            var path = MonoBehaviourSingleton<PathFinder>.Instance.GetPath(unit.transform.position, wayPoint.transform.position, unit);

            while (!path.IsReady)
            {
                yield return Timing.WaitForSeconds(Time.fixedDeltaTime);
            }
            
            canMoveToResult.Result = path.IsValid;
            if (path.WayPoints.Any())
            {
                canMoveToResult.Distance = path.WayPoints.Sum(x => x.penalty);
            }
        }
    }
}
