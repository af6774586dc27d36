using AdvancedInspector;
using UnityEngine;

namespace _WildCity.Map
{
    // A sewer lid that shakes, opens for a while and closes again; a player on the open sewer falls in.
    public class MapElementTimedSewer : MapElementPlayerKillTimed
    {
        public MapElementTimedSewer(GameObject openSewerPrefab,
            GameObject closedSewerPrefab,
            float closedTime,
            float openTime,
            float shakeTime,
            RangeFloat shakeStrength)
            : base(openSewerPrefab, closedSewerPrefab, closedTime, openTime, shakeTime, shakeStrength, KillReason.TimedSewer)
        {
        }
    }
}
