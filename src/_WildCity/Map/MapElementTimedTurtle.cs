/*
 * Configures MapElementPlayerKillTimed with the dived and surfaced turtle prefabs, the surfaced
 * and dived times, the shake settings and the TurtleTimed kill reason.
 */
using AdvancedInspector;
using UnityEngine;

namespace _WildCity.Map
{
    public class MapElementTimedTurtle : MapElementPlayerKillTimed
    {
        public MapElementTimedTurtle(GameObject divedTurtlePrefab,
            GameObject surfacedTurtlePrefab,
            float surfacedTime,
            float divedTime,
            float shakeTime,
            RangeFloat shakeStrength)
            : base(divedTurtlePrefab, surfacedTurtlePrefab, surfacedTime, divedTime, shakeTime, shakeStrength, KillReason.TurtleTimed)
        {
        }
    }
}
