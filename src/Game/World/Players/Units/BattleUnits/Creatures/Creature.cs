/*
 * Models a stack of identical creatures on the battle hex grid. It hands position, pathing and
 * movement range to the required HexNavAgent and adds turn, attack and stacking rules on top of
 * BattleUnit. A click on an enemy goes through SelectAsTarget, which makes the current unit
 * attack, move and then attack, or only move. The moves run as MEC coroutines that set
 * BattleUnitState to Move and back to Idle and end the turn through BattleManager. Create
 * instantiates the data prefab and calls Init, which wires the agent's move events to sound and
 * animation; Spawn ties the instance to the running battle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Battle;
using Game.Battle.BattleUnits;
using Game.Battle.BattleUnits.BattleUnitEvents;
using Game.Battle.BattleUnits.Data;
using Game.Battle.BattleUnits.Modifiers;
using Game.HexGrids;
using MEC;
using Testowe.Spele;
using UnityEngine;

namespace Game.World.Players.Units.BattleUnits.Creatures
{
    [RequireComponent(typeof(HexNavAgent))]
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(SpriteRenderer))]
    public class Creature : BattleUnit
    {
        /// <summary>
        /// Number of creatures in this stack; GetPower scales with it and Stack adds to it.
        /// </summary>
        public int count;
        public Unit unit;

        [HideInInspector] public HexNavAgent hexNavAgent;

        private SpriteRenderer _spriteRenderer;
        /// <summary>
        /// Casts battleUnitData, so it is null whenever the unit was initialised with data of
        /// another type.
        /// </summary>
        public CreatureData creatureData => battleUnitData as CreatureData;

        public override BattleUnitType BattleUnitType => BattleUnitType.Creature;
        public override Player Player => unit.BaseWorldObject.GetOwner();

        public override int UnitsCount { get => count; set => count = value; }
        public override HexNode HexNode => hexNavAgent.hexNode;
        public override HexNode HexNode2 => hexNavAgent.HexNode2;

        public override bool IsMoving => hexNavAgent.IsMoving;

        private float GetMovementRange()
        {
            // Falls back to 5 hexes when the statistic is missing.
            return statistics[GameObjectStatistics.StatisticsType.MovmentRange]?.value ?? 5;
        }

        private float GetMovementSpeed()
        {
            // Falls back to 2 when the statistic is missing.
            return statistics[GameObjectStatistics.StatisticsType.MovmentSpeed]?.value ?? 2;
        }

        /// <summary>
        /// Runs when this creature is picked as a target, and makes the unit whose turn it is act
        /// against it; targetNode is the hex the attacker should end on and defaults to this
        /// creature's own hex.
        /// </summary>
        public override void SelectAsTarget(HexNode targetNode = null)
        {
            if (!IsAlive)
            {
                return;
            }

            BattleUnit current = BattleManager.Instance.current;

            if (!current.CanAttack)
            {
                return;
            }

            // A stack with no owning Unit, or one not hostile to the current unit's player, is
            // ignored.
            if (unit == null || !unit.BaseWorldObject.IsEnemyTo(current.Player))
            {
                return;
            }
            
            if (targetNode == null)
            {
                targetNode = HexNode;
            }

            if (current.IsTargetInAttackRange(this))
            {
                // Attacks in place when the target is in attack range and no approach is needed:
                // either it is not in melee range (a ranged hit), or the attacker has no hex, or
                // the attacker already stands on the chosen node.
                if ((!current.IsTargetInMeleeRange(this) || current.HexNode == null) || current.HexNode.hexCoordinates == targetNode.hexCoordinates)
                {
                    current.Attack(this);
                    return;
                }
            }

            // Otherwise, if the target is close enough to walk to, a creature moves and attacks in
            // one coroutine, while other unit types only move; failing that, the attacker simply
            // moves toward the node.
            if (current.IsTargetInMovementRange(this))
            {
                if (current is Creature creature)
                {
                    MoveToAndAttackResult moveToAndAttackResult = new MoveToAndAttackResult();
                    creature.MoveToAndAttack(targetNode, this, moveToAndAttackResult);
                   
                    return;
                }
                
                current.MoveTo(targetNode);
                return;
            }
            
            current.MoveTo(targetNode);
        }

        protected override bool AttackBack(AttackEvent fromAttack)
        {
            if (fromAttack.IsCounterAttack)
            {
                // When the incoming attack is a counter attack, the target strikes the source and
                // the bookkeeping (attackBack count, canWait, deactivation) lands on the source;
                // otherwise the target strikes this creature and the bookkeeping lands on the
                // target. An attack that is already an attack-back never triggers another one.
                if (CanAttackBack(fromAttack.Target))
                {
                    // If attack is an counter attack and was successful...
                    if (!fromAttack.IsAttackBack && fromAttack.Target.Attack(fromAttack.Source, 1, false, true))
                    {
                        fromAttack.Source.attackBack++;
                        fromAttack.Source.canWait = true;
                        fromAttack.Source.isActive = false;
                        return true;
                    }
                }
            }

            // ...or try to attack back
            if (CanAttackBack(fromAttack.Target))
            {
                if (!fromAttack.IsAttackBack && fromAttack.Target.Attack(this, 1, false, true))
                {
                    fromAttack.Target.attackBack++;
                    fromAttack.Target.canWait = true;
                    fromAttack.Target.isActive = false;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Ignored unless the creature is Idle, so a second request while it is already moving or
        /// attacking does nothing; progress is reported through moveToAndAttackResult.
        /// </summary>
        public void MoveToAndAttack(HexNode hexNode, BattleUnit battleUnit, MoveToAndAttackResult moveToAndAttackResult)
        {
            if (BattleUnitState != BattleUnitState.Idle)
            {
                return;
            }
            
            Timing.RunCoroutine(_MoveToAndAttack(hexNode, battleUnit, moveToAndAttackResult));
        }
        
        /// <summary>
        /// Moves along the agent's path, then attacks if the target ended up in melee range. The
        /// result goes from NoPath or Moved to Attacked. A failed path or a target still out of
        /// reach ends the turn here, while a finished attack leaves the turn to the attack flow.
        /// </summary>
        public System.Collections.Generic.IEnumerator<float> _MoveToAndAttack(HexNode hexNode, BattleUnit battleUnit, MoveToAndAttackResult moveToAndAttackResult)
        {
            HexNavAgentMoveToNodeResult hexNavAgentMoveToNodeResult = new HexNavAgentMoveToNodeResult();
            
            BattleUnitState = BattleUnitState.Move;
            yield return Timing.WaitUntilDone(hexNavAgent._MoveTo(hexNode, hexNavAgentMoveToNodeResult));

            BattleUnitState = BattleUnitState.Idle;


            yield return Timing.WaitForSeconds(0.02f);
            
            if (!hexNavAgentMoveToNodeResult.Succeeded)
            {
                BattleUnitState = BattleUnitState.Idle;
                moveToAndAttackResult.Result = MoveToAndAttackResultEnum.NoPath;
                BattleManager.Instance.EndTurn(this);
                yield break;
            }
            
            moveToAndAttackResult.Result = MoveToAndAttackResultEnum.Moved;
            
            yield return Timing.WaitForSeconds(0.05f);
            
            BattleUnitState = BattleUnitState.Idle;

            if (IsTargetInMeleeRange(battleUnit))
            {
                Attack(battleUnit);
                yield return Timing.WaitForSeconds(0.02f);
                // Blocks until the attack started above has finished, or until no attack event
                // exists at all.
                yield return Timing.WaitUntilTrue(() => AttackEvent == null || AttackEvent.AttackEnded);
                moveToAndAttackResult.Result = MoveToAndAttackResultEnum.Attacked;
            }
            else
            {
                BattleManager.Instance.EndTurn(this);
                yield break;
            }
                
            BattleUnitState = BattleUnitState.Idle;
        }

        /// <summary>
        /// False for a null unit or one without a player; otherwise hostility is decided between
        /// players, not between units.
        /// </summary>
        public override bool IsEnemyTo(BattleUnit other)
        {
            if (other == null || other.Player == null)
            {
                return false;
            }
            
            return unit.BaseWorldObject.IsEnemyTo(other.Player);
        }

        /// <summary>
        /// Refreshes the agent before placing it, so movement state from an earlier battle does not
        /// carry over; returns whatever node list the agent reports.
        /// </summary>
        public List<HexNode> SetStartHex(HexNode hexNode)
        {
            hexNavAgent.Refresh();
            return hexNavAgent.SetStartHex(hexNode);
        }

        /// <summary>
        /// After attacking, the highlighted reachable hexes are cleared and the remaining movement
        /// points are spent, so the creature cannot walk after striking.
        /// </summary>
        protected override void OnAttack()
        {
            base.OnAttack();
            hexNavAgent.ClearMovableNodes();
            hexNavAgent.WasteMovementPoints();
        }

        /// <summary>
        /// Starts the move coroutine and returns the Succeeded flag as it stands once RunCoroutine
        /// returns.
        /// </summary>
        public override bool MoveTo(HexNode hexNode)
        {
            HexNavAgentMoveToNodeResult hexNavAgentMoveToNodeResult = new HexNavAgentMoveToNodeResult();
            Timing.RunCoroutine(_MoveTo(hexNode, hexNavAgentMoveToNodeResult));

            return hexNavAgentMoveToNodeResult.Succeeded;
        }

        public override System.Collections.Generic.IEnumerator<float> _MoveTo(HexNode hexNode, HexNavAgentMoveToNodeResult hexNavAgentMoveToNodeResult)
        {
            // Cleared first so that every early exit below reports failure.
            hexNavAgentMoveToNodeResult.Succeeded = false;
            
            if (hexNode == null)
            {
                yield break;
            }
            
            
            if (BattleUnitState != BattleUnitState.Idle)
            {
                yield break;
            }
            
            if (IsAlive && CanAttack)
            {
                // Moving gives up the option to wait this turn.
                canWait = false;

                BattleUnitState = BattleUnitState.Move;
                yield return Timing.WaitUntilDone(hexNavAgent._MoveTo(hexNode, hexNavAgentMoveToNodeResult));

                BattleUnitState = BattleUnitState.Idle;

                // The turn ends after the move whether or not the agent reached the node.
                BattleManager.Instance.EndTurn(this);
            }
        }

        public override bool CanMoveTo(HexNode hexNode)
        {
            // Uses straight hex distance, not path length, and truncates the remaining range; for
            // example 2.9 left becomes 2, so a hex 3 away is refused.
            int distance = hexNode.hexCoordinates.GetDistance(HexNode.hexCoordinates);
            return (int)hexNavAgent.MovementRangeLeft >= distance;
        }

        public override void StartTurn()
        {
            // Movement points are refreshed before reachable hexes are marked, so the marking uses
            // the full range for the new turn.
            hexNavAgent.Refresh();
            hexNavAgent.MarkMovableNodes();
            base.StartTurn();
        }

        public override bool EndTurn()
        {
            bool endTurn = base.EndTurn();

            // Highlights are cleared only if the base class actually ended the turn.
            if (endTurn)
            {
                hexNavAgent.ClearMovableNodes();
            }

            return endTurn;
        }

        public override void Die()
        {
            // Only the active unit has its reachable hexes highlighted, so only then are they
            // cleared.
            if (BattleManager.Instance.current == this)
            {
                hexNavAgent.ClearMovableNodes();
            }
            // Frees the hex the creature occupied so other units can path through it.
            hexNavAgent.Unblock();

            base.Die();
        }

        public override List<BattleUnitModifier> GetModifiers()
        {
            // Modifiers of the owning Unit come first, followed by those from the base class.
            return unit.battleUnitModifiers.Concat(base.GetModifiers()).ToList();
        }

        public List<Buff> GetBuffs()
        {
            return gameObject.GetComponentsInChildren<Buff>().ToList();
        }

        public override bool IsTargetInMovementRange(BattleUnit battleUnit)
        {
            if (hexNavAgent == null ||  battleUnit == null || battleUnit.HexNode == null || HexNode == null)
            {
                return false;
            }

            int distanceToTarget = battleUnit.HexNode != null ? battleUnit.HexNode.hexCoordinates.GetDistance(HexNode.hexCoordinates) : 0;

            // Remaining range is truncated and one hex is added, so a target one step beyond the
            // last reachable hex still counts. For example, 3.7 left allows a target 4 hexes away.
            return (int)hexNavAgent.MovementRangeLeft + 1 >= distanceToTarget;
        }

        /// <summary>
        /// The end-of-battle subscription is removed in OnDisable, and the handler destroys the
        /// creature immediately.
        /// </summary>
        public void Spawn(Unit unit, HexNode hexNode)
        {
            this.unit = unit;

            BattleManager.Instance.OnEndBattle += BattleManagerOnEndBattle;
            BattleManager.Instance.SpawnCreature(this, hexNode, unit.hero.xFaceDir);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            if (BattleManager.Instance != null)
            {
                BattleManager.Instance.OnEndBattle -= BattleManagerOnEndBattle;
            }
        }

        private void BattleManagerOnEndBattle()
        {
            DestroyImmediate(gameObject);
        }

        public override void FixPosition()
        {
            base.FixPosition();

            if (hexNavAgent != null)
            {
                hexNavAgent.FixPosition();
            }
        }

        /// <summary>
        /// The instance is returned inactive, so the caller decides when it appears, for example
        /// through Spawn.
        /// </summary>
        public static Creature Create(CreatureData creatureData, int count)
        {
            Creature creature = Instantiate(creatureData.prefab);
            creature.Init(creatureData, count);
            creature.gameObject.SetActive(false);

            return creature;
        }

        public void Init(CreatureData dataCreatureCreatureData, int count)
        {
            base.Init(dataCreatureCreatureData);
            
            GetComponents();
            // The owning Unit is taken from the parent hierarchy, so a creature created without a
            // Unit parent has unit null until Spawn assigns it.
            unit = GetComponentInParent<Unit>();

            this.count = count;
            _spriteRenderer.sprite = creatureData.icons.sprite;

            // Passed as method references rather than values, so the agent can read the statistics
            // again instead of keeping numbers fixed at Init.
            hexNavAgent.Init(GetMovementRange, GetMovementSpeed);
        }

        private void GetComponents()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
            // Awake and Init both call this method; the null check keeps the move handlers from
            // being subscribed twice.
            if (hexNavAgent == null)
            {
                hexNavAgent = GetComponent<HexNavAgent>();
                hexNavAgent.OnMoveStart += HexNavAgentOnMoveStart;
                hexNavAgent.OnMoveEnd += HexNavAgentOnMoveEnd;
                hexNavAgent.OnMoveDirectionChanged += HexNavAgentOnMoveDirectionChanged;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            GetComponents();
        }

        /// <summary>
        /// Merges another stack into this one and destroys it. Stack does not compare creature
        /// types itself; CanStack is that check.
        /// </summary>
        public void Stack(Creature creature)
        {
            if (creature == null)
            {
                return;
            }

            count += creature.count;
            DestroyImmediate(creature.gameObject);
        }

        public bool CanStack(Creature creature)
        {
            // Stacks match by the data asset's name, so two different data assets with the same
            // name would also stack.
            return creature != null && creature.creatureData.name == creatureData.name;
        }

        private void HexNavAgentOnMoveStart()
        {
            // The move sound loops for the whole walk and is stopped in HexNavAgentOnMoveEnd.
            audioSource.clip = creatureData.battleUnitAudioData.move;
            audioSource.loop = true;
            audioSource.Play();

            AnimationStartMove();
        }

        private void HexNavAgentOnMoveEnd()
        {
            AnimationStopMove();
            audioSource.clip = null;
            audioSource.loop = false;
            audioSource.Stop();

            BattleUnitState = BattleUnitState.Idle;
            // After a move, the turn ends automatically unless there is both something in range
            // and the ability to attack it.
            if (!HasTargetsInRange() || !CanAttack)
            {
                BattleManager.Instance.EndTurn(this);
            }
        }

        private void HexNavAgentOnMoveDirectionChanged(Vector2 direction)
        {
            AnimationChangeDirection(direction);
        }

        public override void SetSpeed(float speed)
        {
            base.SetSpeed(speed);
            // The agent receives the same speed multiplier, so walking animations follow battle
            // speed changes.
            hexNavAgent.speedMul = speed;
        }

        public override float GetPower()
        {
            float mul = 1;

            // Tier multiplier. Example: base power 10, unitExtraValue 2 and count 5 at Tier2 give
            // (10 + 2 × 5) × 1.7 = 34. Any tier outside the four handled here throws.
            switch (creatureData.tier)
            {
                case CreatureTier.Tier1:
                    mul = 1f;
                    break;
                case CreatureTier.Tier2:
                    mul = 1.7f;
                    break;
                case CreatureTier.Tier3:
                    mul = 3f;
                    break;
                case CreatureTier.Tier4:
                    mul = 5f;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return (base.GetPower() + creatureData.unitExtraValue * count) * mul;
        }
    }
}
