// Stand-in for Unity's UnityEngine.EventSystems event data (BaseEventData, PointerEventData, AxisEventData, RaycastResult); Unity is not available here.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public enum MoveDirection { Left, Up, Right, Down, None }

    public abstract class AbstractEventData
    {
        protected bool m_Used;

        public virtual void Reset() { m_Used = false; }
        public virtual void Use() { m_Used = true; }
        public virtual bool used { get { return m_Used; } }
    }

    /// <summary>
    /// Unity's BaseEventData also has currentInputModule; this stub has no input module, so
    /// selectedObject is the only member it offers.
    /// </summary>
    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

        /// <summary>The event system's selected object; setting it selects through the event system with this data.</summary>
        public GameObject selectedObject
        {
            get { return m_EventSystem.currentSelectedGameObject; }
            set { m_EventSystem.SetSelectedGameObject(value, this); }
        }
    }

    /// <summary>What a raycast of the event system hit.</summary>
    public struct RaycastResult
    {
        /// <summary>
        /// Unity's RaycastResult also has a module field naming the raycaster that made the hit;
        /// that field is missing here.
        /// </summary>
        private GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } set { m_GameObject = value; } }
        public float distance;
        public float index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;
        public int displayIndex;

        public bool isValid { get { return gameObject != null; } }
        public void Clear() { this = default(RaycastResult); }

        public override string ToString()
        {
            return isValid ? "Name: " + gameObject + "\nworldPosition: " + worldPosition + "\nscreenPosition: " + screenPosition : "";
        }
    }

    /// <summary>
    /// Unity's PointerEventData also has enterEventCamera and pressEventCamera, read from the
    /// raycasts' module; this stub has neither.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }
        public enum FramePressState { Pressed, Released, PressedAndReleased, NotChanged }

        private GameObject m_PointerPress;

        public GameObject pointerEnter { get; set; }
        public GameObject lastPress { get; private set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
        public bool eligibleForClick { get; set; }
        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public Vector2 scrollDelta { get; set; }
        public bool useDragThreshold { get; set; } = true;
        public bool dragging { get; set; }
        public InputButton button { get; set; } = InputButton.Left;

        /// <summary>The object that received the press; setting a new one keeps the previous as lastPress.</summary>
        public GameObject pointerPress
        {
            get { return m_PointerPress; }
            set
            {
                if (m_PointerPress == value) return;
                lastPress = m_PointerPress;
                m_PointerPress = value;
            }
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
        public bool IsScrolling() { return scrollDelta.sqrMagnitude > 0f; }

        public override string ToString()
        {
            return "<b>Position</b>: " + position + "\n<b>delta</b>: " + delta + "\n<b>eligibleForClick</b>: " + eligibleForClick
                + "\n<b>pointerEnter</b>: " + pointerEnter + "\n<b>pointerPress</b>: " + pointerPress + "\n<b>pointerDrag</b>: " + pointerDrag
                + "\n<b>Use Drag Threshold</b>: " + useDragThreshold;
        }
    }

    public class AxisEventData : BaseEventData
    {
        public Vector2 moveVector { get; set; }
        public MoveDirection moveDir { get; set; }

        public AxisEventData(EventSystem eventSystem) : base(eventSystem)
        {
            moveVector = Vector2.zero;
            moveDir = MoveDirection.None;
        }
    }
}
