/*
 * Builds the special-offer row from the last IAP group, skipping packs that are already bought or
 * not currently allowed, and applies fetched store data to those entries. Entries are built on
 * Start and again on every later enable, and they are destroyed on disable. While the component is
 * enabled, a once-per-second coroutine removes entries whose packs have been bought and hides the
 * offer container once no entries remain.
 */
using Google2u;
using SIS;
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using THUtils;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using _WildCity.Rewards;

public class SpecialOfferDisplay : Singleton<SpecialOfferDisplay>
{
    [SerializeField]
    private Transform _container;
    [SerializeField]
    private GameObject _specialOfferContainer;

    /// <summary>
    /// Offer entries keyed by product id, filled in Start and emptied on disable or once a pack is
    /// bought.
    /// </summary>
    public Dictionary<string, IAPItem> IAPItems = new Dictionary<string, IAPItem>();
    /// <summary>
    /// The last fetched store products, kept so that entries built later can be overwritten with
    /// them again.
    /// </summary>
    private Product[] _products;
    /// <summary>
    /// Set on the first Start. Unity calls OnEnable before that first Start, so this flag keeps
    /// OnEnable from building the entries twice.
    /// </summary>
    private bool _started;

    // Use this for initialization
    void Start()
    {
        _started = true;
        if (!TutorialManager.Instance.ShopBoxesEnabled)
        {
            return;
        }
        var iaps = IAPManager.GetInstance().IAPs;
        // The last IAP group is used as the special-offer packages.
        var shopPackages = iaps[iaps.Count - 1];
        var container = ShopManager.GetInstance().GetContainer(shopPackages.id);

        for (int i = 0; i < shopPackages.items.Count; i++)
        {
            var iap = shopPackages.items[i];
            // Packs recorded as bought through the cloud or the shop, or not currently allowed,
            // get no entry.
            if (ShopPackages.IsPackBoughtCloud(iap.id) || 
                ShopPackages.IsPackBoughtShop(iap.id) ||
                !ShopPackages.Instance.OfferCanBeShown(iap.id))
            {
                continue;
            }
            var item = ShopPackages.Instance.InstantiateIAPPrefab(iap.id);
            item.transform.SetParent(_container, false);
            item.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            // Names use the loop index padded to three digits, for example "IAPItem 007".
            item.name = "IAPItem " + String.Format("{0:000}", i);
            IAPItems.Add(iap.id, item);
            item.Init(iap);
        }
        // Applies any previously fetched store data to the newly built entries.
        if(_products != null)
        {
            OverwriteWithFetch(_products);
        }
    }

    void OnEnable()
    {
        if (_started)
        {
            Start();
        }
        StartCoroutine(CheckSpecialOfferBought());
    }

    void OnDisable()
    {
        // Destroys every entry. The loop runs over a copy of the keys because the dictionary is
        // changed inside it.
        StopAllCoroutines();
        List<string> toRemove = new List<string>();
        toRemove.AddRange(IAPItems.Keys);
        for(int i = 0; i < toRemove.Count; i++)
        {
            string id = toRemove[i];
            IAPItem item = IAPItems[id];
            IAPItems.Remove(id);
            Destroy(item.gameObject);
        }
    }

    public void OverwriteWithFetch(Product[] products)
    {
        _products = products;
        for (int i = 0; i < products.Length; i++)
        {
            var productId = products[i].definition.id;
            var iap = IAPManager.GetIAPObject(productId);
            // Only entries that exist here and whose IAP object is marked fetch are updated; other
            // products are ignored.
            if (iap != null && iap.fetch && IAPItems.ContainsKey(productId))
            {
                IAPItems[productId].Init(products[i]);
            }
        }
    }

    /// <summary>
    /// Every second, destroys entries for packs that have since been bought and hides the offer
    /// container once none are left. It keeps running until OnDisable stops it.
    /// </summary>
    private IEnumerator CheckSpecialOfferBought()
    {
        List<string> removeItems = new List<string>();
        while (true)
        {
            yield return new WaitForSeconds(1);
            removeItems.Clear();
            removeItems.AddRange(IAPItems.Keys.Where(o => ShopPackages.IsPackBoughtCloud(o) || ShopPackages.IsPackBoughtShop(o)));
            for (int i = 0; i < removeItems.Count; i++)
            {
                var id = removeItems[i];
                var item = IAPItems[id];
                IAPItems.Remove(id);
                Destroy(item.gameObject);
            }
            _specialOfferContainer.SetActive(IAPItems.Count > 0);
        }
    }
}
