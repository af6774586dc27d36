// Stand-in for UnityEngine.Random (Unity cannot be had here).
namespace UnityEngine
{
    public static class Random
    {
        [System.Serializable]
        public struct State
        {
            [SerializeField] private int s0;
            [SerializeField] private int s1;
            [SerializeField] private int s2;
            [SerializeField] private int s3;

            internal State(uint s0, uint s1, uint s2, uint s3)
            {
                this.s0 = (int)s0; this.s1 = (int)s1; this.s2 = (int)s2; this.s3 = (int)s3;
            }

            // xorshift128
            internal uint Next()
            {
                uint t = (uint)s0 ^ ((uint)s0 << 11);
                uint w = (uint)s3;
                w = w ^ (w >> 19) ^ t ^ (t >> 8);
                s0 = s1;
                s1 = s2;
                s2 = s3;
                s3 = (int)w;
                return w;
            }
        }

        static State s_State;
        static int s_Seed;

        static Random() { InitState((int)System.DateTime.UtcNow.Ticks); }

        public static void InitState(int seed)
        {
            s_Seed = seed;
            // Spread the seed over the four words; the +1 keeps the state from ever being all zero.
            uint a = (uint)seed;
            uint b = a * 1812433253u + 1u;
            uint c = b * 1812433253u + 1u;
            uint d = c * 1812433253u + 1u;
            s_State = new State(a, b, c, d);
        }

        public static int seed
        {
            get => s_Seed;
            set => InitState(value);
        }

        public static State state
        {
            get => s_State;
            set => s_State = value;
        }

        public static float value => (s_State.Next() & 0x7FFFFFu) / (float)0x7FFFFF;

        public static float Range(float min, float max) => min + (max - min) * value;

        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            uint span = (uint)((long)max - min);
            return (int)(min + (long)(s_State.Next() % span));
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float phi = value * 2f * Mathf.PI;
                float r = System.MathF.Sqrt(1f - z * z);
                return new Vector3(r * Mathf.Cos(phi), r * Mathf.Sin(phi), z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * System.MathF.Cbrt(value);
    }
}
