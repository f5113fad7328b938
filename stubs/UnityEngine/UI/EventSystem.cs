// Stand-in for Unity's UnityEngine.EventSystems EventSystem and UIBehaviour (selection, EventSystem.current); Unity is not available here.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components: the engine messages as protected virtual methods.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnBeforeTransformParentChanged() { }
        protected virtual void OnTransformParentChanged() { }
        protected virtual void OnDidApplyAnimationProperties() { }
        protected virtual void OnCanvasGroupChanged() { }
        protected virtual void OnCanvasHierarchyChanged() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
        public bool IsDestroyed() { return this == null; }
    }

    /// <summary>Keeps the selected object and sends OnSelect/OnDeselect. No input module runs here: the host and the tests send
    /// pointer, move and submit events with ExecuteEvents; on its first Update the current event system selects firstSelectedGameObject,
    /// as Unity's input module does when it activates.</summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

        [SerializeField] private GameObject m_FirstSelected;
        [SerializeField] private bool m_sendNavigationEvents = true;
        [SerializeField] private int m_DragThreshold = 10;

        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;
        private bool m_Activated;
        private BaseEventData m_DummyData;

        /// <summary>The first enabled event system; setting it moves that one to the front.</summary>
        public static EventSystem current
        {
            get
            {
                s_EventSystems.RemoveAll(e => e == null);
                return s_EventSystems.Count > 0 ? s_EventSystems[0] : null;
            }
            set
            {
                int index = s_EventSystems.IndexOf(value);
                if (index > 0)
                {
                    s_EventSystems.RemoveAt(index);
                    s_EventSystems.Insert(0, value);
                }
                else if (index < 0)
                    Debug.LogError("Failed setting EventSystem.current to unknown EventSystem " + value);
            }
        }

        public bool sendNavigationEvents { get { return m_sendNavigationEvents; } set { m_sendNavigationEvents = value; } }
        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }
        public GameObject firstSelectedGameObject { get { return m_FirstSelected; } set { m_FirstSelected = value; } }
        public GameObject currentSelectedGameObject { get { return m_CurrentSelected; } }
        public bool alreadySelecting { get { return m_SelectionGuard; } }

        /// <summary>Stand-in only: whether the pointer is over a UI object (no raycasts are made here); IsPointerOverGameObject returns it.</summary>
        public bool pointerOverGameObject { get; set; }

        public bool IsPointerOverGameObject() { return pointerOverGameObject; }
        public bool IsPointerOverGameObject(int pointerId) { return pointerOverGameObject; }

        private BaseEventData baseEventDataCache { get { return m_DummyData ?? (m_DummyData = new BaseEventData(this)); } }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, baseEventDataCache); }

        /// <summary>Sends OnDeselect to the old selection and OnSelect to the new one.</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected) return;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally { m_SelectionGuard = false; }
        }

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

        protected virtual void Update()
        {
            if (current != this || m_Activated) return;
            m_Activated = true;
            GameObject toSelect = m_CurrentSelected != null ? m_CurrentSelected : m_FirstSelected;
            SetSelectedGameObject(toSelect, baseEventDataCache);
        }

        public override string ToString()
        {
            return "<b>Selected:</b>" + currentSelectedGameObject;
        }
    }
}
