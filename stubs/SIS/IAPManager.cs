// Stand-in for SIS.IAPManager (Simple IAP System, not here): the kept object holding the product catalogue (the
// prefab src/Resources/SIS/IAPProducts.json, created on first use) and the purchase workflow. Virtual products are
// paid with DBManager funds for real; billing does not exist here, so a real-money purchase always fails ("billing
// unavailable") unless a test completes it with CompletePurchaseForTest. Success and failure go out through
// purchaseSucceededEvent(product id) and purchaseFailedEvent(error).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;

namespace SIS
{
    public class IAPManager : MonoBehaviour
    {
        const string PrefabPath = "SIS/IAPProducts";

        static IAPManager _instance;

        public List<IAPGroup> IAPs = new List<IAPGroup>();

        [NonSerialized] StoreController _store;

        public static event Action<string> purchaseSucceededEvent;
        public static event Action<string> purchaseFailedEvent;

        // The store with the real-money products (null only when the catalogue cannot be loaded).
        public static IStoreController controller
        {
            get
            {
                var manager = GetInstance();
                return manager != null ? manager._store : null;
            }
        }

        public static IAPManager GetInstance()
        {
            if (_instance == null)
            {
                var prefab = Resources.Load<GameObject>(PrefabPath);
                if (prefab == null)
                {
                    Debug.LogError("IAPManager: no catalogue prefab at Resources/" + PrefabPath);
                    return null;
                }
                Instantiate(prefab).name = "IAPManager";
            }
            return _instance;
        }

        void Awake()
        {
            if (_instance != null && _instance != this)
            {
                Destroy(gameObject);
                return;
            }
            _instance = this;
            DontDestroyOnLoad(gameObject);
            var products = IAPs.SelectMany(g => g.items).Where(o => o.type == IAPType.Real)
                .Select(o => new Product(new ProductDefinition(o.id), new ProductMetadata(o.realPrice)));
            _store = new StoreController(new ProductCollection(products.ToArray()));
        }

        void OnDestroy()
        {
            if (_instance == this) _instance = null;
        }

        public static IAPObject GetIAPObject(string id)
        {
            var manager = GetInstance();
            return manager == null ? null : manager.IAPs.SelectMany(g => g.items).FirstOrDefault(o => o.id == id);
        }

        public static void PurchaseProduct(string id)
        {
            var obj = GetIAPObject(id);
            if (obj == null)
            {
                Debug.LogError("IAPManager: unknown product '" + id + "'");
                Failed("Product not found: " + id);
                return;
            }
            if (obj.type == IAPType.Real)
            {
                Debug.Log("IAPManager: purchase of '" + id + "' failed: billing unavailable");
                Failed("Billing unavailable.");
                return;
            }
            if (obj.virtualPrice.Any(p => DBManager.GetFunds(p.name) < p.amount))
            {
                Failed("Insufficient funds.");
                return;
            }
            foreach (var p in obj.virtualPrice) DBManager.IncreaseFunds(p.name, -p.amount);
            Succeeded(id);
        }

        // A test's own call: completes a real-money purchase as if the store had charged it. False for an id that is
        // not a real-money product.
        public static bool CompletePurchaseForTest(string id)
        {
            var obj = GetIAPObject(id);
            if (obj == null || obj.type != IAPType.Real) return false;
            Succeeded(id);
            return true;
        }

        static void Succeeded(string id)
        {
            var handler = purchaseSucceededEvent;
            if (handler != null) handler(id);
        }

        static void Failed(string error)
        {
            var handler = purchaseFailedEvent;
            if (handler != null) handler(error);
        }

        sealed class StoreController : IStoreController
        {
            public StoreController(ProductCollection products) { this.products = products; }

            public ProductCollection products { get; private set; }
        }
    }
}
