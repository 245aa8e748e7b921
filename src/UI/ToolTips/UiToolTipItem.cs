/*
 * Makes a UI element open a shared tooltip after a short delay, either while it is hovered or
 * while the right mouse button is held, depending on uiToolTipItemDisplayOn. Pointer callbacks set
 * pointerOver and start the Show coroutine through MEC Timing, and keep its handle so a later exit
 * or release can kill it. After the delay the coroutine checks the pointer and the object's
 * activity again. It then sends text or a position to ToolTipManager.Instance or to the inspector
 * events, and records shown so that Hide and OnDisable close only what this item opened.
 */
using System;
using System.Collections.Generic;
using MEC;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.ToolTips
{
    public class UiToolTipItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        public Canvas rootCanvas;
        /// <summary>
        /// Seconds Show waits before it checks the pointer again; an exit within this time kills
        /// the coroutine, so nothing opens.
        /// </summary>
        public float delay = 0.05f;
        public float spriteScale = 1f;
        /// <summary>
        /// True from a completed Show until the next Hide; OnDisable and the coroutine's bail-out
        /// path use it so they close only a tooltip this item opened.
        /// </summary>
        bool shown;
        public UiToolTipItemDisplayOn uiToolTipItemDisplayOn;
        public string description;

        /// <summary>
        /// Set on enter and cleared on exit; BreakShow reads it after the delay, so in RightClick
        /// mode the tooltip still needs the pointer over the item.
        /// </summary>
        private bool pointerOver;
        /// <summary>
        /// Handle of the pending Show coroutine; Hide(action) kills and clears it, and Show(action)
        /// overwrites it.
        /// </summary>
        private CoroutineHandle? _coroutineHandle;

        public bool setAlphaHitTestMinimumThreshold;

        public bool useSpriteSize;

        public float extraHeight;
        
        public ShowToolTipEvent showToolTipEvent;
        public SetMessageEvent setMessageEvent;
        public Button targetBtn;
        public string disabledDescription;
        
        void Awake()
        {
            // Image raycasts then ignore pixels with alpha below 0.01, so pointer events fire only
            // over visible parts of the sprite; this needs an Image on the same object and a
            // readable texture.
            if (setAlphaHitTestMinimumThreshold)
            {
                this.gameObject.GetComponent<Image>().alphaHitTestMinimumThreshold = 0.01f;
            }

            shown = false;
        }

        private bool BreakShow()
        {
            // True means the delayed show is dropped because the pointer left or this object or a
            // parent was deactivated during the wait.
            if (!pointerOver || this.gameObject.activeInHierarchy == false)
            {
                return true;
            }
            return false;
        }
        
        public IEnumerator<float> Show()
        {
            yield return Timing.WaitForSeconds(delay);

            // After the delay, bail out instead of showing; if shown is still set from an earlier
            // run, close that tooltip too.
            if (BreakShow())
            {
                if (shown == true)
                {
                    Hide();
                }

                yield break;
            }
            var rt = GetComponent<RectTransform>();

            // Priority: showToolTipEvent with listeners wins, then setMessageEvent decides the
            // text, then description goes straight to the manager; GetPersistentEventCount counts
            // only inspector-assigned listeners, so ones added with AddListener do not change the
            // branch.
            if (showToolTipEvent == null || showToolTipEvent.GetPersistentEventCount() == 0)
            {
                if (setMessageEvent == null || setMessageEvent.GetPersistentEventCount() == 0)
                {
                    ToolTipManager.Instance.Show(rt.transform.position, description);
                }
                else
                {
                    // Listeners receive this object and may replace Message before it is shown;
                    // description is only the starting value.
                    var message = new ToolTipMessage()
                    {
                        Message = description
                    };
                    // When the target button is not interactable and disabledDescription is not
                    // blank, that text is used and setMessageEvent is not invoked at all, so
                    // listeners cannot override it.
                    if (targetBtn != null && targetBtn.interactable == false && !string.IsNullOrWhiteSpace(disabledDescription))
                    {
                        message.Message = disabledDescription;
                    }
                    else
                    {
                        setMessageEvent.Invoke(message);
                    }
                    
                    
                    ToolTipManager.Instance.Show(rt.transform.position, message.Message);
                }
            }
            else
            {
                // Only the position and a height of 0 are passed; the listener supplies the
                // content.
                showToolTipEvent.Invoke(rt.transform.position, 0f);
            }
                
            // Reached by all three branches, including the event-driven one.
            shown = true;
        }

        Vector3 GetPosition(RectTransform rt)
        {
            if (rootCanvas == null)
            {
                return Input.mousePosition;
            }
            var t = rootCanvas.transform;
            var cs = rootCanvas.GetComponent<CanvasScaler>();
            var center = new Vector3(cs.scaleFactor * cs.referenceResolution.x * .5f, cs.scaleFactor * cs.referenceResolution.y * .5f);

            var corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            var bottomLeft = t.InverseTransformPoint(corners[0]) + center;
            var topLeft = t.InverseTransformPoint(corners[1]) + center;
            var topRight = t.InverseTransformPoint(corners[2]) + center;
            var bottomRight = t.InverseTransformPoint(corners[3]) + center;
            var r = new Rect(bottomLeft.x, bottomLeft.y, topRight.x - bottomLeft.x, topRight.y - bottomLeft.y);
            return r.position;
        }

        public void Hide()
        {
            ToolTipManager.Instance.Hide(false);
            shown = false;
        }

        void OnDisable()
        {
            // The manager is called only when this item's tooltip is open, so disabling an idle
            // item does not close a tooltip opened by another item.
            if (shown == true)
            {
                ToolTipManager.Instance.Hide(true);
                shown = false;
            }
        }

        #region Events
        
        public void OnPointerEnter(PointerEventData eventData)
        {
            pointerOver = true;
            Show(UiToolTipItemDisplayOn.Hoover);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Hide(Hoover) also kills any pending coroutine, whatever mode is configured.
            if (pointerOver)
            {
                Hide(UiToolTipItemDisplayOn.Hoover);
            }
            pointerOver = false;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Only the right button counts; left and middle presses are ignored.
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                Show(UiToolTipItemDisplayOn.RightClick);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Right)
            {
                Hide(UiToolTipItemDisplayOn.RightClick);
            }
        }

        private void Show(UiToolTipItemDisplayOn action)
        {
            // Events for the other mode are ignored, so a hover item never reacts to right clicks
            // and the reverse.
            if (uiToolTipItemDisplayOn == action)
            {
                _coroutineHandle = Timing.RunCoroutine(Show());
            }
        }

        private void Hide(UiToolTipItemDisplayOn action)
        {
            // The kill happens before the mode check, so any exit or right release cancels a
            // delayed show. Example: in RightClick mode, leaving during the delay kills the
            // coroutine, but Hide() is not called.
            if (_coroutineHandle.HasValue)
            {
                Timing.KillCoroutines(_coroutineHandle.Value);
                _coroutineHandle = null;
            }
            
            if (uiToolTipItemDisplayOn == action)
            {
                Hide();
            }
        }

        #endregion
    }
    
    /// <summary>
    /// Serializable UnityEvent that the inspector can wire; Show passes it the item position and a
    /// height.
    /// </summary>
    [Serializable]
    public class ShowToolTipEvent : UnityEngine.Events.UnityEvent<Vector3, float>
    {
    }
    
    /// <summary>
    /// Serializable UnityEvent whose inspector listeners can rewrite the tooltip text through
    /// ToolTipMessage.
    /// </summary>
    [Serializable]
    public class SetMessageEvent : UnityEngine.Events.UnityEvent<ToolTipMessage>
    {
    }

    /// <summary>
    /// Mutable holder passed to setMessageEvent listeners; Show reads Message back after the
    /// invoke.
    /// </summary>
    public class ToolTipMessage
    {
        public string Message { get; set; }
    }
}
