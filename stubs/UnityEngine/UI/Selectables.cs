// Stand-in for Unity's UnityEngine.UI selectables (Selectable, Navigation, ColorBlock, Button, Toggle, Slider); Unity is not available here.
// They react to the events sent through ExecuteEvents (click, submit, move, pointer down/up, select) as Unity's do.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation : IEquatable<Navigation>
    {
        [Flags]
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }

        [SerializeField] private Mode m_Mode;
        [SerializeField] private Selectable m_SelectOnUp;
        [SerializeField] private Selectable m_SelectOnDown;
        [SerializeField] private Selectable m_SelectOnLeft;
        [SerializeField] private Selectable m_SelectOnRight;

        public Mode mode { get { return m_Mode; } set { m_Mode = value; } }
        public Selectable selectOnUp { get { return m_SelectOnUp; } set { m_SelectOnUp = value; } }
        public Selectable selectOnDown { get { return m_SelectOnDown; } set { m_SelectOnDown = value; } }
        public Selectable selectOnLeft { get { return m_SelectOnLeft; } set { m_SelectOnLeft = value; } }
        public Selectable selectOnRight { get { return m_SelectOnRight; } set { m_SelectOnRight = value; } }

        public static Navigation defaultNavigation { get { return new Navigation { m_Mode = Mode.Automatic }; } }

        public bool Equals(Navigation other)
        {
            return mode == other.mode && selectOnUp == other.selectOnUp && selectOnDown == other.selectOnDown
                && selectOnLeft == other.selectOnLeft && selectOnRight == other.selectOnRight;
        }
    }

    [Serializable]
    public struct ColorBlock : IEquatable<ColorBlock>
    {
        [SerializeField] private Color m_NormalColor;
        [SerializeField] private Color m_HighlightedColor;
        [SerializeField] private Color m_PressedColor;
        [SerializeField] private Color m_SelectedColor;
        [SerializeField] private Color m_DisabledColor;
        [SerializeField] private float m_ColorMultiplier;
        [SerializeField] private float m_FadeDuration;

        public Color normalColor { get { return m_NormalColor; } set { m_NormalColor = value; } }
        public Color highlightedColor { get { return m_HighlightedColor; } set { m_HighlightedColor = value; } }
        public Color pressedColor { get { return m_PressedColor; } set { m_PressedColor = value; } }
        public Color selectedColor { get { return m_SelectedColor; } set { m_SelectedColor = value; } }
        public Color disabledColor { get { return m_DisabledColor; } set { m_DisabledColor = value; } }
        public float colorMultiplier { get { return m_ColorMultiplier; } set { m_ColorMultiplier = value; } }
        public float fadeDuration { get { return m_FadeDuration; } set { m_FadeDuration = value; } }

        public static ColorBlock defaultColorBlock
        {
            get
            {
                return new ColorBlock
                {
                    m_NormalColor = new Color(1f, 1f, 1f, 1f),
                    m_HighlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f),
                    m_PressedColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 1f),
                    m_SelectedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f),
                    m_DisabledColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 128f / 255f),
                    m_ColorMultiplier = 1f,
                    m_FadeDuration = 0.1f,
                };
            }
        }

        public bool Equals(ColorBlock other)
        {
            return normalColor == other.normalColor && highlightedColor == other.highlightedColor && pressedColor == other.pressedColor
                && selectedColor == other.selectedColor && disabledColor == other.disabledColor
                && colorMultiplier == other.colorMultiplier && fadeDuration == other.fadeDuration;
        }
    }

    /// <summary>Base of the UI controls: interactable (with the parents' CanvasGroups), selection through the EventSystem, navigation on move events.</summary>
    [DisallowMultipleComponent]
    [SelectionBase]
    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        protected enum SelectionState { Normal, Highlighted, Pressed, Selected, Disabled }

        private static readonly List<Selectable> s_Selectables = new List<Selectable>();

        [SerializeField] private Navigation m_Navigation = Navigation.defaultNavigation;
        [SerializeField] private Transition m_Transition = Transition.ColorTint;
        [SerializeField] private ColorBlock m_Colors = ColorBlock.defaultColorBlock;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        private bool isPointerInside;
        private bool isPointerDown;
        private bool hasSelection;

        protected Selectable() { }

        /// <summary>The enabled selectables.</summary>
        public static Selectable[] allSelectablesArray { get { return s_Selectables.ToArray(); } }
        public static int allSelectableCount { get { return s_Selectables.Count; } }
        public static List<Selectable> allSelectables { get { return s_Selectables; } }

        public Navigation navigation { get { return m_Navigation; } set { m_Navigation = value; } }
        public Transition transition { get { return m_Transition; } set { m_Transition = value; OnSetProperty(); } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; OnSetProperty(); } }
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; OnSetProperty(); } }
        public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }

        /// <summary>Turning it off deselects this object if it is selected.</summary>
        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                if (m_Interactable == value) return;
                m_Interactable = value;
                if (!m_Interactable && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
                OnSetProperty();
            }
        }

        /// <summary>interactable, and no enabled CanvasGroup above (up to one that ignores its parents) says otherwise.</summary>
        public virtual bool IsInteractable() { return m_Interactable && GroupsAllowInteraction(); }

        /// <summary>
        /// Walked again on every call in this stub; Unity caches this result when a CanvasGroup
        /// above changes and runs the state transition at that moment, whereas here the tint only
        /// follows at the next event or property set.
        /// </summary>
        private bool GroupsAllowInteraction()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable) return false;
                    if (group.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }

        protected override void Awake()
        {
            if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Selectables.Add(this);
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject) hasSelection = true;
            isPointerDown = false;
            DoStateTransition(currentSelectionState, true);
        }

        protected override void OnDisable()
        {
            s_Selectables.Remove(this);
            InstantClearState();
            base.OnDisable();
        }

        private void OnSetProperty() { DoStateTransition(currentSelectionState, false); }

        protected SelectionState currentSelectionState
        {
            get
            {
                if (!IsInteractable()) return SelectionState.Disabled;
                if (isPointerDown) return SelectionState.Pressed;
                if (hasSelection) return SelectionState.Selected;
                if (isPointerInside) return SelectionState.Highlighted;
                return SelectionState.Normal;
            }
        }

        /// <summary>
        /// Only the colour tint is reset here; Unity's also clears the swapped sprite under
        /// SpriteSwap and fires the normal animation trigger under Animation.
        /// </summary>
        protected virtual void InstantClearState()
        {
            isPointerInside = false;
            isPointerDown = false;
            hasSelection = false;
            if (m_Transition == Transition.ColorTint && m_TargetGraphic != null)
                m_TargetGraphic.CrossFadeColor(Color.white, 0f, true, true);
        }

        /// <summary>The colour tint of the state on the target graphic's canvas renderer (at once); the other transitions draw nothing here.</summary>
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            if (gameObject == null || !gameObject.activeInHierarchy || m_Transition != Transition.ColorTint || m_TargetGraphic == null) return;
            Color tint;
            switch (state)
            {
                case SelectionState.Highlighted: tint = m_Colors.highlightedColor; break;
                case SelectionState.Pressed: tint = m_Colors.pressedColor; break;
                case SelectionState.Selected: tint = m_Colors.selectedColor; break;
                case SelectionState.Disabled: tint = m_Colors.disabledColor; break;
                default: tint = m_Colors.normalColor; break;
            }
            m_TargetGraphic.CrossFadeColor(tint * m_Colors.colorMultiplier, instant ? 0f : m_Colors.fadeDuration, true, true);
        }

        private void EvaluateAndTransitionToSelectionState()
        {
            if (!IsActive() || !IsInteractable()) return;
            DoStateTransition(currentSelectionState, false);
        }

        protected bool IsHighlighted() { return IsActive() && IsInteractable() && isPointerInside && !isPointerDown && !hasSelection; }
        protected bool IsPressed() { return IsActive() && IsInteractable() && isPointerDown; }

        #region Navigation
        /// <summary>The interactable selectable best placed in the direction (world space) from this one's edge, or null.</summary>
        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            Vector3 localDir = Quaternion.Inverse(transform.rotation) * dir;
            Vector3 pos = transform.TransformPoint(GetPointOnRectEdge(transform as RectTransform, localDir));
            float maxScore = float.NegativeInfinity;
            Selectable bestPick = null;
            foreach (Selectable sel in s_Selectables)
            {
                if (sel == this || sel == null) continue;
                if (!sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None) continue;
                var selRect = sel.transform as RectTransform;
                Vector3 selCenter = selRect != null ? (Vector3)selRect.rect.center : Vector3.zero;
                Vector3 myVector = sel.transform.TransformPoint(selCenter) - pos;
                float dot = Vector3.Dot(dir, myVector);
                if (dot <= 0f) continue;
                float score = dot / myVector.sqrMagnitude;
                if (score > maxScore)
                {
                    maxScore = score;
                    bestPick = sel;
                }
            }
            return bestPick;
        }

        private static Vector3 GetPointOnRectEdge(RectTransform rect, Vector2 dir)
        {
            if (rect == null) return Vector3.zero;
            if (dir != Vector2.zero) dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
            return rect.rect.center + Vector2.Scale(rect.rect.size, dir * 0.5f);
        }

        public virtual Selectable FindSelectableOnLeft()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnLeft;
            return (m_Navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(transform.rotation * Vector3.left) : null;
        }

        public virtual Selectable FindSelectableOnRight()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnRight;
            return (m_Navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(transform.rotation * Vector3.right) : null;
        }

        public virtual Selectable FindSelectableOnUp()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnUp;
            return (m_Navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(transform.rotation * Vector3.up) : null;
        }

        public virtual Selectable FindSelectableOnDown()
        {
            if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnDown;
            return (m_Navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(transform.rotation * Vector3.down) : null;
        }

        private static void Navigate(AxisEventData eventData, Selectable sel)
        {
            if (sel != null && sel.IsActive()) eventData.selectedObject = sel.gameObject;
        }

        /// <summary>Selects the selectable found in the move direction.</summary>
        public virtual void OnMove(AxisEventData eventData)
        {
            switch (eventData.moveDir)
            {
                case MoveDirection.Right: Navigate(eventData, FindSelectableOnRight()); break;
                case MoveDirection.Up: Navigate(eventData, FindSelectableOnUp()); break;
                case MoveDirection.Left: Navigate(eventData, FindSelectableOnLeft()); break;
                case MoveDirection.Down: Navigate(eventData, FindSelectableOnDown()); break;
            }
        }
        #endregion

        #region Pointer and selection events
        /// <summary>A left press selects this object (when interactable and navigable).</summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
            isPointerInside = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
            isPointerInside = false;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
            hasSelection = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
            hasSelection = false;
            EvaluateAndTransitionToSelectionState();
        }

        /// <summary>Makes this the EventSystem's selected object.</summary>
        public virtual void Select()
        {
            if (EventSystem.current == null || EventSystem.current.alreadySelecting) return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
        #endregion
    }

    /// <summary>Invokes onClick when clicked (left button) or submitted, if active and interactable.</summary>
    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        protected Button() { }

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        private void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Press();
            if (!IsActive() || !IsInteractable()) return;
            DoStateTransition(SelectionState.Pressed, false);
            StartCoroutine(OnFinishSubmit());
        }

        private IEnumerator OnFinishSubmit()
        {
            float fadeTime = colors.fadeDuration;
            float elapsedTime = 0f;
            while (elapsedTime < fadeTime)
            {
                elapsedTime += Time.unscaledDeltaTime;
                yield return null;
            }
            DoStateTransition(currentSelectionState, false);
        }
    }

    /// <summary>An on/off switch: clicking or submitting flips isOn, and a change raises onValueChanged with the new value.</summary>
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ToggleTransition { None, Fade }

        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleTransition toggleTransition = ToggleTransition.Fade;
        /// <summary>Shown (alpha 1 on its canvas renderer) while on, hidden (alpha 0) while off.</summary>
        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();

        [SerializeField] private bool m_IsOn;

        protected Toggle() { }

        public bool isOn { get { return m_IsOn; } set { Set(value); } }

        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        /// <summary>
        /// Unity's Set also involves a ToggleGroup, which this stub lacks: turning a grouped toggle
        /// on switches its siblings off, and turning the last one off is refused unless the group
        /// allows switching off.
        /// </summary>
        private void Set(bool value, bool sendCallback = true)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            PlayEffect(toggleTransition == ToggleTransition.None);
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        private void PlayEffect(bool instant)
        {
            if (graphic == null) return;
            graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, instant ? 0f : 0.1f, true);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            PlayEffect(true);
        }

        protected override void Start() { PlayEffect(true); }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
    }

    /// <summary>A value between minValue and maxValue (rounded with wholeNumbers); a change raises onValueChanged. Move events step it along its axis.
    /// The fill and handle rects' anchors follow the value. (Dragging is not simulated.)</summary>
    public class Slider : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        private enum Axis { Horizontal = 0, Vertical = 1 }

        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private RectTransform m_FillRect;
        [SerializeField] private RectTransform m_HandleRect;
        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        protected Slider() { }

        public RectTransform fillRect { get { return m_FillRect; } set { m_FillRect = value; UpdateVisuals(); } }
        public RectTransform handleRect { get { return m_HandleRect; } set { m_HandleRect = value; UpdateVisuals(); } }
        public Direction direction { get { return m_Direction; } set { m_Direction = value; UpdateVisuals(); } }
        public float minValue { get { return m_MinValue; } set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); UpdateVisuals(); } }
        public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); UpdateVisuals(); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { if (m_WholeNumbers == value) return; m_WholeNumbers = value; Set(m_Value); UpdateVisuals(); } }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public virtual float value { get { return wholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value); } }

        public virtual void SetValueWithoutNotify(float input) { Set(input, false); }

        public float normalizedValue
        {
            get { return Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value); }
            set { this.value = Mathf.Lerp(minValue, maxValue, value); }
        }

        private Axis axis { get { return m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? Axis.Horizontal : Axis.Vertical; } }
        private bool reverseValue { get { return m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom; } }
        private float stepSize { get { return wholeNumbers ? 1f : (maxValue - minValue) * 0.1f; } }

        private float ClampValue(float input)
        {
            float newValue = Mathf.Clamp(input, minValue, maxValue);
            return wholeNumbers ? Mathf.Round(newValue) : newValue;
        }

        protected virtual void Set(float input, bool sendCallback = true)
        {
            float newValue = ClampValue(input);
            if (m_Value == newValue) return;
            m_Value = newValue;
            UpdateVisuals();
            if (sendCallback) m_OnValueChanged.Invoke(newValue);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Set(m_Value, false);
            UpdateVisuals();
        }

        /// <summary>
        /// Drives the rects whenever they are set; Unity's only drives a fill or handle rect that
        /// is not the slider's own rect and whose parent has a RectTransform, and it registers the
        /// anchors with a driven-rect tracker.
        /// </summary>
        private void UpdateVisuals()
        {
            float n = normalizedValue;
            int a = (int)axis;
            if (m_FillRect != null)
            {
                Vector2 anchorMin = Vector2.zero, anchorMax = Vector2.one;
                Image fillImage = m_FillRect.GetComponent<Image>();
                if (fillImage != null && fillImage.type == Image.Type.Filled) fillImage.fillAmount = n;
                else if (reverseValue) anchorMin[a] = 1f - n;
                else anchorMax[a] = n;
                m_FillRect.anchorMin = anchorMin;
                m_FillRect.anchorMax = anchorMax;
            }
            if (m_HandleRect != null)
            {
                Vector2 anchorMin = Vector2.zero, anchorMax = Vector2.one;
                anchorMin[a] = anchorMax[a] = reverseValue ? 1f - n : n;
                m_HandleRect.anchorMin = anchorMin;
                m_HandleRect.anchorMax = anchorMax;
            }
        }

        public override void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable())
            {
                base.OnMove(eventData);
                return;
            }
            switch (eventData.moveDir)
            {
                case MoveDirection.Left:
                    if (axis == Axis.Horizontal && FindSelectableOnLeft() == null) Set(reverseValue ? value + stepSize : value - stepSize);
                    else base.OnMove(eventData);
                    break;
                case MoveDirection.Right:
                    if (axis == Axis.Horizontal && FindSelectableOnRight() == null) Set(reverseValue ? value - stepSize : value + stepSize);
                    else base.OnMove(eventData);
                    break;
                case MoveDirection.Up:
                    if (axis == Axis.Vertical && FindSelectableOnUp() == null) Set(reverseValue ? value - stepSize : value + stepSize);
                    else base.OnMove(eventData);
                    break;
                case MoveDirection.Down:
                    if (axis == Axis.Vertical && FindSelectableOnDown() == null) Set(reverseValue ? value + stepSize : value - stepSize);
                    else base.OnMove(eventData);
                    break;
            }
        }

        public override Selectable FindSelectableOnLeft()
        {
            return navigation.mode == Navigation.Mode.Automatic && axis == Axis.Horizontal ? null : base.FindSelectableOnLeft();
        }

        public override Selectable FindSelectableOnRight()
        {
            return navigation.mode == Navigation.Mode.Automatic && axis == Axis.Horizontal ? null : base.FindSelectableOnRight();
        }

        public override Selectable FindSelectableOnUp()
        {
            return navigation.mode == Navigation.Mode.Automatic && axis == Axis.Vertical ? null : base.FindSelectableOnUp();
        }

        public override Selectable FindSelectableOnDown()
        {
            return navigation.mode == Navigation.Mode.Automatic && axis == Axis.Vertical ? null : base.FindSelectableOnDown();
        }
    }
}
