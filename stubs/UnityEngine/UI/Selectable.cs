// Stand-in for UnityEngine.UI's Selectable, Button, Toggle, ToggleGroup and Slider (Unity cannot be had here): interactable state with parent CanvasGroups, selection, and the events a press raises.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Only three colors are kept, and no transition applies them to any graphic. Unity's
    /// ColorBlock also has pressed and selected colors, a color multiplier and a fade duration.
    /// </summary>
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor;
        public Color highlightedColor;
        public Color disabledColor;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] ColorBlock m_Colors = new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f, 1f),
            highlightedColor = new Color(0.9607843f, 0.9607843f, 0.9607843f, 1f),
            disabledColor = new Color(0.78431374f, 0.78431374f, 0.78431374f, 0.5019608f)
        };

        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }

        public bool interactable
        {
            get { return m_Interactable; }
            set
            {
                m_Interactable = value;
                var es = EventSystem.current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
            }
        }

        // Interactable itself and not under an enabled CanvasGroup that is not interactable.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            // Every ancestor's CanvasGroup counts here, whereas Unity stops climbing at a group
            // whose ignoreParentGroups is set.
            for (var t = transform; t != null; t = t.parent)
                foreach (var group in t.GetComponents<CanvasGroup>())
                    if (group.enabled && !group.interactable) return false;
            return true;
        }

        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            // The pressed button is not checked here. Unity selects only on a left-button press,
            // and its Button and Toggle clicks likewise respond only to the left button.
            if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } }

        protected override void Awake()
        {
            base.Awake();
            if (m_OnClick != null) m_OnClick.OwnerAwoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get { return m_Group; }
            set { SetToggleGroup(value); }
        }

        // Raises onValueChanged when the value changes; in a group, switching one on switches the others off.
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (m_Group != null && IsActive() && (m_IsOn || !m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if (onValueChanged != null) onValueChanged.OwnerAwoke();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group != null) m_Group.Register(this);
        }

        protected override void OnDisable()
        {
            if (m_Group != null) m_Group.Unregister(this);
            base.OnDisable();
        }

        void SetToggleGroup(ToggleGroup newGroup)
        {
            var old = m_Group;
            if (old != null) old.Unregister(this);
            m_Group = newGroup;
            if (newGroup == null || !IsActive()) return;
            newGroup.Register(this);
            if (newGroup != old && m_IsOn) newGroup.NotifyToggleOn(this);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        readonly List<Toggle> _toggles = new List<Toggle>();

        public bool allowSwitchOff { get { return m_AllowSwitchOff; } }

        internal void Register(Toggle toggle) { if (!_toggles.Contains(toggle)) _toggles.Add(toggle); }
        internal void Unregister(Toggle toggle) { _toggles.Remove(toggle); }
        internal bool AnyTogglesOn() { return _toggles.Exists(t => t.isOn); }

        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (var other in _toggles.ToArray())
                if (other != toggle) other.isOn = false;
        }
    }

    // A horizontal slider, minimum on the left: pressing or dragging on it sets the value from the pointer's position.
    [RequireComponent(typeof(RectTransform))]
    public class Slider : Selectable, IDragHandler
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged { get { return m_OnValueChanged; } }
        public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); } }
        public float value { get { return m_Value; } set { Set(value); } }

        protected override void Awake()
        {
            base.Awake();
            if (m_OnValueChanged != null) m_OnValueChanged.OwnerAwoke();
        }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_Value == v) return;
            m_Value = v;
            m_OnValueChanged.Invoke(v);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            base.OnPointerDown(eventData);
            UpdateDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) UpdateDrag(eventData);
        }

        void UpdateDrag(PointerEventData eventData)
        {
            var rt = (RectTransform)transform;
            Vector2 local;
            // Unity's Slider passes the press camera rather than null. It also supports other
            // directions, whole numbers and handle and fill rects, none of which this stub has.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, eventData.position, null, out local)) return;
            var r = rt.rect;
            if (r.width <= 0f) return;
            Set(Mathf.Lerp(m_MinValue, m_MaxValue, Mathf.Clamp01((local.x - r.xMin) / r.width)));
        }
    }
}
