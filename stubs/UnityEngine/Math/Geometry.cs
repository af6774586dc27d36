// Stand-in for UnityEngine's Rect, Plane and Ray (Unity cannot be had here).
namespace UnityEngine
{
    [System.Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

        public Vector2 size { get => new Vector2(width, height); }
        public Vector2 min { get => new Vector2(xMin, yMin); }
        public Vector2 max { get => new Vector2(xMax, yMax); }

        /// <summary>
        /// Read-only here; Unity's Rect edges can be set.
        /// </summary>
        public float xMin { get => x; }
        public float yMin { get => y; }
        public float xMax { get => x + width; }
        public float yMax { get => y + height; }
    }

    public struct Plane
    {
        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            normal = inNormal.normalized;
            distance = -Vector3.Dot(normal, inPoint);
        }

        public Plane(Vector3 inNormal, float d)
        {
            normal = inNormal.normalized;
            distance = d;
        }

        public Vector3 normal { get; set; }
        public float distance { get; set; }

        public bool Raycast(Ray ray, out float enter)
        {
            float along = Vector3.Dot(ray.direction, normal);
            float toPlane = -Vector3.Dot(ray.origin, normal) - distance;
            if (Mathf.Approximately(along, 0f))
            {
                enter = 0f;
                return false;
            }
            enter = toPlane / along;
            return enter > 0f;
        }
    }

    public struct Ray
    {
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get; set; }
        /// <summary>
        /// Unity lets direction be set and normalizes it; here only the constructor sets it.
        /// </summary>
        public Vector3 direction { get => m_Direction; }

        public Vector3 GetPoint(float distance) => origin + m_Direction * distance;
    }
}
