namespace Google2u
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using System.Globalization;
    [Serializable]
    public class GSTimingConfigRow : IGoogle2uRow
    {
        public int _TimeInMinutes;
        public GSTimingConfigRow(string __ID,string __TimeInMinutes)
        {
            //__TimeInMinutes check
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

        public int Length {
            get { 
                return 1;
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
                    l_string = _TimeInMinutes.ToString();
                    break;
            }
            return l_string;
        }

        public string GetStringData(string colID) {
            string l_string = string.Empty;
            switch (colID) {
                case "TimeInMinutes":
                    l_string = _TimeInMinutes.ToString();
                    break;
            }
            return l_string;
        }

        public override string ToString() {
            string l_theString = string.Empty;
            l_theString += "{TimeInMinutes : " + _TimeInMinutes.ToString() + "} ";
            return l_theString;
        }
    }
}
