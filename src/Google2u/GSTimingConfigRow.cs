/*
 * Timing config row holding a minute count parsed as an invariant-culture integer; a value such as
 * "1,440" is accepted as 1440, while unparsable text is logged and leaves 0.
 */
namespace Google2u
{
    using System;
    using UnityEngine;
    using System.Globalization;
    [Serializable]
    public class GSTimingConfigRow : IGoogle2uRow
    {
        public int _TimeInMinutes;
        public GSTimingConfigRow(string __ID, string __TimeInMinutes)
        {
            int result;
            if (int.TryParse(__TimeInMinutes, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
            {
                _TimeInMinutes = result;
            }
            else
            {
                Debug.LogError("Failed To Convert _TimeInMinutes string: " + __TimeInMinutes + " to int");
            }
        }
    }
}
