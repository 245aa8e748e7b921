/*
 * Moves a unit across the map node by node within a per-turn budget of movement points. MoveTo
 * starts _MoveTo as one tracked coroutine. _MoveTo asks TurnBasedPathFinder for a TurnPath, walks
 * only the nodes affordable this turn through _MoveToPathNode, which deducts each node's cost, and
 * then recomputes the path so pathChanged listeners get the remaining route. The SingleNodeBlocker
 * is released while moving and reapplied wherever the unit stops. Stop, the V key or a guarded
 * tile can end a move early.
 */
using System;
using System.Collections.Generic;
using Game.Pathfinding;
using Game.World.GameManagers;
using Game.World.Indicators;
using MEC;
using Pathfinding;
using UnityEngine;
using UnityEngine.Events;

namespace Game.World.Players.Units.PathFinders
{
    [RequireComponent(typeof(SingleNodeBlocker))]
    [RequireComponent(typeof(Unit))]
    public class TurnBasedNavAgent : MonoBehaviour
    {
        public  float speedMul    = 1f;
        [SerializeField] private float speedBoost  = 1.42f;

        [SerializeField]          private NoMovementPointsFloatingText noMovementPointsFloatingText;

        [HideInInspector]
        public SingleNodeBlocker singleNodeBlocker;

        [Serializable]
        public class PathChanged : UnityEvent<TurnPath>
        {
        }

        public delegate void OnMoveDirectionChangedDelegate(Vector2 direction);

        public delegate void OnMoveEndDelegate();

        public delegate void OnMoveStartDelegate();

        #region VARIABLES

        private Unit    _unit;
        /// <summary>
        /// Points left this turn; node costs and Action spend them, and RefreshMovementPoints
        /// restores them to the unit's maximum.
        /// </summary>
        private float   _movementPointsLeft;
        private Vector3 _targetPosition;

        public PathChanged pathChanged;

        public float speed;

        Unit Unit
        {
            get
            {
                if (_unit == null)
                {
                    _unit = GetComponent<Unit>();
                }

                return _unit;
            }
        }

        #endregion

        public event OnMoveStartDelegate        OnMoveStart;
        public event OnMoveDirectionChangedDelegate OnMoveDirectionChanged;
        public event OnMoveEndDelegate          OnMoveEnd;

        public Vector3                finalTarget;
        [NonSerialized]
        public CoroutineHandle?       moveToCoroutine;
        [NonSerialized]
        public bool                   isLoaded;
        /// <summary>
        /// True while one step runs; _MoveTo waits for it to clear, so a step left over from a
        /// stopped move finishes before a new move begins.
        /// </summary>
        private bool                  _isMovingToPathNode;

        public bool IsMoving => moveToCoroutine.HasValue;

        private float unitMovementPoints => Unit.movementPoints;

        private void Start()
        {
            // A restored unit keeps the points set for it instead of starting with a full budget.
            if (!isLoaded)
            {
                _movementPointsLeft = unitMovementPoints;
            }

            if (singleNodeBlocker != null)
            {
                singleNodeBlocker.BlockAtCurrentPosition();
            }
        }

        #region PUBLIC METHODS

