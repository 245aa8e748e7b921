/*
 * Invokes doubleClickEvent only when a pointer press reports a clickCount of exactly 2. A third
 * rapid press counts as 3 and does not fire the event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Utils {
    public class DoubleClick : MonoBehaviour, IPointerDownHandler {
        public DoubleClickEvent doubleClickEvent;
        
        public void OnPointerDown(PointerEventData eventData) {
            if (eventData.clickCount == 2) {
                doubleClickEvent?.Invoke();
            }
        }
    }

    /// <summary>
    /// A concrete UnityEvent subclass, so the event can be serialized and wired up in the
    /// Inspector.
    /// </summary>
    [System.Serializable] public class DoubleClickEvent : UnityEvent {}
}
