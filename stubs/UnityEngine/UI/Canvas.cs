// Stand-in for UnityEngine's Canvas, CanvasGroup, CanvasRenderer and RectTransformUtility (Unity cannot be had here): screen space overlay, where a UI position in world space is a screen pixel.
using System.Collections.Generic;

namespace UnityEngine
{
    // Every canvas is a screen space overlay canvas: a root canvas covers the screen (its world units are screen pixels).
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] int m_SortingOrder;

        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

        internal bool isRootCanvas
        {
            get
            {
                for (var t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() != null) return false;
                return true;
            }
        }

        void Awake() { FitScreen(); }
        void OnEnable() { FitScreen(); }
        void Update() { FitScreen(); }

        void FitScreen()
        {
            var rt = transform as RectTransform;
            var size = new Vector2(Screen.width, Screen.height);
            if (rt == null || !isRootCanvas) return;
            if (rt.sizeDelta == size && rt.pivot == new Vector2(0.5f, 0.5f) && rt.position == (Vector3)(size * 0.5f) && rt.localScale == Vector3.one) return;
            // The stand-in RectTransform keeps local positions, so the anchored positions below are put back after the resize.
            var children = new List<KeyValuePair<RectTransform, Vector2>>();
            foreach (var child in rt.GetComponentsInChildren<RectTransform>(true))
                if (child != rt) children.Add(new KeyValuePair<RectTransform, Vector2>(child, child.anchoredPosition));
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = size;
            rt.localScale = Vector3.one;
            rt.localRotation = Quaternion.identity;
            rt.position = size * 0.5f;
            foreach (var p in children) p.Key.anchoredPosition = p.Value;
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }
    }

    // Keeps the alpha a Graphic's CrossFadeAlpha reaches (runtime state, not serialized).
    public sealed class CanvasRenderer : Component
    {
        float _alpha = 1f;

        public float GetAlpha() { return _alpha; }
        public void SetAlpha(float alpha) { _alpha = alpha; }
    }

    public static class RectTransformUtility
    {
        // The camera is not used: every canvas is an overlay, so the screen point lies on the rectangle's plane as it is.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            var normal = rect.rotation * Vector3.back;
            var origin = new Vector3(screenPoint.x, screenPoint.y, 0f);
            float facing = Vector3.Dot(normal, Vector3.forward);
            if (Mathf.Abs(facing) < 1e-6f) return false;
            var onPlane = origin + Vector3.forward * (Vector3.Dot(normal, rect.position - origin) / facing);
            localPoint = rect.InverseTransformPoint(onPlane);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Vector2 p;
            if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, null, out p)) return false;
            var r = rect.rect;
            return p.x >= r.xMin && p.x <= r.xMax && p.y >= r.yMin && p.y <= r.yMax;
        }
    }
}
