// Stand-in for UnityEngine's AnimationCurve and Keyframe (Unity cannot be had here).
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Keyframe, this one has no in or out weights and no weighted mode, so Evaluate
    /// below treats every key as unweighted.
    /// </summary>
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] m_Curve;

        public AnimationCurve() : this(new Keyframe[0]) { }

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public Keyframe[] keys
        {
            get => m_Curve == null ? new Keyframe[0] : (Keyframe[])m_Curve.Clone();
            set
            {
                // A sorted copy (stable), as Unity keeps its keys ordered by time.
                m_Curve = value == null ? new Keyframe[0] : value.OrderBy(k => k.time).ToArray();
            }
        }

        public int length => m_Curve == null ? 0 : m_Curve.Length;

        public Keyframe this[int index] => m_Curve[index];

        // Cubic Hermite between neighbouring keys; clamped to the end values outside the keys.
        public float Evaluate(float time)
        {
            Keyframe[] k = m_Curve;
            if (k == null || k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;

            int i = 0;
            while (k[i + 1].time <= time) i++;
            Keyframe a = k[i], b = k[i + 1];
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;

            float dt = b.time - a.time;
            float s = (time - a.time) / dt;
            float s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value
                 + (s3 - 2f * s2 + s) * a.outTangent * dt
                 + (-2f * s3 + 3f * s2) * b.value
                 + (s3 - s2) * b.inTangent * dt;
        }
    }
}
