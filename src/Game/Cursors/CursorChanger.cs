/*
 * Base cursor swapper for world and battle objects. On pointer enter it sets the hardware cursor
 * to the texture from overrideTexture, or to cursorTexture when that returns null, and on exit it
 * restores the system cursor. Unity's mouse callbacks and the EventSystem pointer interfaces both
 * lead to the same enter and exit methods. Subclasses plug in their choice through overrideTexture
 * in Start.
 */
using System;
using Game.World;
using Game.World.GameManagers;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.Cursors
{
    public class CursorChanger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public Texture2D cursorTexture;
        public CursorMode cursorMode = CursorMode.Auto;
        public Vector2 hotSpot = Vector2.zero;
        [NonSerialized] public Func<Texture2D> overrideTexture;
        [SerializeField] private bool continuousCheck;
        public bool checkForUnitActiveNotNull;
        
        public BaseWorldObject baseWorldObject;
       
        void Awake()
        {
            // When not assigned in the inspector, a BaseWorldObject on the same GameObject is
            // used; it may stay null.
            if (baseWorldObject == null)
            {
                baseWorldObject = GetComponent<BaseWorldObject>();
            }
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnMouseEnter()
        {
            // A hidden world object never changes or resets the cursor.
            if (baseWorldObject != null && baseWorldObject.isHidden)
            {
                return;
            }
            // No change while the pointer is over an EventSystem object such as UI.
            if (EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }
            // Objects with this flag keep the current cursor while WorldManager has no active
            // unit.
            if (checkForUnitActiveNotNull)
            {
                if (WorldManager.ActiveUnit == null)
                {
                    return;
                }
            }
            Texture2D texture = overrideTexture?.Invoke();
            if (texture == null)
            {
                texture = cursorTexture;
            }
            Cursor.SetCursor(texture, hotSpot, cursorMode);
        }

        protected virtual void OnMouseExit()
        {
            if (baseWorldObject != null && baseWorldObject.isHidden)
            {
                return;
            }
            // Passing null restores the system default cursor.
            Cursor.SetCursor(null, Vector2.zero, cursorMode);
        }

        protected virtual void OnMouseOver()
        {
            if (baseWorldObject != null && baseWorldObject.isHidden)
            {
                return;
            }
            // With continuousCheck, the cursor is recomputed every frame the mouse stays over the
            // collider. This lets it follow changes such as a new current unit without the mouse
            // leaving.
            if (continuousCheck)
            {
                OnMouseEnter();
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            OnMouseEnter();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            OnMouseExit();
        }

    }
}
