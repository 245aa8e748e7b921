/*
 * Draws the current player's planned path for one unit as a chain of arrow objects plus an end
 * marker, and hides all of it for AI-controlled players. SetPath rebuilds the drawing from a
 * TurnPath. Green arrows run along the walkable part, and the last green arrow points into the
 * first unwalkable node. Red arrows cover the unwalkable nodes, and the end marker sits on the
 * final node, red if any unwalkable nodes exist and green otherwise. Arrows are kept in
 * _pathNodeIndicators. Each arrow removes itself through Remove when the unit walks over it, and
 * Reset destroys the remaining ones. The end marker is a separate instantiated object owned by
 * this component, so OnDestroy destroys it explicitly. OnEnable and OnDisable show and hide the
 * drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.World.GameManagers;
using UnityEngine;

namespace Game.World.Players.Units.PathFinders
{
	public class PathIndicator : MonoBehaviour
	{
		[SerializeField] private PathNodeIndicator  pathNodeIndicatorPrefab;
		[SerializeField] private PathEndIndicator   pathEndIndicatorPrefab;
		private                  Unit               _unit;
		private                  List<PathNodeIndicator> _pathNodeIndicators;
		[NonSerialized]
		public PathEndIndicator      pathEndIndicator;

		/// <summary>
		/// OnEnable runs before Start, so Show can be called while _unit and pathEndIndicator are
		/// still null; both are filled here.
		/// </summary>
		private void Start()
		{
			_unit                   = GetComponent<Unit>();
			if (_pathNodeIndicators == null) _pathNodeIndicators = new List<PathNodeIndicator>();
			if (pathEndIndicator                                 == null)
			{
				pathEndIndicator = UnityEngine.Object.Instantiate(pathEndIndicatorPrefab);
				pathEndIndicator.Init(_unit);
				pathEndIndicator.gameObject.SetActive(false);
				Hide();
			}
			// Components on AI players hide everything and switch themselves off.
			if (enabled && _unit != null && _unit.Player != null && _unit.Player.playerData.isAi)
			{
				Hide();
				enabled = false;
			}
		}
		
		private void FixedUpdate()
		{
			// Repeats the AI check every physics step, so a unit whose player becomes known or
			// turns AI after Start is still hidden and disabled.
			if (enabled && _unit != null && _unit.Player != null && _unit.Player.playerData.isAi)
			{
				Hide();
				enabled = false;
			}
		}

		public Vector3 GetTargetPos()
		{
			return pathEndIndicator.transform.position;
		}
        public void OnPathChanged(TurnPath turnPath)
        {
	        SetPath(turnPath);
        }

		public void SetPath(TurnPath turnPath)
		{
			if (_unit == null)
			{
				return;
			}
			if (_unit.Player != null && _unit.Player.playerData.isAi)
			{
				return;
			}
			// Old arrows are destroyed first, so each call redraws from scratch.
			Reset();
			if (turnPath.IsEmpty)
			{
				pathEndIndicator.gameObject.SetActive(false);
				return;
			}
			if (turnPath.HasWalkablePath())
			{
				//walkable path indicator
				var walkablePath                 = turnPath.walkablePath;
				var walkable                     = turnPath.HasWalkablePath();
				// Only the first unwalkable sub-path matters here: its first node becomes the
				// target of the last green arrow, bridging the two colours.
				var notWalkablePath              = turnPath.notWalkablePaths.FirstOrDefault();
				PathNode targetNotWalkablePathNode = notWalkablePath?.FirstOrDefault();
				CreateIndicators(walkablePath, walkable, targetNotWalkablePathNode);
			}
            
			// All unwalkable sub-paths are flattened into one list, so consecutive arrows also
			// join the end of one sub-path to the start of the next.
			var notWalkablePaths =
				turnPath.notWalkablePaths.SelectMany(x => x).ToList();
			CreateIndicators(notWalkablePaths, false, null);
			if (notWalkablePaths.Any())
			{
				//not walkable path indicator
				var position  = notWalkablePaths.Last().position;
				// The marker is put at z = 1, the same depth the arrows use.
				pathEndIndicator.SetTarget(new Vector3(position.x, position.y, 1));
				pathEndIndicator.gameObject.SetActive(true);
				pathEndIndicator.SetWalkable(false);
				// A new path with an end marker stops any movement in progress.
				_unit.turnBasedNavAgent.Stop();
			}
			else if (turnPath.walkablePath.Any())
			{
				//walkable path indicator
				var position  = turnPath.walkablePath.Last().position;
				pathEndIndicator.SetTarget(new Vector3(position.x, position.y, 1));
				pathEndIndicator.SetWalkable(true);
				pathEndIndicator.gameObject.SetActive(true);
				_unit.turnBasedNavAgent.Stop();
			}
			else
			{
				pathEndIndicator.gameObject.SetActive(false);
			}
		}

		public void Remove(PathNodeIndicator movementNodeIndicator)
		{
			_pathNodeIndicators.Remove(movementNodeIndicator);
		}

		public void Reset()
		{
			// Created lazily because Reset can run via OnEnable/OnDisable before Start has made
			// the list.
			if (_pathNodeIndicators == null) _pathNodeIndicators = new List<PathNodeIndicator>();
			foreach (var pathNodeIndicator in _pathNodeIndicators)
			{
				// Entries may already be destroyed by the arrow itself; Unity's null check skips
				// them.
				if (pathNodeIndicator != null) Destroy(pathNodeIndicator.gameObject);
			}
			_pathNodeIndicators.Clear();
		}

		/// <summary>
		/// Creates one arrow per consecutive pair, each placed on the earlier node and pointing at
		/// the later one. If lastPathNode is set, one more arrow runs from the final node to it.
		/// Example: nodes A, B, C with lastPathNode X give A→B, B→C and C→X. With nodes A, B, C and
		/// no lastPathNode, only A→B and B→C are made. A single node without lastPathNode yields
		/// nothing.
		/// </summary>
		private void CreateIndicators(IList<PathNode> pathNodes, bool isWalkable, PathNode lastPathNode)
		{
			if (pathNodes == null || pathNodes.Count == 1 && lastPathNode == null)
			{
				return;
			}
			var i = 0;
			for (; i < pathNodes.Count - 1; i++)
			{
				var   pathNode          = pathNodes[i];
				var   nextPathNode      = pathNodes[i + 1];
				var pathNodeIndigator = Instantiate(pathNodeIndicatorPrefab);
				pathNodeIndigator.Init(this, _unit, isWalkable, pathNode.position, nextPathNode.position);
				_pathNodeIndicators.Add(pathNodeIndigator);
			}
			if (lastPathNode != null)
			{
				// After the loop, i equals Count - 1, so this is the final node.
				var                pathNode              = pathNodes[i];
				PathNode           nextPathNode          = lastPathNode;
				var                pathNodeIndigator     = Instantiate(pathNodeIndicatorPrefab);
				pathNodeIndigator.Init(this, _unit, isWalkable,pathNode.position, nextPathNode.position);
				_pathNodeIndicators.Add(pathNodeIndigator);
			}
		}

		public void Hide()
		{
			Reset();
			if (pathEndIndicator != null)
			{
				pathEndIndicator.gameObject.SetActive(false);
			}
		}
		private void OnDisable()
		{
			Hide();
		}

		public void Show()
		{
			if (_unit == null)
			{
				return;
			}
			if (_unit.Player != null && _unit.Player.playerData.isAi)
			{
				return;
			}
			// Only the player whose turn it is sees the path; players are compared by GameObject
			// instance ID.
			if (TurnManager.Instance.GetCurrentPlayer().gameObject.GetInstanceID() != _unit.Player.gameObject.GetInstanceID()) return;
			Reset();
			if (pathEndIndicator != null)
			{
				pathEndIndicator.gameObject.SetActive(true);
				// If the marker is away from the unit, the unit is re-targeted at the marker's
				// position.
				if (Vector3.Distance(pathEndIndicator.transform.position, _unit.transform.position) > Mathf.Epsilon)
				{
					_unit.SetTarget(pathEndIndicator.transform.position, null);
				}
			}
		}
		private void OnEnable()
		{
			Show();
		}
		private void OnDestroy()
		{
			Reset();
			if (pathEndIndicator != null)
			{
				Destroy(pathEndIndicator.gameObject);
			}
		}
	}
}
