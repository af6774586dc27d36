using AdvancedInspector;
using UnityEngine;

namespace _WildCity.Map
{
    // A turtle in the water that carries the player while it is up and dives (after shaking) for a while; a player
    // on it when it dives drowns.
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
