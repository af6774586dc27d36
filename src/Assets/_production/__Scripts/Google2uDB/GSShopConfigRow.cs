namespace Google2u
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using System.Globalization;
    [Serializable]
    public class GSShopConfigRow : IGoogle2uRow
    {
        public int _Amount;
        public int _Price;
        public GSShopConfigRow(string __ID,string __Amount,string __Price)
        {
            //__Amount check
            {
                int result;
                if (int.TryParse(__Amount, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _Amount = result;
                }
                else
                {
                    Debug.LogError("Failed To Convert _Amount string: " + __Amount + " to int");
                }
            }
            //__Price check
            {
                int result;
                if (int.TryParse(__Price, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _Price = result;
                }
                else
                {
                    Debug.LogError("Failed To Convert _Price string: " + __Price + " to int");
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
                    l_string = _Amount.ToString();
                    break;
                case 1:
                    l_string = _Price.ToString();
                    break;
            }
            return l_string;
        }

        public string GetStringData(string colID) {
            string l_string = string.Empty;
            switch (colID) {
                case "Amount":
                    l_string = _Amount.ToString();
                    break;
                case "Price":
                    l_string = _Price.ToString();
                    break;
            }
            return l_string;
        }

        public override string ToString() {
            string l_theString = string.Empty;
            l_theString += "{Amount : " + _Amount.ToString() + "} ";
            l_theString += "{Price : " + _Price.ToString() + "} ";
            return l_theString;
        }
    }
}
