// Stand-in for SIS's product catalogue types (Simple IAP System, not here): IAPGroup (a shop group of products),
// IAPObject (one product: real-money with a price string, or virtual with coin prices) and IAPCurrency.
using System;
using System.Collections.Generic;

namespace SIS
{
    public enum IAPType { Real, Virtual }

    [Serializable]
    public class IAPGroup
    {
        public string id;
        public List<IAPObject> items = new List<IAPObject>();
    }

    [Serializable]
    public class IAPObject
    {
        public string id;
        public IAPType type;
        // Real-money products: the price shown when the store has none, e.g. "0.99 €".
        public string realPrice = "";
        // Virtual products: what one purchase costs, per currency.
        public List<IAPCurrency> virtualPrice = new List<IAPCurrency>();
        // Whether the shop shows the store's localized price instead of realPrice.
        public bool fetch;
    }

    [Serializable]
    public class IAPCurrency
    {
        public string name;
        public int amount;
    }
}
