namespace Google2u
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using System.Globalization;
    [Serializable]
    public class GSRarityConfigRow : IGoogle2uRow
    {
        public string _Rarerity;
        public float _Probability;
        public int _AnimalStartPowerupAmount;
        public GSRarityConfigRow(string __ID,string __Rarerity,string __Probability,string __AnimalStartPowerupAmount)
        {
            //__Rarerity
            _Rarerity = __Rarerity.Trim();
            //__Probability check
            {
                float result;
                if (float.TryParse(__Probability, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _Probability = result;
                }
                else
                {
                    Debug.LogError("Failed To Convert _Probability string: " + __Probability + " to float");
                }
            }
            //__AnimalStartPowerupAmount check
            {
                int result;
                if (int.TryParse(__AnimalStartPowerupAmount, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _AnimalStartPowerupAmount = result;
                }
                else
                {
                    Debug.LogError("Failed To Convert _AnimalStartPowerupAmount string: " + __AnimalStartPowerupAmount + " to int");
                }
            }
        }

        public int Length {
            get { 
                return 3;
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
                    l_string = _Rarerity.ToString();
                    break;
                case 1:
                    l_string = _Probability.ToString();
                    break;
                case 2:
                    l_string = _AnimalStartPowerupAmount.ToString();
                    break;
            }
            return l_string;
        }

        public string GetStringData(string colID) {
            string l_string = string.Empty;
            switch (colID) {
                case "Rarerity":
                    l_string = _Rarerity.ToString();
                    break;
                case "Probability":
                    l_string = _Probability.ToString();
                    break;
                case "AnimalStartPowerupAmount":
                    l_string = _AnimalStartPowerupAmount.ToString();
                    break;
            }
            return l_string;
        }

        public override string ToString() {
            string l_theString = string.Empty;
            l_theString += "{Rarerity : " + _Rarerity.ToString() + "} ";
            l_theString += "{Probability : " + _Probability.ToString() + "} ";
            l_theString += "{AnimalStartPowerupAmount : " + _AnimalStartPowerupAmount.ToString() + "} ";
            return l_theString;
        }
    }
}
