namespace Google2u
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using System.Globalization;
    [Serializable]
    public class GSAchievementConfigRow : IGoogle2uRow
    {
        public int _Value;
        public GSAchievementConfigRow(string __ID,string __Value)
        {
            //__Value check
            {
                int result;
                if (int.TryParse(__Value, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _Value = result;
                }
                else
                {
                    Debug.LogError("Failed To Convert _Value string: " + __Value + " to int");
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
                    l_string = _Value.ToString();
                    break;
            }
            return l_string;
        }

        public string GetStringData(string colID) {
            string l_string = string.Empty;
            switch (colID) {
                case "Value":
                    l_string = _Value.ToString();
                    break;
            }
            return l_string;
        }

        public override string ToString() {
            string l_theString = string.Empty;
            l_theString += "{Value : " + _Value.ToString() + "} ";
            return l_theString;
        }
    }
}
