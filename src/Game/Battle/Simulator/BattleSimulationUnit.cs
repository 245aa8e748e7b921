/*
 * Models one creature stack or hero during a simulated fight: its count, its pooled health, its
 * hex on the shared board and its choice each turn. Process picks the nearest valid enemy that is
 * either in range or has a free hex beside it, jumps to that hex if needed, and attacks if the
 * target is then in range. Damage comes off one health pool, per-unit health times count, and
 * DealDamageCalculation turns each hit into deaths. The constructor and MoveTo keep the unit's
 * position in step with BattleSimulation.hexUnits.
 */
using Game.Battle.BattleUnits;
using Game.Battle.BattleUnits.Calculations;
using Game.HexGrids;
using Game.World.Players.Units.BattleUnits.Creatures;
using Game.World.Players.Units.BattleUnits.Heroes;
using System.Collections.Generic;
using System.Linq;
using Utils.Extensions;

namespace Game.Battle.Simulator
{
    public class BattleSimulationUnit
    {
        private readonly BattleSimulation _battleSimulation;

        public BattleUnit BattleUnit { get; private set;  }
        public bool IsAttacker { get; private set; }
        public bool IsHero { get; private set; }

        public int Slot { get; private set; }

        private readonly int _startCount;
        private int _count;
        private float _health;
        /// <summary>
        /// Losses are counted as the units at the start minus the survivors; for example, 20 at the
        /// start and 13 left gives 7.
        /// </summary>
        public int Died => _startCount - _count;

        /// <summary>
        /// Null for heroes. A unit without a hex treats every target as in range and never moves.
        /// </summary>
        private HexCoordinates? _hexCoordinates;

        public string Name { get; private set; }

        public BattleSimulationUnit(BattleUnit battleUnit, int slot, BattleSimulation battleSimulation, bool isAttacker, HexCoordinates? hexCoordinates = null) 
        {
            Slot = slot;
            BattleUnit = battleUnit;
            _battleSimulation = battleSimulation;
            _startCount = battleUnit.UnitsCount;
            _count = battleUnit.UnitsCount;
            // Pooled health: for example, 10 units with 5 health each start at 50.
            _health = battleUnit.UnitHealth * _count;
            IsAttacker = isAttacker;
            IsHero = battleUnit is Hero;
            _hexCoordinates = hexCoordinates;
            if (_hexCoordinates != null)
            {
                // The unit claims its hex on the board as soon as it is built, which is why it
                // needs the board created first.
                _battleSimulation.hexUnits[_hexCoordinates.Value] = this;
            }

            Name = GetName();
        }

        public List<string> Process()
        {
            if (!IsAlive())
            {
                return new List<string>(){$"{GetLogPrefix()} - Is dead."};
            }

            var target = GetBestTarget();

            if (target == null)
            {
                return new List<string>() {$"{GetLogPrefix()} - No best target, end turn."};
            }

            var logs = new List<string>();
            
            // For a hero, which has no hex, this is true for any target, so heroes attack any
            // positioned enemy wherever it stands.
            if (IsInAttackRange(target._hexCoordinates))
            {
                var attackResult = Attack(target);
                logs.AddRange(GetAttackResultLog(attackResult, target));
            }
            else if (_hexCoordinates != null && target._hexCoordinates != null)
            {
                var closestWalkableNeighbour = _battleSimulation.GetClosestWalkableNeighbourTo(_hexCoordinates.Value, target._hexCoordinates.Value);
                if (closestWalkableNeighbour != null)
                {
                    MoveTo(closestWalkableNeighbour.Value);
                    var moveToLog = LogMoveTo(closestWalkableNeighbour.Value);
                    logs.Add(moveToLog);
                    if (IsInAttackRange(target._hexCoordinates))
                    {
                        var attackResult = Attack(target);
                        logs.AddRange(GetAttackResultLog(attackResult, target));
                    }
                }
            }

            return logs;
        }

        private string GetLogPrefix()
        {
            return $"{Name} [{BattleUnit.Player.playerData.team}] - ";
        }

        private string LogMoveTo(HexCoordinates hexCoordinates)
        {
            return $"{GetLogPrefix()} move to: (x: {hexCoordinates.axialCoords.x}, y: {hexCoordinates.axialCoords.y})";
        }

        private List<string> GetAttackResultLog(AttackResult attackResult, BattleSimulationUnit target)
        {
            var logs = new List<string>();
            logs.Add($"{GetLogPrefix()} Attack: {target.Name} result: ( damage: {attackResult.Damage}, isCritical: {attackResult.IsCritical}, isBlocked: {attackResult.IsBlocked})");
            logs.Add($"{target.GetLogPrefix()} Units died: {attackResult.UnitsDied}");
            return logs;
        }

