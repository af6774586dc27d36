namespace Google2u
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using System.Globalization;
    [Serializable]
    public class GSPowerupSystemConfigRow : IGoogle2uRow
    {
        public List<int> _PerLevel;
        public GSPowerupSystemConfigRow(string __ID,string __PerLevel)
        {
            _PerLevel = new List<int>();
            //__PerLevel
            {
                int result;
                string[] splitpath = __PerLevel.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < splitpath.Length; ++i)
                {
                    if (int.TryParse(splitpath[i].Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                    {
                        _PerLevel.Add(result);
                    }
                    else
                    {
                        Debug.LogError("Failed To Convert _PerLevel string: " + splitpath[i] + " to int");
                    }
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
                    l_string = _PerLevel.ToString();
                    break;
            }
            return l_string;
        }

        public string GetStringData(string colID) {
            string l_string = string.Empty;
            switch (colID) {
                case "PerLevel":
                    l_string = _PerLevel.ToString();
                    break;
            }
            return l_string;
        }

        public override string ToString() {
            string l_theString = string.Empty;
            l_theString += "{PerLevel : " + _PerLevel.ToString() + "} ";
            return l_theString;
        }
    }
}
