/*
 * Runs an automatic fight between two units without the visual battle, as an MEC coroutine that
 * plays one round per frame. InitFight builds an occupancy map from the battlefield's hex
 * coordinates, wraps each side's hero and creature stacks in BattleSimulationUnit objects, and
 * sorts them into turn order. In each round every unit acts through Process, dead non-hero stacks
 * are removed and their hexes freed, and the loop ends once a side has no creature stacks left.
 * The result object is handed back at once and is only filled when the coroutine ends. The units
 * read hexUnits and call GetClosestWalkableNeighbourTo, so the board is state shared by all of
 * them.
 */
using BattleSimulationUnit = Game.Battle.Simulator.BattleSimulationUnit;
using Game.HexGrids;
using Game.World.Players.Units;
using MEC;
using System;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace Game.Battle.Simulator
{
    public class BattleSimulation : MonoBehaviourSingleton<BattleSimulation>
    {
        /// <summary>
        /// Maps each battlefield hex to the unit standing on it, or to null when the hex is free; a
        /// coordinate missing from the map counts as off the board.
        /// </summary>
        public Dictionary<HexCoordinates, BattleSimulationUnit> hexUnits;

        /// <summary>
        /// Turn order of the current fight, heroes included; InitFight rebuilds it for each fight.
        /// </summary>
        public List<BattleSimulationUnit> battleSimulationUnits;

        /// <summary>
        /// Per-side creature stacks only, since heroes are not added, so the result can report
        /// losses by slot.
        /// </summary>
        private List<BattleSimulationUnit> _attackerUnits;
        private List<BattleSimulationUnit> _defenderUnits;

        /// <summary>
        /// Null before the first fight and after Stop; a fight that has finished leaves a handle
        /// whose IsRunning is false.
        /// </summary>
        private CoroutineHandle? _handle;

        public bool IsBusy()
        {
            return _handle != null && _handle.Value.IsRunning;
        }

        /// <summary>
        /// Returns null while another fight is running, and the units are flagged inBattle even
        /// then. Otherwise the returned result is empty until the coroutine finishes.
        /// </summary>
        public BattleSimulationResult SimulateFight(Unit attacker, Unit defender, Action<string> logAction)
        {
            attacker.inBattle = true;
            defender.inBattle = true;
            if (_handle != null)
            {
                if (_handle.Value.IsRunning)
                {
                    return null;
                }
            }

            var battleSimulationResult = new BattleSimulationResult();
            _handle = Timing.RunCoroutine(SimulateFight(battleSimulationResult, attacker, defender, logAction));
            return battleSimulationResult;
        }
        
        /// <summary>
        /// Lets a caller wait on the fight. It runs the simulation through WaitUntilDone without
        /// storing _handle, so IsBusy and Stop do not see this fight.
        /// </summary>
        public IEnumerator<float> SimulateFight(Unit attacker, Unit defender, Action<string> logAction, BattleSimulationResult battleSimulationResult)
        {
            attacker.inBattle = true;
            defender.inBattle = true;
            yield return Timing.WaitUntilDone(SimulateFight(battleSimulationResult, attacker, defender, logAction));
        }


        /// <summary>
        /// Killing the coroutine mid-fight leaves the result object without its Init data.
        /// </summary>
        public void Stop()
        {
            if (_handle != null)
            {
                Timing.KillCoroutines(_handle.Value);
                _handle = null;
            }
        }
        
        private IEnumerator<float> SimulateFight(BattleSimulationResult battleSimulationResult, Unit attacker, Unit defender, Action<string> logAction)
        {
            InitFight(attacker, defender);

            var attackerWon = false;

            bool attackerIsAlive;
            bool defenderIsAlive;
            do
            {
                // Process runs lazily as the Select is enumerated, so units act one after another
                // in turn order. A unit killed earlier in the same round only logs "Is dead.".
                foreach (var logs in battleSimulationUnits.Select(battleSimulationUnit => battleSimulationUnit.Process()))
                {
                    foreach (var log in logs)
                    {
                        logAction?.Invoke(log);
                        Debug.Log(log);
                    }
                }

                // ToList takes a snapshot before the list is modified. Heroes are never removed,
                // because IsAlive is always true for them.
                foreach (var removeBattleSimulationUnit in battleSimulationUnits.Where(x => !x.IsAlive() && !x.IsHero).ToList())
                {
                    battleSimulationUnits.Remove(removeBattleSimulationUnit);
                    foreach (var occupiedHex in hexUnits.Where(x => x.Value == removeBattleSimulationUnit).Select(x => x.Key).ToList())
                    {
                        hexUnits[occupiedHex] = null;
                    }
                }
                
                // Heroes do not count toward survival, so a side left with only its hero has lost.
                attackerIsAlive = battleSimulationUnits.Any(x => x.IsAttacker && !x.IsHero);
                defenderIsAlive = battleSimulationUnits.Any(x => !x.IsAttacker && !x.IsHero);
                
                if (attackerIsAlive && !defenderIsAlive)
                {
                    attackerWon = true;
                    break;
                }

                // If both sides lose their last stacks in the same round, neither break fires. The
                // while condition then ends the loop with attackerWon still false, so the defender
                // is reported as the winner.
                if (!attackerIsAlive && defenderIsAlive)
                {
                    break;
                }

                yield return Timing.WaitForOneFrame;
            } while (attackerIsAlive && defenderIsAlive);
            
            battleSimulationResult.Init(attacker, _attackerUnits, defender, _defenderUnits, attackerWon);
        }

        /// <summary>
        /// Returns the target hex itself if it is free. Otherwise it returns the free neighbour of
        /// the target closest to from; for example, free neighbours at distances 2 and 4 give the
        /// one at 2. It returns null when every neighbour is occupied or off the board.
        /// </summary>
        public HexCoordinates? GetClosestWalkableNeighbourTo(HexCoordinates from, HexCoordinates to)
        {
            if (hexUnits.TryGetValue(to, out var dictionaryValue))
            {
                if (dictionaryValue == null)
                {
                    return to;
                }
            }

            var walkableNeighbours = HexagonMath.GetNeighbours(to)
                .Where(node => hexUnits.TryGetValue(node, out var unitValue) && unitValue == null)
                .OrderBy(x => x.GetDistance(from))
                .ToList();

            // HexCoordinates is a value type, so FirstOrDefault on an empty list would return a
            // default coordinate rather than null; this explicit check makes "no free hex" come
            // back as null.
            if (!walkableNeighbours.Any())
            {
                return null;
            }

            return walkableNeighbours.FirstOrDefault();
        }

        #region Init

        private void InitFight(Unit attacker, Unit defender)
        {
            CreateBoard();
            battleSimulationUnits = new List<BattleSimulationUnit>();
            InitAttacker(attacker);
            InitDefender(defender);
            // Units with higher Priority act first. Ties are ordered by a random key, so units of
            // equal priority can act in a different order in each fight.
            battleSimulationUnits = battleSimulationUnits
                    .OrderByDescending(x => x.BattleUnit.Priority)
                    .ThenBy(x => UnityEngine.Random.Range(0f, 1f))
                    .ToList();
        }

        private void CreateBoard()
        {
            hexUnits = new Dictionary<HexCoordinates, BattleSimulationUnit>();
            // The board copies the hex keys of BattleManager's battlefield grid, so that
            // battlefield must exist before a fight is simulated.
            foreach (var hexCoordinate in BattleManager.Instance.battlefield.hexGrid.hexes.Keys)
            {
                hexUnits.Add(hexCoordinate, null);
            }
        }

        private void InitAttacker(Unit attacker)
        {
            _attackerUnits = new List<BattleSimulationUnit>();
            var startCoords = BattleManager.Instance.battlefield.attackerNodes.Select(x => x.hexCoordinates).ToList();
            InitUnit(attacker, _attackerUnits, startCoords, true);
        }

        private void InitDefender(Unit defender)
        {
            _defenderUnits = new List<BattleSimulationUnit>();
            var startCoords = BattleManager.Instance.battlefield.defenderNodes.Select(x => x.hexCoordinates)
                .ToList();
            InitUnit(defender, _defenderUnits, startCoords, false);
        }

        private void InitUnit(Unit unit, List<BattleSimulationUnit> units, List<HexCoordinates> startCoords, bool isAttacker)
        {
            if (unit.hero != null)
            {
                // Heroes get slot -1 and no hex, so they never occupy the board and are filtered
                // out of the results.
                battleSimulationUnits.Add(new BattleSimulationUnit(unit.hero, -1, this, isAttacker));
            }

            for (var i = 0; i < unit.creatures.Length; i++)
            {
                var battleUnit = unit.creatures[i];
                if (battleUnit == null) continue;
                // Each non-empty creature slot takes, and removes, the first remaining spawn node,
                // so slots claim nodes in the order of the node list.
                var startCoord = startCoords.FirstOrDefault();
                startCoords.Remove(startCoord);
                var battleSimulationUnit = new BattleSimulationUnit(battleUnit, i, this, isAttacker, startCoord);
                battleSimulationUnits.Add(battleSimulationUnit);
                units.Add(battleSimulationUnit);
            }
        }

        #endregion
    }
}
