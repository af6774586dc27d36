/*
 * Shows a shop entry's configured amount. On start it reads the product id from the sibling IAP
 * item, looks up that id's row in the shop config, and writes the row's amount with thousand
 * separators.
 */
using Google2u;
using SmartLocalization;
using THUtils;
using UnityEngine;
using UnityEngine.UI;
using _WildCity.Rewards;

public class ShopButtonAmountDisplay : MonoBehaviour
{
    [SerializeField]
    Text _amount;

    // Use this for initialization
    void Start()
    {
        var item = GetComponent<SIS.IAPItem>();
        var shopItemProductId = item.productId;
        // A null or empty product id skips the lookup and leaves the label's existing text.
        if (!string.IsNullOrEmpty(shopItemProductId))
        {
            _amount.text = GSShopConfig.Instance.GetRow(shopItemProductId)._Amount.ToStringWithThousandSeperator();
        }
    }
}
