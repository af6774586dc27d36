/*
 * Serializable placement constraints for a section: minimum distances to curves, rivers and
 * vertical sections, a minimum street width, and layout flags.
 */
using System;

namespace _WildCity.Procedual
{
    [Serializable]
    public struct SectionRequirements
    {
        public int MinDistanceToCurve;

        public int MinDistanceToRiver;

        public int MinDistanceToVerticalSection;

        public int MinStreetWidth;

        public bool AfterCurveSection;

        public bool IsHorizontal;

        public bool PlayerPathNotSidewalk;
    }
}
