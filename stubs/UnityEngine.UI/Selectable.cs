// Stand-in for UnityEngine.UI's controls: Selectable, Button, Toggle, ToggleGroup, Slider,
// Scrollbar, ScrollRect and Dropdown, and GridLayoutGroup. They react to the pointer events the host sends and keep
// their values; a grid lays its children out in cells.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
    }

    /// <summary>Nothing is drawn, so the state colours are only kept; a press selects it.</summary>
    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        [SerializeField] ColorBlock m_Colors = new ColorBlock
        {
            normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
        };

        public bool interactable
        {
            get => m_Interactable;
            set
            {
                m_Interactable = value;
                if (!value && EventSystem.current && EventSystem.current.currentSelectedGameObject == gameObject) EventSystem.current.SetSelectedGameObject(null);
            }
        }
        public ColorBlock colors { get => m_Colors; set => m_Colors = value; }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }

        public bool IsInteractable() => m_Interactable;

        public virtual void Select()
        {
            if (EventSystem.current) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable()) Select();
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public ToggleGroup group { get => m_Group; set => SetGroup(value, true); }

        internal void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group && m_Group.isActiveAndEnabled && IsActive() && (m_IsOn || !m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, sendCallback);
            }
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        void SetGroup(ToggleGroup newGroup, bool notify)
        {
            if (m_Group) m_Group.m_Toggles.Remove(this);
            if (notify) m_Group = newGroup;
            if (newGroup && IsActive())
            {
                if (!newGroup.m_Toggles.Contains(this)) newGroup.m_Toggles.Add(this);
                if (m_IsOn) newGroup.NotifyToggleOn(this, true);
            }
        }

        protected override void OnEnable() => SetGroup(m_Group, false);
        protected override void OnDisable() => SetGroup(null, false);

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        [NonSerialized] internal readonly List<Toggle> m_Toggles = new List<Toggle>();
        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            foreach (var t in m_Toggles.ToList())
                if (t != toggle) t.Set(false, sendCallback);
        }
        internal bool AnyTogglesOn() => m_Toggles.Any(t => t.isOn);
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        [SerializeField] float m_MinValue, m_MaxValue = 1, m_Value;
        [SerializeField] bool m_WholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue { get => m_MinValue; set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; Set(m_Value); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { m_WholeNumbers = value; Set(m_Value); } }
        public float value { get => m_Value; set => Set(value); }

        void Set(float v)
        {
            v = Mathf.Clamp(v, m_MinValue, m_MaxValue);
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        [SerializeField] float m_Value;
        [SerializeField] int m_NumberOfSteps;
        public ScrollEvent onValueChanged = new ScrollEvent();

        public int numberOfSteps { get => m_NumberOfSteps; set { m_NumberOfSteps = value; this.value = m_Value; } }
        /// <summary>Clamped to 0..1 and, with two or more steps, snapped to the nearest step.</summary>
        public float value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp01(value);
                if (m_NumberOfSteps > 1) value = Mathf.Round(value * (m_NumberOfSteps - 1)) / (m_NumberOfSteps - 1);
                if (m_Value == value) return;
                m_Value = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>Scrolls its content inside the viewport by dragging, by position or by a linked scrollbar; no inertia.</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] RectTransform m_Content, m_Viewport;
        [SerializeField] bool m_Horizontal = true, m_Vertical = true;
        [SerializeField] Scrollbar m_HorizontalScrollbar, m_VerticalScrollbar;
        [NonSerialized] Vector2 m_DragStartContent;

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public Scrollbar horizontalScrollbar { get => m_HorizontalScrollbar; set { Link(false); m_HorizontalScrollbar = value; Link(isActiveAndEnabled); } }
        public Scrollbar verticalScrollbar { get => m_VerticalScrollbar; set { Link(false); m_VerticalScrollbar = value; Link(isActiveAndEnabled); } }
        RectTransform view => m_Viewport ? m_Viewport : (RectTransform)transform;

        public Vector2 normalizedPosition
        {
            get => new Vector2(GetNormalized(0), verticalNormalizedPosition);
            set { SetNormalized(value.x, 0); verticalNormalizedPosition = value.y; }
        }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(value, 1); }

        /// <summary>Content's and viewport's min corner and size along the axis, in the viewport's space.</summary>
        (float contentMin, float contentSize, float viewMin, float viewSize) Bounds(int axis)
        {
            var c = new Vector3[4];
            m_Content.GetWorldCorners(c);
            Vector2 a = view.InverseTransformPoint(c[0]), b = view.InverseTransformPoint(c[2]);
            var vr = view.rect;
            return (Mathf.Min(a[axis], b[axis]), Mathf.Abs(b[axis] - a[axis]), vr.min[axis], vr.size[axis]);
        }

        /// <summary>0 shows the content's left or bottom end, 1 its right or top end.</summary>
        float GetNormalized(int axis)
        {
            if (!m_Content) return 0;
            var (cMin, cSize, vMin, vSize) = Bounds(axis);
            if (cSize <= vSize) return vMin > cMin ? 1 : 0;
            return (vMin - cMin) / (cSize - vSize);
        }

        void SetNormalized(float value, int axis)
        {
            if (!m_Content) return;
            var (cMin, cSize, vMin, vSize) = Bounds(axis);
            var p = m_Content.localPosition;
            float np = p[axis] + (vMin - value * (cSize - vSize)) - cMin;
            if (Mathf.Abs(np - p[axis]) <= 0.01f) return;
            p[axis] = np;
            m_Content.localPosition = p;
            SyncScrollbars();
        }

        void SyncScrollbars()
        {
            if (m_HorizontalScrollbar) m_HorizontalScrollbar.value = GetNormalized(0);
            if (m_VerticalScrollbar) m_VerticalScrollbar.value = GetNormalized(1);
        }

        void OnHorizontalBar(float v) => SetNormalized(v, 0);
        void OnVerticalBar(float v) => SetNormalized(v, 1);
        void Link(bool on)
        {
            if (m_HorizontalScrollbar) { m_HorizontalScrollbar.onValueChanged.RemoveListener(OnHorizontalBar); if (on) m_HorizontalScrollbar.onValueChanged.AddListener(OnHorizontalBar); }
            if (m_VerticalScrollbar) { m_VerticalScrollbar.onValueChanged.RemoveListener(OnVerticalBar); if (on) m_VerticalScrollbar.onValueChanged.AddListener(OnVerticalBar); }
        }
        protected override void OnEnable() => Link(true);
        protected override void OnDisable() => Link(false);

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (m_Content) m_DragStartContent = m_Content.anchoredPosition;
        }

        /// <summary>Moves the content with the pointer along the scrollable axes.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Content || eventData.button != PointerEventData.InputButton.Left) return;
            var d = eventData.position - eventData.pressPosition;
            m_Content.anchoredPosition = m_DragStartContent + new Vector2(m_Horizontal ? d.x : 0, m_Vertical ? d.y : 0);
            SyncScrollbars();
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    /// <summary>A click opens the list: a copy of its template, beside it, with a copy of the template's toggle for
    /// each option; picking one sets value and closes the list.</summary>
    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public string text { get => m_Text; set => m_Text = value; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] Text m_CaptionText;
        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();
        [SerializeField] RectTransform m_Template;
        GameObject m_List;

        public Text captionText { get => m_CaptionText; set { m_CaptionText = value; RefreshShownValue(); } }
        public List<OptionData> options { get => m_Options; set { m_Options = value; RefreshShownValue(); } }
        public DropdownEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public RectTransform template { get => m_Template; set => m_Template = value; }
        public int value
        {
            get => m_Value;
            set
            {
                value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                if (m_Value == value) return;
                m_Value = value;
                RefreshShownValue();
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        /// <summary>The caption shows the chosen option.</summary>
        public void RefreshShownValue()
        {
            if (m_CaptionText) m_CaptionText.text = m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value].text : "";
        }

        protected override void Start() => RefreshShownValue();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) Show();
        }

        public void Show()
        {
            if (m_List || !m_Template) return;
            m_List = Instantiate(m_Template.gameObject, m_Template.parent, false);
            m_List.SetActive(true);
            var item = m_List.GetComponentInChildren<Toggle>(true);
            for (int i = 0; i < m_Options.Count; i++)
            {
                int index = i;
                var t = Instantiate(item, item.transform.parent, false);
                var label = t.GetComponentInChildren<Text>(true);
                if (label) label.text = m_Options[i].text;
                t.onValueChanged.AddListener(on => { value = index; Hide(); });
            }
            item.gameObject.SetActive(false);
        }

        public void Hide()
        {
            if (m_List) Destroy(m_List);
            m_List = null;
        }
    }

    public class GridLayoutGroup : UIBehaviour
    {
        [SerializeField] Vector2 m_CellSize = new Vector2(100, 100), m_Spacing;
        [NonSerialized] List<RectTransform> m_Children = new List<RectTransform>();
        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }

        /// <summary>Collects the active children that the layout places.</summary>
        public virtual void CalculateLayoutInputHorizontal() =>
            m_Children = transform.Cast<Transform>().OfType<RectTransform>().Where(t => t.gameObject.activeInHierarchy).ToList();
        public virtual void CalculateLayoutInputVertical() => CalculateLayoutInputHorizontal();

        int Columns => Mathf.Max(1, Mathf.FloorToInt((((RectTransform)transform).rect.width + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));

        /// <summary>Cells fill rows from the upper left corner.</summary>
        public virtual void SetLayoutHorizontal() => Place(0);
        public virtual void SetLayoutVertical() => Place(1);

        /// <summary>Late in each frame, as a canvas rebuilds the layouts before drawing.</summary>
        void LateUpdate()
        {
            CalculateLayoutInputHorizontal();
            SetLayoutHorizontal();
            SetLayoutVertical();
        }

        void Place(int axis)
        {
            var area = ((RectTransform)transform).rect;
            for (int i = 0; i < m_Children.Count; i++)
            {
                var c = m_Children[i];
                c.anchorMin = c.anchorMax = new Vector2(0, 1);
                var size = c.sizeDelta; size[axis] = m_CellSize[axis]; c.sizeDelta = size;
                var p = c.localPosition;
                p[axis] = axis == 0 ? area.xMin + (i % Columns) * (m_CellSize.x + m_Spacing.x) + m_CellSize.x * c.pivot.x
                    : area.yMax - (i / Columns) * (m_CellSize.y + m_Spacing.y) - m_CellSize.y * (1 - c.pivot.y);
                c.localPosition = p;
            }
        }
    }
}
