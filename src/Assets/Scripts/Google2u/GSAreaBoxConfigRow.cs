namespace Google2u
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using System.Globalization;
    [Serializable]
    public class GSAreaBoxConfigRow : IGoogle2uRow
    {
        public int _UnlockAfterLevel;
        public string _BoxType;
        public GSAreaBoxConfigRow(string __ID,string __UnlockAfterLevel,string __BoxType)
        {
            //__UnlockAfterLevel check
            {
                int result;
                if (int.TryParse(__UnlockAfterLevel, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _UnlockAfterLevel = result;
                }
                else
                {
                    Debug.LogError("Failed To Convert _UnlockAfterLevel string: " + __UnlockAfterLevel + " to int");
                }
            }
            //__BoxType
            _BoxType = __BoxType.Trim();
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
                    l_string = _UnlockAfterLevel.ToString();
                    break;
                case 1:
                    l_string = _BoxType.ToString();
                    break;
            }
            return l_string;
        }

        public string GetStringData(string colID) {
            string l_string = string.Empty;
            switch (colID) {
                case "UnlockAfterLevel":
                    l_string = _UnlockAfterLevel.ToString();
                    break;
                case "BoxType":
                    l_string = _BoxType.ToString();
                    break;
            }
            return l_string;
        }

        public override string ToString() {
            string l_theString = string.Empty;
            l_theString += "{UnlockAfterLevel : " + _UnlockAfterLevel.ToString() + "} ";
            l_theString += "{BoxType : " + _BoxType.ToString() + "} ";
            return l_theString;
        }
    }
}