        /// <summary>
        /// trying to do some action.
        /// check if there is movement point and if there is then spend it and return true and return false.
        /// </summary>
        /// <returns></returns>
        public bool Action()
        {
            if (_movementPointsLeft > 0)
            {
                _movementPointsLeft--;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// With zero movement points the float division gives NaN or infinity rather than throwing.
        /// </summary>
        public float GetMovementPointsLeftPercentage()
        {
            return _movementPointsLeft / unitMovementPoints;
        }

        public float GetMovementPointsLeft()
        {
            return _movementPointsLeft;
        }

        public float GetMovementPoints()
        {
            return unitMovementPoints;
        }

        public void RefreshMovementPoints()
        {
            _movementPointsLeft = unitMovementPoints;
        }

        public void WasteMovementPoints()
        {
            _movementPointsLeft = 0;
        }

        public void Teleport(Vector3 position)
        {
            // Snaps to the walkable node nearest the requested position, or keeps that position if
            // none is found.
            position = TurnBasedPathFinder.Instance.GetClosest(transform.position, position);

            transform.position = position;
            // The old tile is released and the new one blocked.
            singleNodeBlocker.BlockAtCurrentPosition();
        }

        public void MoveTo(Vector3 position)
        {
            // Requests made while a move is in progress are ignored until it ends or is stopped.
            if (IsMoving)
            {
                return;
            }

            moveToCoroutine = Timing.RunCoroutine(_MoveTo(position));
        }


        private IEnumerator<float> _MoveToPathNode(PathNode pathNode)
        {
            _isMovingToPathNode = true;

            var targetPos = pathNode.position;

            targetPos.z = transform.position.z;

            // The cost is charged before the unit moves, so it counts even if the step is cut
            // short.
            _movementPointsLeft -= pathNode.cost;

            // On tiles the player cannot see, the unit jumps straight to the target with no
            // animation and no direction event.
            if (GameManager.Instance.IsVisible(targetPos))
            {
                Vector3 direction = (targetPos - transform.position).normalized;

                OnMoveDirectionChanged?.Invoke(direction);

                direction.z = 0;

                while (Vector3.Distance(targetPos, transform.position) > .1f)
                {
                    float s = speed;

                    if (Math.Abs(direction.x) > Mathf.Epsilon && Math.Abs(direction.y) > Mathf.Epsilon)
                    {
                        s *= speedBoost;
                    }

                    // Each frame moves speed × speedMul × deltaTime along the direction, times
                    // speedBoost on diagonals. The unit snaps to the target only when the step
                    // would leave it farther away than before: at 0.3 away, a 0.8 step would leave
                    // 0.5, so it snaps. Otherwise the loop ends once the unit is within 0.1.
                    var newPosition = transform.position + Time.deltaTime * s * direction * speedMul;

                    if (Vector3.Distance(targetPos, transform.position) < Vector3.Distance(targetPos, newPosition))
                    {
                        transform.position = targetPos;
                    }
                    else
                    {
                        transform.position = newPosition;
                    }

                    yield return Timing.WaitForOneFrame;
                }
            }
            else
            {
                transform.position = targetPos;
            }

            _isMovingToPathNode = false;

            // A cleared handle means Stop ended the move while this step ran, so this step blocks
            // the tile it reached and raises the end events itself.
            if (!moveToCoroutine.HasValue)
            {
                singleNodeBlocker.BlockAtCurrentPosition();
                OnMoveEnd?.Invoke();
                Unit.TurnBasedNavAgentOnMoveEnd();
            }

            // When OnGuardedTileEnter returns true for the guard of this node, the rest of the
            // move is stopped.
            var guardObject = PathFinder.Instance.GuardedBy(pathNode.position);

            if (guardObject != null && _unit.OnGuardedTileEnter(guardObject))
            {
                Stop();

                yield break;
            }
        }

        public IEnumerator<float> _MoveTo(Vector3 position)
        {
            this.finalTarget = position;

            TurnPath path       = new TurnPath();
            _targetPosition = position;

            yield return Timing.WaitUntilDone(Timing.RunCoroutine(GetPathTo(_targetPosition, path)));

            // An empty first segment means no node is affordable with the points left this turn,
            // so nothing moves, the move ends and a human player gets the floating text.
            if (!path.HasWalkablePath())
            {
                if (noMovementPointsFloatingText != null && !_unit.Player.playerData.isAi)
                {
                    Instantiate(noMovementPointsFloatingText).Pop(this._unit.transform.position);
                }

                moveToCoroutine = null;
                yield break;
            }

            // The target becomes the end that the path finder snapped to a walkable node.
            this.finalTarget = path.targetPosition;

            // Releases the unit's own tile so that it does not block its own route.
            singleNodeBlocker.Unblock();

            while (_isMovingToPathNode)
            {
                yield return Timing.WaitForOneFrame;
            }

            OnMoveStart?.Invoke();
            // Only walkablePath, the part affordable this turn, is walked; later segments wait for
            // later turns.
            for (int i = 0; i < path.Count; i++)
            {
                yield return Timing.WaitUntilDone(_MoveToPathNode(path[i]));
            }
            Vector3 lastPosition = path[path.Count - 1].position;

            // Steps stop within 0.1 of a node, so the unit is placed exactly on the last node
            // while keeping its z.
            transform.position = new Vector3(lastPosition.x, lastPosition.y, transform.position.z);

            moveToCoroutine    = null;

            singleNodeBlocker.BlockAtCurrentPosition();
            OnMoveEnd?.Invoke();
            Unit.TurnBasedNavAgentOnMoveEnd();

            // Recomputes the route from the new position with the points left, so listeners see
            // what remains.
            RefreshPath();
        }

        public void Stop()
        {
            if (!moveToCoroutine.HasValue)
            {
                return;
            }

            // Killing the coroutine leaves the unit possibly between nodes, so its tile is blocked
            // here and again when a running step ends.
            Timing.KillCoroutines(moveToCoroutine.Value);
            moveToCoroutine = null;
            singleNodeBlocker.BlockAtCurrentPosition();

            OnMoveEnd?.Invoke();
            Unit.TurnBasedNavAgentOnMoveEnd();
        }

        public void RefreshPath()
        {
            Timing.RunCoroutine(GetPath());
        }

        private IEnumerator<float> GetPath(TurnPath turnPath = null)
        {
            if (turnPath == null)
            {
                turnPath = new TurnPath();
            }

            yield return Timing.WaitUntilDone(GetPathTo(_targetPosition, turnPath));

            pathChanged?.Invoke(turnPath);

            _targetPosition = turnPath.targetPosition;
        }

        public IEnumerator<float> GetPathTo(Vector3 position, TurnPath turnPath)
        {
            // Passes both the points left now and the full per-turn points, so TurnPath can split
            // the route into this turn's part and the parts for later turns.
            var m = Timing.RunCoroutine(TurnBasedPathFinder.Instance.GetPath(transform.position, position,
                _movementPointsLeft, unitMovementPoints, turnPath, Unit));

            yield return Timing.WaitUntilDone(m);

            _targetPosition = turnPath.targetPosition;
        }

        #endregion


        private void OnEnable()
        {
            if (singleNodeBlocker == null)
            {
                singleNodeBlocker = GetComponent<SingleNodeBlocker>();
            }

            if (singleNodeBlocker != null)
            {
                singleNodeBlocker.BlockAtCurrentPosition();
            }
        }

        private void Update()
        {
            // V stops the move only when this unit is moving and is the current player's active
            // unit.
            if (Input.GetKeyDown(KeyCode.V))
            {
                if (IsMoving &&
                    TurnManager.Instance.GetCurrentPlayer().ActiveUnit.gameObject.GetInstanceID() ==
                    _unit.gameObject.GetInstanceID())
                {
                    Stop();
                }
            }
        }

        private void OnDisable()
        {
            if (singleNodeBlocker == null)
            {
                singleNodeBlocker = GetComponent<SingleNodeBlocker>();
            }

            singleNodeBlocker.Unblock();
        }

        /// <summary>
        /// Sets the points directly, with no clamp to the unit's maximum.
        /// </summary>
        public void SetMovementPointsLeft(float movementPointsLeft)
        {
            this._movementPointsLeft = movementPointsLeft;
        }
    }
}
