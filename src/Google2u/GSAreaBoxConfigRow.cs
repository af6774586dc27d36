/*
 * Area box config row built from sheet text: the unlock level is parsed as an invariant-culture
 * integer and the box type is trimmed.
 */
using UnityEngine;
using System;
using System.Globalization;

namespace Google2u
{
    [Serializable]
    public class GSAreaBoxConfigRow : IGoogle2uRow {
        public int _UnlockAfterLevel;
        public string _BoxType;
        public GSAreaBoxConfigRow(string __ID, string __UnlockAfterLevel, string __BoxType) {
            int result;
            // NumberStyles.Any allows thousands separators, so "1,200" becomes 1200; unparsable
            // text leaves 0 and logs.
            if (int.TryParse(__UnlockAfterLevel, NumberStyles.Any, CultureInfo.InvariantCulture, out result)) {
                _UnlockAfterLevel = result;
            }
            else {
                Debug.LogError("Failed To Convert _UnlockAfterLevel string: " + __UnlockAfterLevel + " to int");
            }
            _BoxType = __BoxType.Trim();
        }
    }
}
