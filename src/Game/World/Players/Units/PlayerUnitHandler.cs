/*
 * Each frame during play, lets a human player aim the active unit with the mouse. Over empty
 * ground it sets the cursor texture, and a left click sends the point under the pointer to the
 * unit as its move target. The unit is read from WorldManager.ActiveUnit on every access, so
 * switching the active unit needs no call here.
 */
using Game.World.GameManagers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.World.Players.Units
{
    public class PlayerUnitHandler : MonoBehaviour
    {
        public Texture2D guardedBy;
        public Texture2D moveTo;

        private CursorTypeSet _cursorTypeSet;

        /// <summary>
        /// Re-read on each access, so Update and SetTarget act on whichever unit is active at that
        /// moment.
        /// </summary>
        private Unit unit => WorldManager.ActiveUnit;

        private enum CursorTypeSet
        {
            GuardedBy,
            MoveTo
        }

        void Update()
        {
            if (unit == null || MonoBehaviourSingleton<GameManager>.Instance.currentGameState != GameState.Play)
            {
                return;
            }

            var player = unit.BaseWorldObject.GetOwner();

            // Units owned by AI or neutral players get no cursor or click handling.
            if (unit == null || player.playerData.isAi || player.playerData.isNeutral)
            {
                return;
            }

                
            // Pointer over a UI element skips everything, so clicking a panel does not also move
            // the unit.
            if (!EventSystem.current.IsPointerOverGameObject())
            {
                RaycastHit2D hit = Physics2D.GetRayIntersection(
                    MonoBehaviourSingleton<WorldManager>.Instance.WorldCamera.ScreenPointToRay(Input.mousePosition),
                    Mathf.Infinity);
                // The cursor changes only over open ground; when the ray hits a collider the
                // cursor is left as it was.
                if (hit.collider == null)
                {
                    Vector3 pos = MonoBehaviourSingleton<WorldManager>.Instance.WorldCamera.ScreenToWorldPoint(
                        Input.mousePosition);
                    pos.z = 0;
                    var go = MonoBehaviourSingleton<global::Pathfinding.PathFinder>.Instance.GuardedBy(pos);
                    // Positions that are not visible fall back to the moveTo cursor, as do guards
                    // that are not enemies of the active unit.
                    if (go != null && MonoBehaviourSingleton<GameManager>.Instance.IsVisible(pos))
                    {
                        Unit _unit = go.GetComponent<Unit>();
                        if (_unit != null && _unit.IsEnemyTo(unit))
                        {
                            Cursor.SetCursor(guardedBy, Vector2.zero, CursorMode.Auto);
                        }
                        else
                        {
                            Cursor.SetCursor(moveTo, Vector2.zero, CursorMode.Auto);
                        }
                    }
                    else
                    {
                        Cursor.SetCursor(moveTo, Vector2.zero, CursorMode.Auto);
                    }
                }

                if (Input.GetMouseButtonDown(0))
                {
                    if (hit.collider == null)
                    {
                        SetTarget();
                    }
                    else
                    {
                        // A click on a collider sets the target only for layers 9 and 27; other
                        // hits are ignored.
                        if (hit.collider.gameObject.layer == 9 || hit.collider.gameObject.layer == 27)
                        {
                            SetTarget();
                        }
                    }
                }
            }
        }

        private void SetTarget()
        {
            Vector3 pos = MonoBehaviourSingleton<WorldManager>.Instance.WorldCamera.ScreenToWorldPoint(
                Input.mousePosition);
            // ScreenToWorldPoint takes its z from the camera, so it is reset to 0 to put the
            // target on the map plane.
            pos.z = 0;
            unit.SetTarget(pos, null);
        }
    }
}