        /// <summary>
        /// A target must exist, have a battle unit, be targetable, be alive and be an enemy of this
        /// unit.
        /// </summary>
        private bool IsValidTarget(BattleSimulationUnit target)
        {
            if (target == null)
            {
                return false;
            }

            var targetBattleUnit = target.BattleUnit;
            if (targetBattleUnit == null)
            {
                return false;
            }

            if (!targetBattleUnit.IsTargetable)
            {
                return false;
            }

            if (!target.IsAlive()) return false;

            if (!targetBattleUnit.IsEnemyTo(BattleUnit)) return false;

            return true;
        }


        /// <summary>
        /// Candidates are tried nearest first, and one that is out of range with every neighbour
        /// hex taken is skipped for a farther one. A unit without a hex takes the first positioned
        /// valid target in turn order.
        /// </summary>
        private BattleSimulationUnit GetBestTarget()
        {
            var allPossibleTargets = _battleSimulation.battleSimulationUnits
                .Where(IsValidTarget)
                .ToList();

            if (_hexCoordinates != null)
            {
                return allPossibleTargets
                    .Where(x => x._hexCoordinates != null)
                    .OrderBy(x => _hexCoordinates.Value.GetDistance(x._hexCoordinates.Value))
                    .FirstOrDefault(x => IsInAttackRange(x._hexCoordinates) ||
                                         _battleSimulation.GetClosestWalkableNeighbourTo(_hexCoordinates.Value,
                                             x._hexCoordinates.Value) != null);
            }


            return allPossibleTargets
                .FirstOrDefault(x => x._hexCoordinates != null);
        }

        public void MoveTo(HexCoordinates hexCoordinates)
        {
            if (_hexCoordinates == null) return;
            _battleSimulation.hexUnits[_hexCoordinates.Value] = null;
            _hexCoordinates = hexCoordinates;
            _battleSimulation.hexUnits[_hexCoordinates.Value] = this;
        }

        public AttackResult Attack(BattleSimulationUnit target)
        {
            // Returns null instead of attacking when the target is dead or out of range.
            if (!target.IsAlive() || !IsInAttackRange(target._hexCoordinates))
            {
                return null;
            }

            var attackResult = DealDamageCalculation.GetAttackResult(BattleUnit, target.BattleUnit);

            // The count is read before the hit so that the deaths can be taken from the
            // difference.
            var targetCount = target._count;
            target.TakeDamage(attackResult.Damage);
            // The deaths of this hit come from the simulated pool, not the battle unit's own health.
            attackResult.UnitsDied = targetCount - target._count;
          
            return attackResult;
        }

        /// <summary>
        /// Health is clamped at zero, and a pool that reaches zero wipes the whole stack. Otherwise
        /// UnitsToDie works out the deaths from the health before the hit, the per-unit health, the
        /// current count and the damage, and the count is clamped at zero.
        /// </summary>
        private void TakeDamage(float damage)
        {
            var previousHealth = _health;
            _health -= damage;
            if (_health < 0)
            {
                _health = 0;
            }

            if (_health <= 0)
            {
                _count = 0;
                return;
            }

            _count -= DealDamageCalculation.UnitsToDie(previousHealth, BattleUnit.UnitHealth, _count, damage);
            if (_count < 0)
            {
                _count = 0;
            }
        }

        public bool IsAlive()
        {
            // Heroes never die in the simulation; this is why the end-of-fight check ignores them.
            return IsHero || _health > 0;
        }

        public bool IsInAttackRange(HexCoordinates? hexCoordinates)
        {
            return IsInAttackRange(hexCoordinates, BattleUnit.AttackRange());
        }

        public bool IsInAttackRange(HexCoordinates? hexCoordinates, int range)
        {
            // A unit without a hex reaches everything, while a target without a hex can only be
            // reached by such a unit. For example, a distance of 3 with range 1 gives false.
            if (_hexCoordinates == null) return true;
            if (hexCoordinates == null) return false;
            return _hexCoordinates.Value.GetDistance(hexCoordinates.Value) <= range;
        }

        private string GetName()
        {
            // Units that are neither a hero nor a creature fall back to the object name.
            return BattleUnit switch
            {
                Hero hero => hero.heroData.heroName,
                Creature creature => creature.creatureData.creatureName.Translate(),
                _ => BattleUnit.name
            };
        }
    }
}
