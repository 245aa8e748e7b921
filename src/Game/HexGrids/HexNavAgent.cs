/*
 * Moves a battle unit across a hex grid tile by tile and tracks which tiles it occupies and how
 * many movement points it has left. A one-tile unit stands on its tile's centre. A larger unit
 * also holds a neighbouring tile and is drawn halfway between the two. Init supplies the range and
 * speed delegates, and Refresh reloads the points from the range delegate. The public coroutine
 * asks the grid for a path. The inner coroutine then moves occupancy to the furthest affordable
 * tile at once, animates each step in its own coroutine, raises start, direction and end events,
 * and finally zeroes the points. SetPosition, Unblock, Lock and Unlock keep each HexNode's
 * walkable flag and occupant in step with the agent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Battle.BattleUnits;
using JetBrains.Annotations;
using MEC;
using UnityEngine;

namespace Game.HexGrids
{
    public class HexNavAgent : MonoBehaviour
    {
        public delegate void OnMoveStartDelegate();

        public delegate void OnMoveDirectionChangedDelegate(Vector2 direction);

        public delegate void OnMoveEndDelegate();

        public delegate float MovementRangeDelegate();
        
        public delegate float MovementSpeedDelegate();

        /// <summary>
        /// OnMoveStart fires once per walk before any step, OnMoveDirectionChanged once per step
        /// with the normalized step direction, and OnMoveEnd after the final position adjustment.
        /// </summary>
        public event OnMoveStartDelegate OnMoveStart;
        public event OnMoveDirectionChangedDelegate OnMoveDirectionChanged;
        public event OnMoveEndDelegate OnMoveEnd;

        /// <summary>
        /// The unit's main tile; null until the first SetPosition, which is why Unblock,
        /// MarkMovableNodes and ClearMovableNodes check it.
        /// </summary>
        [System.NonSerialized]
        public HexNode hexNode;

        [NonSerialized]
        private MovementRangeDelegate _movementRange;

        private MovementSpeedDelegate _movementSpeed;

        /// <summary>
        /// Remaining points: loaded by Refresh, reduced by each step's cost, and set to 0 after any
        /// walk or by WasteMovementPoints.
        /// </summary>
        private float _movementRangeLeft;

        private bool _isMoving;

        private BattleUnit _battleUnit;

        /// <summary>
        /// Scales the speed delegate's value; with speed 4 and speedMul 0.5 the unit covers 2 world
        /// units per second.
        /// </summary>
        public float speedMul;
        
        private List<HexNode> _pathNodes;

        /// <summary>
        /// The second tile locked by the last SetPosition, kept so Unblock frees that exact tile
        /// even if HexNode2 now resolves to a different one.
        /// </summary>
        private HexNode _lockedHexNode2;

        
        /// <summary>
        /// Recomputed from the unit's current facing on every read, so it can differ from
        /// _lockedHexNode2.
        /// </summary>
        public HexNode HexNode2 {
            get
            {
                if (BattleUnit.battleUnitData.size <= 1)
                {
                    return null;
                }

                return GetNeighbour();
            }
        }
        
        public bool IsMoving => _isMoving;

        public float MovementRangeLeft => _movementRangeLeft;
        
        /// <summary>
        /// Lazy lookup covers calls that arrive before Awake has cached the component.
        /// </summary>
        public BattleUnit BattleUnit {
            get
            {
                if (_battleUnit == null)
                {
                    _battleUnit = GetComponent<BattleUnit>();
                }
                return _battleUnit;
            }
        }
        

        private void Awake()
        {
            _battleUnit = GetComponent<BattleUnit>();
        }

        /// <summary>
        /// Must run before Refresh, MarkMovableNodes or any move, since those call the delegates;
        /// the points are loaded immediately.
        /// </summary>
        public void Init(MovementRangeDelegate movementRangeDelegate, MovementSpeedDelegate movementSpeed)
        {
            _movementRange = movementRangeDelegate;
            _movementSpeed = movementSpeed;
            Refresh();
        }

        /// <summary>
        /// Succeeded is set before the walk runs; the coroutine ends when the unit has arrived.
        /// </summary>
        public IEnumerator<float> _MoveTo(HexNode targetHexNode, HexNavAgentMoveToNodeResult hexNavAgentMoveToNodeResult)
        {
            if (targetHexNode == null)
            {
                _isMoving = false;
                hexNavAgentMoveToNodeResult.Succeeded = false;
                yield break;
            }

            if (targetHexNode == null)
            {
                _isMoving = false;
                hexNavAgentMoveToNodeResult.Succeeded = false;
                yield break;
            }


            _isMoving = true;

            // The path runs from the current main tile to the target and comes from the grid,
            // which is also given the unit.
            List<HexNode> pathNodes = hexNode.hexGrid.GetPath(hexNode.hexCoordinates, targetHexNode.hexCoordinates, BattleUnit);

            // A null or empty path fails without moving; otherwise Succeeded is already true while
            // the walk is awaited.
            if (pathNodes != null && pathNodes.Any())
            {
                hexNavAgentMoveToNodeResult.Succeeded = true;
                yield return Timing.WaitUntilDone(_MoveTo(pathNodes));
            }
            else
            {
                _isMoving = false;
                hexNavAgentMoveToNodeResult.Succeeded = false;
            }

            yield break;
        }

        private IEnumerator<float> _MoveTo([NotNull] List<HexNode> pathNodes)
        {
            _pathNodes = pathNodes;
            _isMoving = true;
            OnMoveStart?.Invoke();
            ClearMovableNodes();

            // Captured before SetPosition below changes hexNode, so the first step is measured
            // from where the unit actually stands.
            HexNode prevNode = hexNode;

            // calculate proper start after retargeting
            if (pathNodes.Count > 0)
            {
                // Walks the prefix of the path whose cumulative cost fits the remaining points and
                // ends on the last affordable index. For costs [1,1,2] and 3 points: index 0 gives
                // total 1, index 1 gives total 2, and 2+2=4 exceeds 3, so the index is 1. The
                // increment adds the cost at the already advanced index.
                int totalCost = 0;
                int firstAvailableIndex = -1;
                for ( ; pathNodes.Count > firstAvailableIndex + 1 && totalCost + pathNodes[firstAvailableIndex + 1].cost <= _movementRangeLeft; firstAvailableIndex++, totalCost += pathNodes[firstAvailableIndex].cost)
                {
                }

                // An index of -1 means even the first step is unaffordable, so occupancy stays
                // where it is and the loop below breaks at once.
                if (firstAvailableIndex >= 0)
                {
                    SetPosition(pathNodes[firstAvailableIndex]);
                }
            }

            // main movement
            foreach (HexNode pathNode in pathNodes)
            {
                // Each step coroutine subtracts its cost before the next check, so this test uses
                // the points left after earlier steps. CanMoveTo rejects a step whose paired tile
                // is missing for a larger unit.
                if (_movementRangeLeft < pathNode.cost || !CanMoveTo(pathNode, prevNode))
                {
                    break;
                }

                Vector3 targetPos = GetTargetPosition(pathNode, prevNode);

                // A step whose target is already reached is snapped to without a step coroutine,
                // so no cost is subtracted, no direction event fires and prevNode keeps its value.
                if (Vector3.Distance(targetPos, transform.position) <= 0.01f)
                {
                    transform.position = targetPos;
                    continue;
                }
                
                CoroutineHandle handle = Timing.RunCoroutine(_MoveTo(pathNode, prevNode));

                prevNode = pathNode;

                yield return Timing.WaitUntilDone(handle);
            }

            // final position tweaking
            Vector3 finalPos = GetFinalPosition(hexNode);

            if (Vector3.Distance(finalPos, transform.position) > 0.01f)
            {
                CoroutineHandle handle = Timing.RunCoroutine(_MoveToFinal(finalPos));
                yield return Timing.WaitUntilDone(handle);
            }
            else
            {
                transform.position = finalPos;
            }

            // Any points left over after a walk are discarded.
            _movementRangeLeft = 0;

            OnMoveEnd?.Invoke();
            _isMoving = false;
        }

        /// <summary>
        /// Moves one step: the cost is paid up front and the direction is fixed for the whole step.
        /// Speed is re-read from the delegate every frame.
        /// </summary>
        private IEnumerator<float> _MoveTo(HexNode targetHexNode, HexNode prevNode)
        {
            _movementRangeLeft -= targetHexNode.cost;

            Vector3 targetPos = GetTargetPosition(targetHexNode, prevNode);

            Vector3 direction = (targetPos - transform.position).normalized;
            OnMoveDirectionChanged?.Invoke(direction);

            Vector3 startPos = transform.position;
            float startingDistance = Vector3.Distance(targetPos, transform.position);

            while (Vector3.Distance(targetPos, transform.position) > 0.01f)
            {
                Vector3 movement = Time.deltaTime * _movementSpeed() * direction * speedMul;

                Vector3 nextPos = transform.position + movement;

                // The overshoot test: with a starting distance of 1.0, a unit 0.95 along that
                // would move 0.1 would land 1.05 from the start, so it stops and is snapped below.
                if (Vector3.Distance(nextPos, startPos) > startingDistance)
                {
                    // didn't reach target but jumped over it in one frame
                    // stop
                    break;
                }

                transform.position = nextPos;


                yield return Timing.WaitForOneFrame;
            }

            // Waits one extra frame before snapping to the exact target.
            yield return Timing.WaitForOneFrame;
            transform.position = targetPos;
        }

        /// <summary>
        /// Same motion as a step but with no cost, no direction event and no extra frame before the
        /// snap.
        /// </summary>
        public IEnumerator<float> _MoveToFinal(Vector3 targetPos)
        {

            Vector3 startPos = transform.position;
            Vector3 direction = (targetPos - transform.position).normalized;
            float startingDistance = Vector3.Distance(targetPos, transform.position);

            while (Vector3.Distance(targetPos, transform.position) > 0.01f)
            {
                Vector3 movement = Time.deltaTime * _movementSpeed() * direction * speedMul;

                Vector3 nextPos = transform.position + movement;

                if (Vector3.Distance(nextPos, startPos) > startingDistance)
                {
                    // didn't reach target but jumped over it in one frame
                    // stop
                    break;
                }

                transform.position = nextPos;


                yield return Timing.WaitForOneFrame;
            }

            transform.position = targetPos;
        }

        /// <summary>
        /// A one-tile unit targets the node centre. A larger unit pairs the node with its left
        /// neighbour when moving towards positive x, otherwise with its right one, and stands at
        /// the x midpoint of the two, keeping the node's y and z. With the node at x 3 and the
        /// neighbour at x 2, the result x is 2.5.
        /// </summary>
        private Vector3 GetTargetPosition(HexNode currentNode, HexNode prevNode)
        {

            if (BattleUnit.battleUnitData.size == 1)
            {
                return currentNode.transform.position;
            }
            
            HexCoordinates neighbour =
                currentNode.transform.position.x - prevNode.transform.position.x > 0 ?
                    HexagonMath.GetLeftNeighbour(currentNode.hexCoordinates) :
                    HexagonMath.GetRightNeighbour(currentNode.hexCoordinates);

            Vector3 currentNodePosition = currentNode.transform.position;
            // The main loop calls CanMoveTo first, which has already confirmed that this neighbour
            // exists.
            Vector3 neighbourPosition = hexNode.hexGrid[neighbour].transform.position;

            return new Vector3((currentNodePosition.x + neighbourPosition.x) / 2f, currentNodePosition.y, currentNodePosition.z);
        }

        /// <summary>
        /// A larger unit can enter a node only if the tile it would pair with there, picked the
        /// same way as in GetTargetPosition, exists in the grid. Equal x values choose the right
        /// neighbour.
        /// </summary>
        public bool CanMoveTo(HexNode currentNode, HexNode prevNode)
        {
            if (currentNode == null)
            {
                return false;
            }

            if (BattleUnit.battleUnitData.size == 1)
            {
                return true;
            }

            HexCoordinates neighbour =
                currentNode.transform.position.x - prevNode.transform.position.x > 0 ?
                    HexagonMath.GetLeftNeighbour(currentNode.hexCoordinates) :
                    HexagonMath.GetRightNeighbour(currentNode.hexCoordinates);

            return hexNode.hexGrid[neighbour] != null;
        }

        /// <summary>
        /// HexNode2 is taken from the agent's own hexNode and not from currentNode, so callers pass
        /// hexNode or call this after SetPosition has set it.
        /// </summary>
        private Vector3 GetFinalPosition(HexNode currentNode)
        {
            if (BattleUnit.battleUnitData.size == 1)
            {
                return currentNode.transform.position;
            }

            Vector3 currentNodePosition = currentNode.transform.position;
            // At the grid edge there is no second tile, and the unit stands on its one tile.
            Vector3 neighbourPosition = HexNode2 != null ? HexNode2.transform.position : currentNodePosition;

            return new Vector3((currentNodePosition.x + neighbourPosition.x) / 2f, currentNodePosition.y, currentNodePosition.z);
        }

        /// <summary>
        /// Frees the previously held tiles, then takes the new main tile and, for a larger unit,
        /// the facing-based second tile. The returned list can contain a null second tile at the
        /// grid edge, which Lock skips.
        /// </summary>
        public List<HexNode> SetPosition(HexNode currentNode)
        {
            List<HexNode> hexNodes = null;
            Unblock();

            if (BattleUnit.battleUnitData.size == 1)
            {
                hexNode = currentNode;
                hexNodes = new List<HexNode>() { currentNode };
                Lock(hexNodes);
            }
            else
            {
                hexNode = currentNode;
                _lockedHexNode2 = HexNode2;
                hexNodes = new List<HexNode>() { currentNode, _lockedHexNode2 };
                Lock(hexNodes);
            }

            return hexNodes;

        }

        /// <summary>
        /// Places the unit instantly: occupies the tiles, then moves the transform with no
        /// animation or events.
        /// </summary>
        public List<HexNode> SetStartHex(HexNode startHexNode)
        {


            List<HexNode> hexNodes = SetPosition(startHexNode);

            transform.position = GetFinalPosition(startHexNode);
            return hexNodes;
        }

        private HexNode GetNeighbour()
        {
            return GetNeighbour(hexNode);
        }

        /// <summary>
        /// Facing towards positive x pairs with the left neighbour, matching GetTargetPosition when
        /// moving in that direction.
        /// </summary>
        private HexNode GetNeighbour(HexNode fromNode)
        {
            HexCoordinates neighbour =
                BattleUnit.xFaceDir > 0 ?
                    HexagonMath.GetLeftNeighbour(fromNode.hexCoordinates) :
                    HexagonMath.GetRightNeighbour(fromNode.hexCoordinates);
            
            return hexNode.hexGrid[neighbour];
        }

        /// <summary>
        /// Occupied tiles become non-walkable and point to this unit, so HexNode.MarkWalkable
        /// cannot highlight them.
        /// </summary>
        private void Lock(List<HexNode> hexNodes)
        {
            foreach (HexNode node in hexNodes.Where(node => node != null))
            {
                node.isWalkable = false;
                node.battleUnit = BattleUnit;
            }
        }


        /// <summary>
        /// Does nothing before the first placement. A wide unit frees the second tile it locked,
        /// whatever its facing is now.
        /// </summary>
        public void Unblock()
        {
            if (hexNode == null)
            {
                return;
            }

            if (BattleUnit.battleUnitData.size == 1)
            {
                Unlock(new List<HexNode>() { hexNode });
                return;
            } 
            Unlock(new List<HexNode>() { hexNode, _lockedHexNode2 });
        }
        
        private void Unlock(List<HexNode> hexNodes)
        {
            foreach (HexNode node in hexNodes.Where(node => node != null))
            {
                node.isWalkable = true;
                node.battleUnit = null;
            }
        }
        

        /// <summary>
        /// Highlights reachable tiles only when points remain, this object is the BattleManager's
        /// current unit and the agent has been placed.
        /// </summary>
        public void MarkMovableNodes()
        {
            if (_movementRangeLeft > 0 && MonoBehaviourSingleton<Battle.BattleManager>.Instance.current.gameObject.GetInstanceID() == gameObject.GetInstanceID() && hexNode != null)
            {
                hexNode.hexGrid.MarkWalkable(hexNode.hexCoordinates, _movementRangeLeft, BattleUnit);
            }
        }

        public void ClearMovableNodes()
        {
            if (hexNode != null)
            {
                hexNode.hexGrid.ClearWalkable();
            }
        }

        /// <summary>
        /// Calls the range delegate, so Init must have run first.
        /// </summary>
        public void Refresh()
        {
            _movementRangeLeft = _movementRange();
        }

        public void WasteMovementPoints()
        {
            _movementRangeLeft = 0;
        }

        /// <summary>
        /// Re-derives occupancy from the transform's world position, for example after the unit has
        /// been moved by other means.
        /// </summary>
        public void FixPosition()
        {
            if (BattleUnit.battleUnitData.size == 1)
            {
                HexNode newHex = MonoBehaviourSingleton<Battle.BattleManager>.Instance.battlefield.hexGrid.ClosestHexFromPosition(transform.position);
                SetPosition(newHex);
                return;
            }

            // The first hex's sprite bounds serve as the tile size.
            Vector3 hexSpriteSize = MonoBehaviourSingleton<Battle.BattleManager>.Instance.battlefield.hexGrid.hexes
                    .FirstOrDefault()
                    .Value
                    .GetComponent<SpriteRenderer>()
                    .bounds
                    .size;

            Vector3 innerPosition = transform.position;
            // The transform of a larger unit sits between its two tiles. Shifting half a tile
            // towards the facing side moves the point onto the main tile, since GetNeighbour pairs
            // it with the tile on the other side.
            innerPosition.x += BattleUnit.xFaceDir > 0 ? hexSpriteSize.x / 2 : -hexSpriteSize.x / 2;
            HexNode newHex2 = MonoBehaviourSingleton<Battle.BattleManager>.Instance.battlefield.hexGrid.ClosestHexFromPosition(innerPosition);
            SetPosition(newHex2);
        }
    }
}
