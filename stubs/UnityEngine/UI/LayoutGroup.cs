// Stand-in for UnityEngine.UI.VerticalLayoutGroup (Unity cannot be had here): at LateUpdate each frame it places its active RectTransform children one below the other from its top edge, centred, each at its own height, spacing apart (Unity lays out before the frame is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class VerticalLayoutGroup : UIBehaviour
    {
        [SerializeField] float m_Spacing;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        void LateUpdate()
        {
            float top = 0f;
            foreach (Transform child in transform)
            {
                var rt = child as RectTransform;
                if (rt == null || !child.gameObject.activeSelf) continue;
                rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 1f);
                rt.anchoredPosition = new Vector2(0f, -top - rt.sizeDelta.y * (1f - rt.pivot.y));
                top += rt.sizeDelta.y + m_Spacing;
            }
        }
    }
}
