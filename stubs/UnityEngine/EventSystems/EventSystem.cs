// Stand-in for UnityEngine.EventSystems.EventSystem, UIBehaviour and the event data classes (Unity UI package): no raycasting; data holders.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Base of the UI components: the enable/disable messages are virtual so UI classes can override them.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    /// <summary>
    /// The scene's event system. The first enabled one is <see cref="current"/>; nothing is hit-tested,
    /// so the pointer is over a UI object only when the host or a test says so.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _systems = new List<EventSystem>();

        static EventSystem()
        {
            EngineLoop.Resetting += () => _systems.Clear();
        }

        public static EventSystem current => _systems.Count > 0 ? _systems[0] : null;

        /// <summary>What <see cref="IsPointerOverGameObject"/> answers (set by the host or tests).</summary>
        public bool pointerOverGameObject { get; set; }

        public bool IsPointerOverGameObject()
        {
            return pointerOverGameObject;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!_systems.Contains(this))
            {
                _systems.Add(this);
            }
        }

        protected override void OnDisable()
        {
            _systems.Remove(this);
            base.OnDisable();
        }
    }

    /// <summary>
    /// Event data that can be marked as used.
    /// </summary>
    public abstract class AbstractEventData
    {
        public virtual void Use()
        {
        }
    }

    /// <summary>
    /// Event data tied to an event system.
    /// </summary>
    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        public EventSystem eventSystem { get; }
    }

    /// <summary>
    /// A pointer (mouse) event: which button, where, how far it moved and what is being dragged.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public int clickCount { get; set; }
        public GameObject pointerDrag { get; set; }
    }
}
