/*
 * Declares a component with no members, so attaching it changes nothing.
 */
using UnityEngine;

namespace _WildCity.UI {
    public class AppleTvInput : MonoBehaviour {

    }
}
