namespace Google2u
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using System.Globalization;
    [Serializable]
    public class GSAnimalConfigRow : IGoogle2uRow
    {
        public string _Rarity;
        public int _MinLevelReached;
        public GSAnimalConfigRow(string __ID,string __Rarity,string __MinLevelReached)
        {
            //__Rarity
            _Rarity = __Rarity.Trim();
            //__MinLevelReached check
            {
                int result;
                if (int.TryParse(__MinLevelReached, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _MinLevelReached = result;
                }
                else
                {
                    Debug.LogError("Failed To Convert _MinLevelReached string: " + __MinLevelReached + " to int");
                }
            }
        }

        public int Length {
            get { 
                return 2;
            }
        }


        public string this [int i] {
            get {
                return GetStringDataByIndex(i);
            }
        }

        public string GetStringDataByIndex(int index) {
            string l_string = string.Empty;
            switch (index) {
                case 0:
                    l_string = _Rarity.ToString();
                    break;
                case 1:
                    l_string = _MinLevelReached.ToString();
                    break;
            }
            return l_string;
        }

        public string GetStringData(string colID) {
            string l_string = string.Empty;
            switch (colID) {
                case "Rarity":
                    l_string = _Rarity.ToString();
                    break;
                case "MinLevelReached":
                    l_string = _MinLevelReached.ToString();
                    break;
            }
            return l_string;
        }

        public override string ToString() {
            string l_theString = string.Empty;
            l_theString += "{Rarity : " + _Rarity.ToString() + "} ";
            l_theString += "{MinLevelReached : " + _MinLevelReached.ToString() + "} ";
            return l_theString;
        }
    }
}
