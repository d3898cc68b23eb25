// Stand-in for Unity's Toggle, ToggleGroup, Slider, Dropdown and ScrollRect: values, clamping, groups and onValueChanged as in Unity; nothing drawn (a Dropdown opens no list).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ToggleTransition { None, Fade }
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public ToggleTransition toggleTransition = ToggleTransition.Fade;
        public Graphic graphic;
        [SerializeField] private ToggleGroup m_Group;
        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        protected override void OnEnable() { base.OnEnable(); SetToggleGroup(m_Group, false); PlayEffect(true); }
        protected override void OnDisable() { SetToggleGroup(null, false); base.OnDisable(); }

        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            if (setMemberValue) m_Group = newGroup;
            if (newGroup != null && IsActive()) newGroup.RegisterToggle(this);
            if (newGroup != null && m_IsOn && IsActive()) newGroup.NotifyToggleOn(this);
        }

        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, sendCallback);
            }
            PlayEffect(toggleTransition == ToggleTransition.None);
            if (sendCallback) (onValueChanged ?? (onValueChanged = new ToggleEvent())).Invoke(m_IsOn);
        }

        private void PlayEffect(bool instant)
        {
            if (graphic == null) return;
            graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, instant ? 0f : 0.1f, true);
        }

        private void InternalToggle() { if (IsActive() && IsInteractable()) isOn = !isOn; }

        public virtual void OnPointerClick(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) InternalToggle(); }
        public virtual void OnSubmit(BaseEventData eventData) => InternalToggle();
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        private readonly List<Toggle> m_Toggles = new List<Toggle>();
        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        protected override void Start() { EnsureValidState(); base.Start(); }

        /// <summary>
        /// Unlike Unity, which throws an ArgumentException when the toggle is not registered with
        /// this group, this stub accepts any toggle and simply switches off every registered toggle
        /// except that one.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (Toggle t in m_Toggles.ToArray())
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            }
        }

        public void UnregisterToggle(Toggle toggle) => m_Toggles.Remove(toggle);
        public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }

        public void EnsureValidState()
        {
            if (!allowSwitchOff && !AnyTogglesOn() && m_Toggles.Count != 0) { m_Toggles[0].isOn = true; NotifyToggleOn(m_Toggles[0]); }
            Toggle first = null;
            foreach (Toggle t in ActiveToggles()) { if (first == null) first = t; else t.isOn = false; }
        }

        public bool AnyTogglesOn() => m_Toggles.Exists(t => t.isOn);
        public IEnumerable<Toggle> ActiveToggles() => m_Toggles.FindAll(t => t.isOn);
    }

    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private RectTransform m_FillRect;
        [SerializeField] private RectTransform m_HandleRect;
        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue { get => m_MinValue; set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); } }
        public SliderEvent onValueChanged { get => m_OnValueChanged ?? (m_OnValueChanged = new SliderEvent()); set => m_OnValueChanged = value; }
        public virtual float value { get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; set => Set(value); }

        public float normalizedValue
        {
            get => Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value);
            set => this.value = Mathf.Lerp(minValue, maxValue, value);
        }

        private bool Horizontal => m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft;
        private bool Reverse => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;
        private float StepSize => m_WholeNumbers ? 1f : (maxValue - minValue) * 0.1f;

        protected override void OnEnable() { base.OnEnable(); Set(m_Value, false); }

        private float ClampValue(float input)
        {
            float v = Mathf.Clamp(input, minValue, maxValue);
            return m_WholeNumbers ? Mathf.Round(v) : v;
        }

        /// <summary>
        /// Only the stored value changes here: unlike Unity, which repositions the fill and handle
        /// anchors on every change, this stub never moves m_FillRect or m_HandleRect.
        /// </summary>
        protected virtual void Set(float input, bool sendCallback = true)
        {
            float newValue = ClampValue(input);
            if (m_Value == newValue) return;
            m_Value = newValue;
            if (sendCallback) onValueChanged.Invoke(newValue);
        }

        private void UpdateDrag(PointerEventData eventData, Camera cam)
        {
            // Unity uses only the parent of the handle or of the fill as the click area and
            // ignores the press when neither exists, while this stub falls back to the slider's
            // own RectTransform. Unity also keeps the pointer's offset when the press lands on the
            // handle, so the value does not jump there; here the value always jumps to the
            // pointer.
            RectTransform area = m_HandleRect != null && m_HandleRect.parent is RectTransform hp ? hp : m_FillRect != null && m_FillRect.parent is RectTransform fp ? fp : transform as RectTransform;
            if (area == null || !RectTransformUtility.ScreenPointToLocalPointInRectangle(area, eventData.position, cam, out Vector2 local)) return;
            Rect r = area.rect;
            float size = Horizontal ? r.width : r.height;
            if (size <= 0f) return;
            float v = Mathf.Clamp01(((Horizontal ? local.x - r.xMin : local.y - r.yMin)) / size);
            normalizedValue = Reverse ? 1f - v : v;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            base.OnPointerDown(eventData);
            UpdateDrag(eventData, eventData.pressEventCamera);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            UpdateDrag(eventData, eventData.pressEventCamera);
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => eventData.useDragThreshold = false;

        public override void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) { base.OnMove(eventData); return; }
            MoveDirection d = eventData.moveDir;
            bool alongAxis = Horizontal ? (d == MoveDirection.Left || d == MoveDirection.Right) : (d == MoveDirection.Up || d == MoveDirection.Down);
            Selectable next = d == MoveDirection.Left ? FindSelectableOnLeft() : d == MoveDirection.Right ? FindSelectableOnRight() : d == MoveDirection.Up ? FindSelectableOnUp() : d == MoveDirection.Down ? FindSelectableOnDown() : null;
            if (alongAxis && next == null)
            {
                bool increase = d == MoveDirection.Right || d == MoveDirection.Up;
                Set(increase != Reverse ? value + StepSize : value - StepSize);
            }
            else base.OnMove(eventData);
        }

        private bool EatsAxis(bool horizontalMove) => navigation.mode == Navigation.Mode.Automatic && Horizontal == horizontalMove;
        public override Selectable FindSelectableOnLeft() => EatsAxis(true) ? null : base.FindSelectableOnLeft();
        public override Selectable FindSelectableOnRight() => EatsAxis(true) ? null : base.FindSelectableOnRight();
        public override Selectable FindSelectableOnUp() => EatsAxis(false) ? null : base.FindSelectableOnUp();
        public override Selectable FindSelectableOnDown() => EatsAxis(false) ? null : base.FindSelectableOnDown();
    }

    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            [SerializeField] private Sprite m_Image;
            public string text { get => m_Text; set => m_Text = value; }
            public Sprite image { get => m_Image; set => m_Image = value; }
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private Text m_CaptionText;
        [SerializeField] private Image m_CaptionImage;
        [SerializeField] private int m_Value;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private DropdownEvent m_OnValueChanged = new DropdownEvent();
        private bool m_Expanded;

        public DropdownEvent onValueChanged { get => m_OnValueChanged ?? (m_OnValueChanged = new DropdownEvent()); set => m_OnValueChanged = value; }
        public List<OptionData> options { get => m_Options ?? (m_Options = new List<OptionData>()); set { m_Options = value ?? new List<OptionData>(); RefreshShownValue(); } }
        public int value { get => m_Value; set => Set(value); }
        public void SetValueWithoutNotify(int input) => Set(input, false);

        private void Set(int input, bool sendCallback = true)
        {
            if (input == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback) onValueChanged.Invoke(m_Value);
        }

        protected override void Start() { base.Start(); RefreshShownValue(); }

        public void RefreshShownValue()
        {
            OptionData data = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : null;
            if (m_CaptionText != null) m_CaptionText.text = data != null && data.text != null ? data.text : "";
            if (m_CaptionImage != null) { m_CaptionImage.sprite = data?.image; m_CaptionImage.enabled = m_CaptionImage.sprite != null; }
        }

        public void Show() { if (IsActive() && IsInteractable()) m_Expanded = true; }
        public void Hide() => m_Expanded = false;

        public virtual void OnPointerClick(PointerEventData eventData) => Show();
        public virtual void OnSubmit(BaseEventData eventData) => Show();
        public virtual void OnCancel(BaseEventData eventData) => Hide();
    }

    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private float m_ScrollSensitivity = 1f;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 m_PointerStartLocalCursor, m_ContentStartPosition;
        private bool m_Dragging;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged ?? (m_OnValueChanged = new ScrollRectEvent()); set => m_OnValueChanged = value; }
        public Vector2 velocity { get; set; }

        protected RectTransform viewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;

        // Content and view extents in view-local space: min and size on one axis.
        private void Extents(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            Rect v = viewRect.rect;
            viewMin = axis == 0 ? v.xMin : v.yMin; viewSize = axis == 0 ? v.width : v.height;
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            float lo = float.MaxValue, hi = float.MinValue;
            foreach (Vector3 c in corners)
            {
                Vector3 p = viewRect.InverseTransformPoint(c);
                float x = axis == 0 ? p.x : p.y;
                lo = Mathf.Min(lo, x); hi = Mathf.Max(hi, x);
            }
            contentMin = lo; contentSize = hi - lo;
        }

        private float GetNormalized(int axis)
        {
            if (m_Content == null || viewRect == null) return 0f;
            Extents(axis, out float vMin, out float vSize, out float cMin, out float cSize);
            if (cSize <= vSize) return vMin > cMin ? 1f : 0f;
            return (vMin - cMin) / (cSize - vSize);
        }

        private void SetNormalized(float value, int axis)
        {
            if (m_Content == null || viewRect == null) return;
            Extents(axis, out float vMin, out float vSize, out float cMin, out float cSize);
            float shift = vMin - value * (cSize - vSize) - cMin;
            Vector3 lp = m_Content.localPosition;
            if (axis == 0) lp.x += shift; else lp.y += shift;
            if (Mathf.Abs(shift) > 0.01f) { m_Content.localPosition = lp; velocity = Vector2.zero; onValueChanged.Invoke(normalizedPosition); }
        }

        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(value, 1); }
        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        /// <summary>
        /// Drags and scrolls move the content without limit. Unity's default Elastic movement type
        /// pulls content back inside the viewport and applies inertia in LateUpdate, but this stub
        /// has no movement type, no bounds clamping and no velocity-driven motion, so velocity is
        /// only ever reset.
        /// </summary>
        private void MoveContent(Vector2 anchored)
        {
            Vector2 cur = m_Content.anchoredPosition;
            if (!m_Horizontal) anchored.x = cur.x;
            if (!m_Vertical) anchored.y = cur.y;
            // Here and in SetNormalized, onValueChanged fires at once on every change, possibly
            // several times in one frame, whereas Unity raises it from LateUpdate at most once per
            // frame when the bounds have changed.
            if (anchored != cur) { m_Content.anchoredPosition = anchored; onValueChanged.Invoke(normalizedPosition); }
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { if (eventData.button == PointerEventData.InputButton.Left) velocity = Vector2.zero; }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out Vector2 local)) return;
            MoveContent(m_ContentStartPosition + (local - m_PointerStartLocalCursor));
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null) return;
            Vector2 delta = data.scrollDelta;
            delta.y *= -1f;
            if (m_Vertical && !m_Horizontal) { if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x; delta.x = 0f; }
            if (m_Horizontal && !m_Vertical) { if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y; delta.y = 0f; }
            MoveContent(m_Content.anchoredPosition + delta * m_ScrollSensitivity);
        }

        protected override void OnDisable() { m_Dragging = false; velocity = Vector2.zero; base.OnDisable(); }
    }
}
