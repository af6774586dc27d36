// Stand-in for SIS.DBManager (Simple IAP System, not here): the player's virtual currency funds, kept in PlayerPrefs
// as local game state (one int per currency name).
using UnityEngine;

namespace SIS
{
    public static class DBManager
    {
        const string KeyPrefix = "SIS.funds.";

        public static int GetFunds(string currency)
        {
            return PlayerPrefs.GetInt(KeyPrefix + currency, 0);
        }

        public static void SetFunds(string currency, int value)
        {
            PlayerPrefs.SetInt(KeyPrefix + currency, value);
        }

        public static void IncreaseFunds(string currency, int value)
        {
            SetFunds(currency, GetFunds(currency) + value);
        }
    }
}
