namespace Google2u
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using System.Globalization;
    [Serializable]
    public class GSSlotmachineConfigRow : IGoogle2uRow
    {
        public List<float> _Probabilities;
        public GSSlotmachineConfigRow(string __ID,string __Probabilities)
        {
            _Probabilities = new List<float>();
            //__Probabilities
            {
                float result;
                string[] splitpath = __Probabilities.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < splitpath.Length; ++i)
                {
                    if (float.TryParse(splitpath[i].Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                    {
                        _Probabilities.Add(result);
                    }
                    else
                    {
                        Debug.LogError("Failed To Convert _Probabilities string: " + splitpath[i] + " to float");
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
                    l_string = _Probabilities.ToString();
                    break;
            }
            return l_string;
        }

        public string GetStringData(string colID) {
            string l_string = string.Empty;
            switch (colID) {
                case "Probabilities":
                    l_string = _Probabilities.ToString();
                    break;
            }
            return l_string;
        }

        public override string ToString() {
            string l_theString = string.Empty;
            l_theString += "{Probabilities : " + _Probabilities.ToString() + "} ";
            return l_theString;
        }
    }
}
