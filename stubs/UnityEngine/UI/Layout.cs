// Stand-in for UnityEngine.UI's layout groups (Unity cannot be had here): the scene's lists (shop items, collection
// buttons, leaderboard rows) are laid out by them. GridLayoutGroup: with a fixed column count, its active children get
// the cell size and stand in rows from its top, each row centred, at the end of a frame in which they changed.
// VerticalLayoutGroup: at LateUpdate each frame it places its active children one below the other from its top edge,
// centred, each at its own height, spacing apart (Unity lays out before the frame is drawn).
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class GridLayoutGroup : EventSystems.UIBehaviour
    {
        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] Vector2 m_Spacing = Vector2.zero;
        [SerializeField] int m_ConstraintCount = 2;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }

        int _laidOut;

        // Lays the children out again when they or the group's size changed (as Unity rebuilds a dirty layout).
        void LateUpdate()
        {
            var rt = (RectTransform)transform;
            int count = 0, state = rt.rect.size.GetHashCode();
            foreach (Transform child in transform)
                if (child.gameObject.activeSelf)
                {
                    count++;
                    state = state * 31 + child.GetInstanceID();
                }
            if (state == _laidOut) return;
            _laidOut = state;
            int i = 0;
            foreach (Transform child in transform)
            {
                var c = child as RectTransform;
                if (c == null || !child.gameObject.activeSelf) continue;
                int row = i / m_ConstraintCount, col = i % m_ConstraintCount;
                int inRow = Mathf.Min(m_ConstraintCount, count - row * m_ConstraintCount);
                c.anchorMin = c.anchorMax = c.pivot = new Vector2(0.5f, 0.5f);
                c.sizeDelta = m_CellSize;
                c.anchoredPosition = new Vector2((col - (inRow - 1) / 2f) * (m_CellSize.x + m_Spacing.x),
                    rt.rect.height / 2f - m_CellSize.y / 2f - row * (m_CellSize.y + m_Spacing.y));
                i++;
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class VerticalLayoutGroup : EventSystems.UIBehaviour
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
