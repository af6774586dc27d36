// Stand-in for THUtils.DisplayDevice (the studio's library is not here): screen density for distances in centimetres.
using UnityEngine;

namespace THUtils
{
    public static class DisplayDevice
    {
        public static float DotsPerCentimeter { get { return Screen.dpi / 2.54f; } }
    }
}
