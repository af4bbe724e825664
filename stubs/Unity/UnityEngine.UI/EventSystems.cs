// Stand-in for Unity's uGUI event system (com.unity.ugui, namespace UnityEngine.EventSystems): the event data
// classes, the pointer/selection handler interfaces, EventSystem with its current selection, EventTrigger and the
// raycaster bases. Events are delivered by whoever calls the handlers (a host or a test); no input module runs.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData eventData); }

    public abstract class AbstractEventData
    {
        protected bool m_Used;

        public virtual bool used => m_Used;

        public virtual void Reset() => m_Used = false;

        public virtual void Use() => m_Used = true;
    }

    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }

        public GameObject selectedObject
        {
            get => m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null;
            set => m_EventSystem?.SetSelectedGameObject(value, this);
        }
    }

    /// <summary>What a raycast of the pointer hit.</summary>
    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;

        public bool isValid => gameObject != null;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public Camera pressEventCamera { get; set; }
        public bool useDragThreshold { get; set; } = true;
        public bool dragging { get; set; }
        public int clickCount { get; set; }
        public GameObject pointerEnter { get; set; }
    }

    /// <summary>
    /// The scene's event system: <see cref="current"/> is the enabled one, and it keeps the selected object, telling
    /// the old and new selection through their IDeselectHandler/ISelectHandler.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();
        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;
        private GameObject m_PointerOver;

        public static EventSystem current
        {
            get => s_EventSystems.Count > 0 ? s_EventSystems[0] : null;
            // Setting an event system that is not in the list does nothing here, where uGUI logs
            // an error for it.
            set
            {
                int index = s_EventSystems.IndexOf(value);
                if (index > 0)
                {
                    s_EventSystems.RemoveAt(index);
                    s_EventSystems.Insert(0, value);
                }
            }
        }

        public GameObject currentSelectedGameObject => m_CurrentSelected;

        public bool alreadySelecting => m_SelectionGuard;

        protected override void OnEnable()
        {
            base.OnEnable();
            s_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            s_EventSystems.Remove(this);
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A call made while a selection change is already running returns silently here, where
            // uGUI also logs an error.
            if (m_SelectionGuard || selected == m_CurrentSelected)
                return;
            m_SelectionGuard = true;
            try
            {
                GameObject previous = m_CurrentSelected;
                // Handlers come from every component GetComponents returns, disabled ones
                // included, while uGUI's event execution skips behaviours that are not active and
                // enabled; the select handlers below are gathered the same way.
                if (previous != null)
                    foreach (IDeselectHandler handler in previous.GetComponents<IDeselectHandler>())
                        handler.OnDeselect(pointer);
                m_CurrentSelected = selected;
                if (selected != null)
                    foreach (ISelectHandler handler in selected.GetComponents<ISelectHandler>())
                        handler.OnSelect(pointer);
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        /// <summary>True while a pointer is over a UI object (between its pointer enter and exit).</summary>
        public bool IsPointerOverGameObject() => m_PointerOver != null;

        /// <summary>
        /// Only Selectable's enter and exit handlers call this, so here only Selectables count as
        /// under the pointer, where uGUI asks the input module, which goes by its raycasts. The
        /// last enter wins, and an exit clears the pointer only for the object that entered last.
        /// </summary>
        internal void SetPointerOver(GameObject over, bool entered)
        {
            if (entered)
                m_PointerOver = over;
            else if (m_PointerOver == over)
                m_PointerOver = null;
        }

        /// <summary>Runs the selected object's IUpdateSelectedHandler each frame, as the input module does.</summary>
        protected virtual void Update()
        {
            if (m_CurrentSelected == null)
                return;
            var data = new BaseEventData(this);
            foreach (IUpdateSelectedHandler handler in m_CurrentSelected.GetComponents<IUpdateSelectedHandler>())
                handler.OnUpdateSelected(data);
        }
    }

    /// <summary>
    /// Only three of uGUI's trigger types exist here, with its numbers. Others such as PointerDown,
    /// Drag or Submit are not defined, and EventTrigger below handles only these three.
    /// </summary>
    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerClick = 4,
    }

    /// <summary>Receives the pointer events and runs the callbacks of the entries for each.</summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        private List<Entry> m_Delegates;

        public List<Entry> triggers
        {
            get => m_Delegates ??= new List<Entry>();
            set => m_Delegates = value;
        }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
                if (entry.eventID == id)
                    entry.callback?.Invoke(eventData);
        }

        public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
        public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
    }

    /// <summary>Base of the components that find what the pointer is over; nothing is rendered, so none hits.</summary>
    public abstract class BaseRaycaster : UIBehaviour
    {
    }

    /// <summary>uGUI's base behaviour: the engine messages as overridable methods.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() => isActiveAndEnabled;
    }
}
