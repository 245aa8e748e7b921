/*
 * Plays a battle unit's turn automatically. Run picks the nearest valid target from the battle
 * queue, lets a hero first try a damage spell, then runs Attack, which attacks in range, moves a
 * creature in to attack, or walks toward the target. Run retries with the next-nearest target
 * until an attack step reports success, or ends the turn once no target is left. Coroutines cannot
 * return values, so results come back through small mutable holder objects. Run stores the acting
 * unit in _currentUnit, and Attack reads it from there, so Attack only works after Run has set it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Battle;
using Game.Battle.BattleUnits;
using Game.HexGrids;
using Game.World;
using Game.World.Players;
using Game.World.Players.Units;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.Players.Units.BattleUnits.Heroes;
using Prefabs.Spells.Scripts;
using MEC;
using UnityEngine;
using GameObjectStatistics = Game.World.GameObjectStatistics;

namespace SI
{
    public class BattleUnitSi : MonoBehaviourSingleton<BattleUnitSi>
    {
        /// <summary>
        /// Set at the start of each Run and read by Attack and by the hero check in Run, so both
        /// act on the unit of the most recent Run.
        /// </summary>
        private Game.Battle.BattleUnits.BattleUnit _currentUnit;
        /// <summary>
        /// When true, Run also acts for units of non-AI players; SetPlayerSi flips it.
        /// </summary>
        public bool playerUnitsAreAlsoSi = false;

        /// <summary>
        /// Filters the battle queue with attacker.IsValidTarget, drops units whose GameObject
        /// instance ID matches any in except, and returns the one nearest in x and y, or null if
        /// none remain. For example, with targets at distances 3 and 5, the first call returns the
        /// one at 3; once it is in except, the one at 5.
        /// </summary>
        private BattleUnit GetBestTarget(BattleUnit attacker, List<BattleUnit> except)
        {
            var battleUnits = BattleManager.Instance.Queue.Where(attacker.IsValidTarget);

            if (except != null)
            {
                // Matching is by GameObject instance ID, not by object reference.
                battleUnits = battleUnits.Where(x => except.All(z => z.gameObject.GetInstanceID() != x.gameObject.GetInstanceID()));
            }

            return battleUnits.OrderBy(x => Vector2.Distance(attacker.transform.position, x.transform.position))
                .FirstOrDefault();
        }

        /// <summary>
        /// Switching on starts Run at once for the current unit, but only if it belongs to a human,
        /// non-neutral player; a unit that cannot attack just ends its turn. Switching off affects
        /// only Runs started later, because Run checks the flag on entry only.
        /// </summary>
        public void SetPlayerSi()
        {
            playerUnitsAreAlsoSi = !playerUnitsAreAlsoSi;
            if (playerUnitsAreAlsoSi)
            {
                var unit = BattleManager.Instance.current;
                if (unit == null || unit.Player.playerData.isAi || unit.Player.playerData.isNeutral)
                {
                    return;
                }

                if (!unit.CanAttack)
                {
                    BattleManager.Instance.EndTurn(unit);
                    return;
                }

                Timing.RunCoroutine(BattleUnitSi.Instance.Run(unit));
            }
        }

        /// <summary>
        /// Picks a damage spell castable on the target's hex whose mana cost does not exceed the
        /// hero's current mana. Ordering by fresh Guids makes the choice random; the result is null
        /// if no spell qualifies.
        /// </summary>
        private Spell GetSpell(Hero hero, BattleUnit target)
        {
            var mana = hero.statistics[GameObjectStatistics.StatisticsType.Mana].value;
            return hero.SpellCaster.SpellBook.spells.Where(x => x.spellType == SpellType.Damage).Where(x => x.CanCastOn(hero.SpellCaster, target.HexNode)).Where(x => x.manaCost <= mana).OrderBy(x => Guid.NewGuid()).FirstOrDefault();
        }

        /// <summary>
        /// Only Hero attackers cast anything; other units leave the flag false. The flag is set
        /// only after the cast coroutine has finished, followed by a one-second pause.
        /// </summary>
        private IEnumerator<float> CastSpell(BattleUnit attacker, BattleUnit target, SpellCastResult spellCastResult)
        {
            if (target == null)
            {
                yield break;
            }

            switch (attacker)
            {
                case Hero hero:
                {
                    var spell = GetSpell(hero, target);
                    // Mana and CanCast are checked again before casting.
                    if (spell == null || hero.statistics[GameObjectStatistics.StatisticsType.Mana].value < spell.manaCost || !hero.SpellCaster.CanCast(spell))
                    {
                        yield break;
                    }

                    yield return Timing.WaitUntilDone(hero.SpellCaster.SiCastSpell(spell, target));

                    spellCastResult.SpellCasted = true;
                    yield return Timing.WaitForSeconds(1);
                    break;
                }
            }
        }

        public IEnumerator<float> Run(BattleUnit unit)
        {
            // Does nothing for dead units, for non-AI units while the flag is off, or once the
            // battle is ending.
            if (!unit.IsAlive || (!unit.Player.playerData.isAi && !playerUnitsAreAlsoSi) || BattleManager.Instance.battleManagerState == BattleManagerState.EndBattle)
            {
                yield break;
            }

            _currentUnit = unit;
            // Each pass that does not break adds its target here, so a failed target is not tried
            // again in this turn.
            var excludeTargets = new List<BattleUnit>();
            var attackResult = new SiAttackResult {Succeeded = false};

            // Loops until an Attack step sets Succeeded; the exits with EndTurn handle the case
            // where no target is left.
            while (!attackResult.Succeeded)
            {
                var target = GetBestTarget(unit, excludeTargets);
                if (target == null)
                {
                    BattleManager.Instance.EndTurn(unit);
                    break;
                }

                if (_currentUnit is Hero hero)
                {
                    var spellCastResult = new SpellCastResult {SpellCasted = false};
                    // CancelWith ties the child coroutine to the unit's GameObject, so MEC stops
                    // it once that object is destroyed.
                    yield return Timing.WaitUntilDone(Timing.RunCoroutine(CastSpell(hero, target, spellCastResult).CancelWith(unit.gameObject)));
                    // After a successful spell, the physical attack goes to the next-nearest other
                    // target and falls back to the spell's target if none is left. Example: spell
                    // on A at distance 2, then attack B at 4; with only A present, A is attacked.
                    if (spellCastResult.SpellCasted)
                    {
                        var tmpTarget = target;
                        excludeTargets.Add(target);
                        target = GetBestTarget(unit, excludeTargets);
                        if (target == null)
                        {
                            target = tmpTarget;
                        }
                    }
                }

                if (target == null)
                {
                    BattleManager.Instance.EndTurn(unit);
                    break;
                }

                // Whatever Attack reports, the target is excluded afterwards, so a false result
                // makes the next pass try another unit.
                yield return Timing.WaitUntilDone(Timing.RunCoroutine(Attack(target, attackResult).CancelWith(unit.gameObject)));
                excludeTargets.Add(target);
            }
        }

        /// <summary>
        /// Holder classes stand in for out parameters, which C# iterator methods cannot have.
        /// </summary>
        private class SpellCastResult
        {
            public bool SpellCasted { get; set; }
        }

        private class SiAttackResult
        {
            public bool Succeeded { get; set; }
        }

        /// <summary>
        /// Handles three cases in order: in attack range and able to attack, it attacks at once and
        /// succeeds. In movement range, only a creature that can attack moves and attacks, and it
        /// succeeds unless no path exists; a hero or a unit unable to attack leaves Succeeded
        /// false. Otherwise it walks toward the target's hex, and a successful walk also counts as
        /// success, which ends Run's loop without an attack.
        /// </summary>
        private IEnumerator<float> Attack(BattleUnit target, SiAttackResult siAttackResult)
        {
            // Used only by the last branch.
            var hexNavAgentMoveToNodeResult = new HexNavAgentMoveToNodeResult();
            if (_currentUnit.IsTargetInAttackRange(target) && _currentUnit.CanAttack)
            {
                _currentUnit.Attack(target);
                siAttackResult.Succeeded = true;
            }
            else if (_currentUnit.IsTargetInMovementRange(target))
            {
                if (_currentUnit is Creature creature && _currentUnit.CanAttack)
                {
                    var result = new MoveToAndAttackResult();
                    yield return Timing.WaitUntilDone(creature._MoveToAndAttack(target.HexNode, target, result));
                    siAttackResult.Succeeded = result.Result != MoveToAndAttackResultEnum.NoPath;
                }
            }
            else if (target != null)
            {
                yield return Timing.WaitUntilDone(_currentUnit._MoveTo(target.HexNode, hexNavAgentMoveToNodeResult));
                siAttackResult.Succeeded = hexNavAgentMoveToNodeResult.Succeeded;
            }
        }
    }
}
