namespace Google2u
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using System.Globalization;
    [Serializable]
    public class GSLevelUpConfigRow : IGoogle2uRow
    {
        public List<int> _CardsRequired;
        public List<int> _Cost;
        public GSLevelUpConfigRow(string __ID,string __CardsRequired,string __Cost)
        {
            _CardsRequired = new List<int>();
            _Cost = new List<int>();
            //__CardsRequired
            {
                int result;
                string[] splitpath = __CardsRequired.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < splitpath.Length; ++i)
                {
                    if (int.TryParse(splitpath[i].Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                    {
                        _CardsRequired.Add(result);
                    }
                    else
                    {
                        Debug.LogError("Failed To Convert _CardsRequired string: " + splitpath[i] + " to int");
                    }
                }
            }
            //__Cost
            {
                int result;
                string[] splitpath = __Cost.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < splitpath.Length; ++i)
                {
                    if (int.TryParse(splitpath[i].Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out result))
                    {
                        _Cost.Add(result);
                    }
                    else
                    {
                        Debug.LogError("Failed To Convert _Cost string: " + splitpath[i] + " to int");
                    }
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
                    l_string = _CardsRequired.ToString();
                    break;
                case 1:
                    l_string = _Cost.ToString();
                    break;
            }
            return l_string;
        }

        public string GetStringData(string colID) {
            string l_string = string.Empty;
            switch (colID) {
                case "CardsRequired":
                    l_string = _CardsRequired.ToString();
                    break;
                case "Cost":
                    l_string = _Cost.ToString();
                    break;
            }
            return l_string;
        }

        public override string ToString() {
            string l_theString = string.Empty;
            l_theString += "{CardsRequired : " + _CardsRequired.ToString() + "} ";
            l_theString += "{Cost : " + _Cost.ToString() + "} ";
            return l_theString;
        }
    }
}
