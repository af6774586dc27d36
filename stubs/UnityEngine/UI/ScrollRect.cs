// Stand-in for UnityEngine.UI.ScrollRect (Unity cannot be had here): content dragged within the viewport with elastic edges and inertia, normalized positions from the content and viewport bounds, onValueChanged when the content moves.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Only drag input is handled. Unity's ScrollRect also implements IScrollHandler for the mouse
    /// wheel and drives scrollbars, which this stub does not.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        /// <summary>
        /// Elasticity and deceleration are fixed at Unity's default values here. Unity exposes them
        /// as properties, along with movementType and inertia, so this stub always moves
        /// elastically and with inertia.
        /// </summary>
        const float Elasticity = 0.1f;
        const float DecelerationRate = 0.135f;

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        Vector2 _velocity, _pointerStart, _contentStart, _prevPosition;
        bool _dragging, _hasPrev;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        /// <summary>
        /// vertical and normalizedPosition are read-only here, while Unity's ScrollRect lets both
        /// be set.
        /// </summary>
        public bool vertical { get { return m_Vertical; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } }
        public Vector2 normalizedPosition { get { return new Vector2(GetNormalized(0), GetNormalized(1)); } }

        RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

        static float Get(Vector2 v, int axis) { return axis == 0 ? v.x : v.y; }

        // The view's rectangle and the content's, in the view's local space; content smaller than the view is
        // widened to it around its pivot, as Unity does.
        void GetBounds(out Vector2 viewMin, out Vector2 viewMax, out Vector2 contentMin, out Vector2 contentMax)
        {
            var view = viewRect;
            var vr = view.rect;
            viewMin = vr.min;
            viewMax = vr.max;
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            contentMin = contentMax = view.InverseTransformPoint(corners[0]);
            for (int i = 1; i < 4; i++)
            {
                Vector2 p = view.InverseTransformPoint(corners[i]);
                contentMin = new Vector2(Mathf.Min(contentMin.x, p.x), Mathf.Min(contentMin.y, p.y));
                contentMax = new Vector2(Mathf.Max(contentMax.x, p.x), Mathf.Max(contentMax.y, p.y));
            }
            var excess = (viewMax - viewMin) - (contentMax - contentMin);
            var pivot = m_Content.pivot;
            if (excess.x > 0f) { contentMin.x -= excess.x * pivot.x; contentMax.x += excess.x * (1f - pivot.x); }
            if (excess.y > 0f) { contentMin.y -= excess.y * pivot.y; contentMax.y += excess.y * (1f - pivot.y); }
        }

        float GetNormalized(int axis)
        {
            if (m_Content == null) return 0f;
            Vector2 viewMin, viewMax, contentMin, contentMax;
            GetBounds(out viewMin, out viewMax, out contentMin, out contentMax);
            float view = Get(viewMax - viewMin, axis), size = Get(contentMax - contentMin, axis);
            if (size <= view || Mathf.Approximately(size, view)) return Get(viewMin, axis) > Get(contentMin, axis) ? 1f : 0f;
            return (Get(viewMin, axis) - Get(contentMin, axis)) / (size - view);
        }

        // How far the content, moved by delta, would have to move back to fill the view on the scrolling axes.
        Vector2 CalculateOffset(Vector2 delta)
        {
            Vector2 viewMin, viewMax, min, max;
            GetBounds(out viewMin, out viewMax, out min, out max);
            var offset = Vector2.zero;
            if (m_Horizontal)
            {
                min.x += delta.x; max.x += delta.x;
                if (min.x > viewMin.x) offset.x = viewMin.x - min.x;
                else if (max.x < viewMax.x) offset.x = viewMax.x - max.x;
            }
            if (m_Vertical)
            {
                min.y += delta.y; max.y += delta.y;
                if (max.y < viewMax.y) offset.y = viewMax.y - max.y;
                else if (min.y > viewMin.y) offset.y = viewMin.y - min.y;
            }
            return offset;
        }

        static float RubberDelta(float overStretching, float viewSize)
        {
            return (1f - 1f / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1f)) * viewSize * Mathf.Sign(overStretching);
        }

        void SetContentAnchoredPosition(Vector2 position)
        {
            var current = m_Content.anchoredPosition;
            if (!m_Horizontal) position.x = current.x;
            if (!m_Vertical) position.y = current.y;
            if (position != current) m_Content.anchoredPosition = position;
        }

        protected override void Awake()
        {
            base.Awake();
            if (m_OnValueChanged != null) m_OnValueChanged.OwnerAwoke();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _hasPrev = m_Content != null;
            if (_hasPrev) _prevPosition = m_Content.anchoredPosition;
        }

        protected override void OnDisable()
        {
            _dragging = false;
            _velocity = Vector2.zero;
            base.OnDisable();
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { _velocity = Vector2.zero; }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            // Any pointer button starts a drag here, whereas Unity's ScrollRect ignores every
            // button but the left. Unity also passes eventData.pressEventCamera where this stub
            // passes a null camera, which maps screen points correctly only on a screen space
            // overlay canvas.
            if (!IsActive() || m_Content == null) return;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, null, out _pointerStart);
            _contentStart = m_Content.anchoredPosition;
            _dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            Vector2 local;
            if (!_dragging || !IsActive() || m_Content == null) return;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, null, out local)) return;
            var position = _contentStart + (local - _pointerStart);
            var offset = CalculateOffset(position - m_Content.anchoredPosition);
            position += offset;
            var viewSize = viewRect.rect.size;
            if (offset.x != 0f) position.x -= RubberDelta(offset.x, viewSize.x);
            if (offset.y != 0f) position.y -= RubberDelta(offset.y, viewSize.y);
            SetContentAnchoredPosition(position);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { _dragging = false; }

        // Springs back inside the view or glides with the release velocity, then reports a move.
        void LateUpdate()
        {
            if (m_Content == null) return;
            if (!_hasPrev) { _prevPosition = m_Content.anchoredPosition; _hasPrev = true; }
            float dt = Time.unscaledDeltaTime;
            var offset = CalculateOffset(Vector2.zero);
            if (!_dragging && dt > 0f && (offset != Vector2.zero || _velocity != Vector2.zero))
            {
                var position = m_Content.anchoredPosition;
                position.x = Glide(position.x, offset.x, ref _velocity.x, dt);
                position.y = Glide(position.y, offset.y, ref _velocity.y, dt);
                SetContentAnchoredPosition(position);
            }
            if (_dragging && dt > 0f)
                _velocity = Vector2.Lerp(_velocity, (m_Content.anchoredPosition - _prevPosition) / dt, dt * 10f);
            if (m_Content.anchoredPosition != _prevPosition)
            {
                _prevPosition = m_Content.anchoredPosition;
                m_OnValueChanged.Invoke(normalizedPosition);
            }
        }

        static float Glide(float position, float offset, ref float velocity, float dt)
        {
            if (offset != 0f)
            {
                float speed = velocity;
                position = Mathf.SmoothDamp(position, position + offset, ref speed, Elasticity, Mathf.Infinity, dt);
                velocity = Mathf.Abs(speed) < 1f ? 0f : speed;
                return position;
            }
            velocity *= MathF.Pow(DecelerationRate, dt);
            if (Mathf.Abs(velocity) < 1f) velocity = 0f;
            return position + velocity * dt;
        }
    }
}
