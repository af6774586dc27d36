// Stand-in for SIS.ShopManager (Simple IAP System, not here): the shop in a scene. Its containers (one per catalogue
// group id, set up by the scene) are filled at Start with an instance of the container's item prefab per product,
// each initialised with its product (and with the store's price where the product is fetched).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SIS
{
    public class ShopManager : MonoBehaviour
    {
        static ShopManager _instance;

        public List<ShopContainer> containers = new List<ShopContainer>();

        public static ShopManager GetInstance()
        {
            if (_instance == null) _instance = new GameObject("ShopManager").AddComponent<ShopManager>();
            return _instance;
        }

        void Awake()
        {
            if (_instance == null) _instance = this;
        }

        void OnDestroy()
        {
            if (_instance == this) _instance = null;
        }

        void Start()
        {
            var manager = IAPManager.GetInstance();
            if (manager == null) return;
            foreach (var group in manager.IAPs)
            {
                var container = GetContainer(group.id);
                if (container == null || container.prefab == null || container.parent == null) continue;
                for (int i = 0; i < group.items.Count; i++)
                {
                    var obj = group.items[i];
                    var go = Instantiate(container.prefab, container.parent);
                    go.name = "IAPItem " + i.ToString("000");
                    var item = go.GetComponent<IAPItem>();
                    if (item == null) continue;
                    item.Init(obj);
                    var product = obj.fetch ? IAPManager.controller.products.WithID(obj.id) : null;
                    if (product != null) item.Init(product);
                }
            }
        }

        public ShopContainer GetContainer(string id)
        {
            return containers.Find(c => c.id == id);
        }
    }

    [Serializable]
    public class ShopContainer
    {
        public string id;
        public GameObject prefab;
        public Transform parent;
    }
}
