/*
 * Empty MonoBehaviour with no fields or methods, used only as a marker component.
 */
using UnityEngine;

namespace _WildCity.Map
{
    public class ShakeMarker : MonoBehaviour
    {
    }
}
