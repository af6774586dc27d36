/*
 * Configures MapElementPlayerKillTimed with the open and closed sewer prefabs, the closed and open
 * times, the shake settings and the TimedSewer kill reason.
 */
using AdvancedInspector;
using UnityEngine;

namespace _WildCity.Map
{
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
