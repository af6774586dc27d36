namespace Google2u
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using System.Globalization;
    [Serializable]
    public class GSPowerupConfigRow : IGoogle2uRow
    {
        public string _Rarity;
        public int _MinLevelReached;
        public List<float> _DurationPerLevel;
        public List<int> _LevelupValue1;
        public GSPowerupConfigRow(string __ID,string __Rarity,string __MinLevelReached,string __DurationPerLevel,string __LevelupValue1)
        {
            _DurationPerLevel = new List<float>();
            _LevelupValue1 = new List<int>();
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
            //__DurationPerLevel
            {
                float result;
                string[] splitpath = __DurationPerLevel.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < splitpath.Length; ++i)
                {
                    if (float.TryParse(splitpath[i].Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                    {
                        _DurationPerLevel.Add(result);
                    }
                    else
                    {
                        Debug.LogError("Failed To Convert _DurationPerLevel string: " + splitpath[i] + " to float");
                    }
                }
            }
            //__LevelupValue1
            {
                int result;
                string[] splitpath = __LevelupValue1.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < splitpath.Length; ++i)
                {
                    if (int.TryParse(splitpath[i].Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                    {
                        _LevelupValue1.Add(result);
                    }
                    else
                    {
                        Debug.LogError("Failed To Convert _LevelupValue1 string: " + splitpath[i] + " to int");
                    }
                }
            }
        }

        public int Length {
            get { 
                return 4;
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
                case 2:
                    l_string = _DurationPerLevel.ToString();
                    break;
                case 3:
                    l_string = _LevelupValue1.ToString();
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
                case "DurationPerLevel":
                    l_string = _DurationPerLevel.ToString();
                    break;
                case "LevelupValue1":
                    l_string = _LevelupValue1.ToString();
                    break;
            }
            return l_string;
        }

        public override string ToString() {
            string l_theString = string.Empty;
            l_theString += "{Rarity : " + _Rarity.ToString() + "} ";
            l_theString += "{MinLevelReached : " + _MinLevelReached.ToString() + "} ";
            l_theString += "{DurationPerLevel : " + _DurationPerLevel.ToString() + "} ";
            l_theString += "{LevelupValue1 : " + _LevelupValue1.ToString() + "} ";
            return l_theString;
        }
    }
}
