namespace Google2u
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using System.Globalization;
    [Serializable]
    public class GSBoxConfigRow : IGoogle2uRow
    {
        public int _OpenTimeSeconds;
        public int _CoinsMin;
        public int _CoinsMax;
        public int _LifesMin;
        public int _LifesMax;
        public int _ItemAmount;
        public int _ItemTotalCount;
        public int _MaxNewItems;
        public int _MaxNewItemsMin;
        public string _NameKey;
        public string _ForceRarity;
        public GSBoxConfigRow(string __ID,string __OpenTimeSeconds,string __CoinsMin,string __CoinsMax,string __LifesMin,string __LifesMax,string __ItemAmount,string __ItemTotalCount,string __MaxNewItems,string __MaxNewItemsMin,string __NameKey,string __ForceRarity)
        {
            //__OpenTimeSeconds check
            {
                int result;
                if (int.TryParse(__OpenTimeSeconds, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _OpenTimeSeconds = result;
                }
                else
                {
                    Debug.LogError("Failed To Convert _OpenTimeSeconds string: " + __OpenTimeSeconds + " to int");
                }
            }
            //__CoinsMin check
            {
                int result;
                if (int.TryParse(__CoinsMin, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _CoinsMin = result;
                }
                else
                {
                    Debug.LogError("Failed To Convert _CoinsMin string: " + __CoinsMin + " to int");
                }
            }
            //__CoinsMax check
            {
                int result;
                if (int.TryParse(__CoinsMax, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _CoinsMax = result;
                }
                else
                {
                    Debug.LogError("Failed To Convert _CoinsMax string: " + __CoinsMax + " to int");
                }
            }
            //__LifesMin check
            {
                int result;
                if (int.TryParse(__LifesMin, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _LifesMin = result;
                }
                else
                {
                    Debug.LogError("Failed To Convert _LifesMin string: " + __LifesMin + " to int");
                }
            }
            //__LifesMax check
            {
                int result;
                if (int.TryParse(__LifesMax, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _LifesMax = result;
                }
                else
                {
                    Debug.LogError("Failed To Convert _LifesMax string: " + __LifesMax + " to int");
                }
            }
            //__ItemAmount check
            {
                int result;
                if (int.TryParse(__ItemAmount, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _ItemAmount = result;
                }
                else
                {
                    Debug.LogError("Failed To Convert _ItemAmount string: " + __ItemAmount + " to int");
                }
            }
            //__ItemTotalCount check
            {
                int result;
                if (int.TryParse(__ItemTotalCount, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _ItemTotalCount = result;
                }
                else
                {
                    Debug.LogError("Failed To Convert _ItemTotalCount string: " + __ItemTotalCount + " to int");
                }
            }
            //__MaxNewItems check
            {
                int result;
                if (int.TryParse(__MaxNewItems, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _MaxNewItems = result;
                }
                else
                {
                    Debug.LogError("Failed To Convert _MaxNewItems string: " + __MaxNewItems + " to int");
                }
            }
            //__MaxNewItemsMin check
            {
                int result;
                if (int.TryParse(__MaxNewItemsMin, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                {
                    _MaxNewItemsMin = result;
                }
                else
                {
                    Debug.LogError("Failed To Convert _MaxNewItemsMin string: " + __MaxNewItemsMin + " to int");
                }
            }
            //__NameKey
            _NameKey = __NameKey.Trim();
            //__ForceRarity
            _ForceRarity = __ForceRarity.Trim();
        }

        public int Length {
            get { 
                return 11;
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
                    l_string = _OpenTimeSeconds.ToString();
                    break;
                case 1:
                    l_string = _CoinsMin.ToString();
                    break;
                case 2:
                    l_string = _CoinsMax.ToString();
                    break;
                case 3:
                    l_string = _LifesMin.ToString();
                    break;
                case 4:
                    l_string = _LifesMax.ToString();
                    break;
                case 5:
                    l_string = _ItemAmount.ToString();
                    break;
                case 6:
                    l_string = _ItemTotalCount.ToString();
                    break;
                case 7:
                    l_string = _MaxNewItems.ToString();
                    break;
                case 8:
                    l_string = _MaxNewItemsMin.ToString();
                    break;
                case 9:
                    l_string = _NameKey.ToString();
                    break;
                case 10:
                    l_string = _ForceRarity.ToString();
                    break;
            }
            return l_string;
        }

        public string GetStringData(string colID) {
            string l_string = string.Empty;
            switch (colID) {
                case "OpenTimeSeconds":
                    l_string = _OpenTimeSeconds.ToString();
                    break;
                case "CoinsMin":
                    l_string = _CoinsMin.ToString();
                    break;
                case "CoinsMax":
                    l_string = _CoinsMax.ToString();
                    break;
                case "LifesMin":
                    l_string = _LifesMin.ToString();
                    break;
                case "LifesMax":
                    l_string = _LifesMax.ToString();
                    break;
                case "ItemAmount":
                    l_string = _ItemAmount.ToString();
                    break;
                case "ItemTotalCount":
                    l_string = _ItemTotalCount.ToString();
                    break;
                case "MaxNewItems":
                    l_string = _MaxNewItems.ToString();
                    break;
                case "MaxNewItemsMin":
                    l_string = _MaxNewItemsMin.ToString();
                    break;
                case "NameKey":
                    l_string = _NameKey.ToString();
                    break;
                case "ForceRarity":
                    l_string = _ForceRarity.ToString();
                    break;
            }
            return l_string;
        }

        public override string ToString() {
            string l_theString = string.Empty;
            l_theString += "{OpenTimeSeconds : " + _OpenTimeSeconds.ToString() + "} ";
            l_theString += "{CoinsMin : " + _CoinsMin.ToString() + "} ";
            l_theString += "{CoinsMax : " + _CoinsMax.ToString() + "} ";
            l_theString += "{LifesMin : " + _LifesMin.ToString() + "} ";
            l_theString += "{LifesMax : " + _LifesMax.ToString() + "} ";
            l_theString += "{ItemAmount : " + _ItemAmount.ToString() + "} ";
            l_theString += "{ItemTotalCount : " + _ItemTotalCount.ToString() + "} ";
            l_theString += "{MaxNewItems : " + _MaxNewItems.ToString() + "} ";
            l_theString += "{MaxNewItemsMin : " + _MaxNewItemsMin.ToString() + "} ";
            l_theString += "{NameKey : " + _NameKey.ToString() + "} ";
            l_theString += "{ForceRarity : " + _ForceRarity.ToString() + "} ";
            return l_theString;
        }
    }
}
