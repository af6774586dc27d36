// Stand-in for UnityEngine.UI's graphics and layout values (Unity cannot be had here): Graphic, Image, Text, LayoutElement, RectMask2D, VertexHelper; nothing is drawn, the state the code sets is kept.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}

namespace UnityEngine.UI
{
    // Meshes are not built (nothing is drawn), so a mesh is only ever cleared.
    public class VertexHelper
    {
        public void Clear() { }
    }

    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = new Color(1f, 1f, 1f, 1f);
        [SerializeField] bool m_RaycastTarget = true;
        Coroutine _fade;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; SetVerticesDirty(); }
        }

        public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }

        // Nothing is drawn: marking the mesh or material for a rebuild has no further effect.
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }

        protected virtual void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }

        // Fades the CanvasRenderer's alpha (not color) to alpha over duration seconds, as Unity's tween runner does.
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            var renderer = canvasRenderer;
            if (_fade != null) { StopCoroutine(_fade); _fade = null; }
            if (Mathf.Approximately(renderer.GetAlpha(), alpha)) return;
            if (!gameObject.activeInHierarchy) { renderer.SetAlpha(alpha); return; }
            _fade = StartCoroutine(Fade(renderer, renderer.GetAlpha(), alpha, duration, ignoreTimeScale));
        }

        IEnumerator Fade(CanvasRenderer renderer, float from, float to, float duration, bool ignoreTimeScale)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                renderer.SetAlpha(Mathf.Lerp(from, to, Mathf.Clamp01(elapsed / duration)));
                yield return null;
            }
            renderer.SetAlpha(to);
            _fade = null;
        }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { if (m_Sprite == value) return; m_Sprite = value; SetVerticesDirty(); }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); SetVerticesDirty(); }
        }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set { var v = value ?? ""; if (m_Text == v) return; m_Text = v; SetVerticesDirty(); }
        }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] float m_PreferredWidth = -1f;
        [SerializeField] float m_PreferredHeight = -1f;

        public float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }
        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
    }

    // Clips its children: while enabled, UI raycasts hit them only inside its rectangle.
    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour
    {
    }
}
