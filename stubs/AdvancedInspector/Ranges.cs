// Stand-in for AdvancedInspector's RangeInt and RangeFloat (the asset is not here): a serializable min/max pair.
using System;

namespace AdvancedInspector
{
    [Serializable]
    public struct RangeInt
    {
        public int min;
        public int max;

        public RangeInt(int min, int max) { this.min = min; this.max = max; }
    }

    [Serializable]
    public struct RangeFloat
    {
        public float min;
        public float max;

        public RangeFloat(float min, float max) { this.min = min; this.max = max; }
    }
}
