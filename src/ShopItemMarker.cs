/*
 * Turns the best-value, most-wanted and sale badges on or off once at start. Each badge depends on
 * whether the sibling IAP item's product id appears in that badge's inspector-set id list.
 */
using Google2u;
using SmartLocalization;
using System;
using System.Collections.Generic;
using System.Linq;
using THUtils;
using UnityEngine;
using UnityEngine.UI;
using _WildCity.Rewards;

public class ShopItemMarker : MonoBehaviour
{
    [SerializeField]
    private GameObject _bestValueMarker;
    [SerializeField]
    private List<string> _bestValueShopId;
    [SerializeField]
    private GameObject _mostWantedMarker;
    [SerializeField]
    private List<string> _mostWantedShopId;
    [SerializeField]
    private GameObject _saleMarker;
    [SerializeField]
    private List<string> _saleShopId;

    // Use this for initialization
    void Start()
    {
        var item = GetComponent<SIS.IAPItem>();
        // Each badge is decided on its own, so one product can show several badges, or none when
        // its id is in no list. Ids must match exactly as strings.
        _bestValueMarker.SetActive(_bestValueShopId.Contains(item.productId));
        _mostWantedMarker.SetActive(_mostWantedShopId.Contains(item.productId));
        _saleMarker.SetActive(_saleShopId.Contains(item.productId));
    }
}
