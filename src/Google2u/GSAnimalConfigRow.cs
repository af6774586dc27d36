/*
 * Animal config row built from sheet text: the rarity string is trimmed and the minimum level is
 * parsed as an invariant-culture integer.
 */
using UnityEngine;
using System;
using System.Globalization;

namespace Google2u
{
    [Serializable]
    public class GSAnimalConfigRow : IGoogle2uRow {
        public string _Rarity;
        public int _MinLevelReached;
        public GSAnimalConfigRow(string __ID, string __Rarity, string __MinLevelReached) {
            _Rarity = __Rarity.Trim();
            int result;
            // A value that fails to parse leaves _MinLevelReached at 0 and only logs an error.
            if (int.TryParse(__MinLevelReached, NumberStyles.Any, CultureInfo.InvariantCulture, out result)) {
                _MinLevelReached = result;
            }
            else {
                Debug.LogError("Failed To Convert _MinLevelReached string: " + __MinLevelReached + " to int");
            }
        }
    }
}
