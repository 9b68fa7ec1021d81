// Stand-in for Unity's UnityEngine.EventSystems (UI events): EventSystem, pointer event data and handler interfaces, EventTrigger.
// The host delivers pointer events with Engine.Pointer.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public class EventSystem : MonoBehaviour
    {
        internal static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        /// <summary>The last enabled EventSystem.</summary>
        public static EventSystem current
        {
            // Unity's EventSystem.current is the earliest enabled system instead, and its setter
            // moves the value to the front of the list.
            get => s_Systems.Count > 0 ? s_Systems[s_Systems.Count - 1] : null;
            set
            {
                // A system that was never enabled is added here; Unity logs an error for an
                // unknown EventSystem and keeps its current one.
                if (value == null) return;
                s_Systems.Remove(value);
                s_Systems.Add(value);
            }
        }

        /// <summary>True while a pointer Enter was delivered (Engine.Pointer) to a live object and no Exit yet.</summary>
        public bool IsPointerOverGameObject() => Engine.IsPointerOverUI();

        protected virtual void OnEnable()
        {
            s_Systems.Remove(this);
            s_Systems.Add(this);
        }

        protected virtual void OnDisable()
        {
            s_Systems.Remove(this);
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { this.eventSystem = eventSystem; }

        public EventSystem eventSystem { get; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public int clickCount { get; set; }
        public bool eligibleForClick { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
    }

    public class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler,
        IPointerDownHandler, IPointerUpHandler
    {
        public virtual void OnPointerClick(PointerEventData eventData) { }

        public virtual void OnPointerEnter(PointerEventData eventData) { }

        public virtual void OnPointerExit(PointerEventData eventData) { }

        public virtual void OnPointerDown(PointerEventData eventData) { }

        public virtual void OnPointerUp(PointerEventData eventData) { }
    }
}
