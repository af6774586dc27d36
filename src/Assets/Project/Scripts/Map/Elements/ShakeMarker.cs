using UnityEngine;

namespace _WildCity.Map
{
    /// <summary>
    /// Marks the child of a timed obstacle's model that shakes before it turns dangerous (MapElementPlayerKillTimed).
    /// </summary>
    public class ShakeMarker : MonoBehaviour
    {
    }
}
