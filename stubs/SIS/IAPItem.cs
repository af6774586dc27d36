// Stand-in for SIS.IAPItem (Simple IAP System, not here): a shop entry for one product: shows its price (coins for a
// virtual product, the price string for a real-money one) and buys it through IAPManager.
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace SIS
{
    public class IAPItem : MonoBehaviour
    {
        public string productId;
        public Text[] price = new Text[0];
        // Optional confirmation step: the object covering the buy button, hidden by the first click
        // (ConfirmPurchase(true)) and shown again after the purchase.
        public GameObject buyTrigger;

        // The product's first virtual price (0 for a real-money product).
        public int virtualPrice { get; private set; }

        public virtual void Init(IAPObject obj)
        {
            productId = obj.id;
            virtualPrice = obj.virtualPrice.Count > 0 ? obj.virtualPrice[0].amount : 0;
            if (obj.type == IAPType.Virtual)
            {
                for (int i = 0; i < price.Length && i < obj.virtualPrice.Count; i++)
                    price[i].text = obj.virtualPrice[i].amount.ToString();
            }
            else if (price.Length > 0)
            {
                price[0].text = obj.realPrice;
            }
        }

        public void Init(Product product)
        {
            if (price.Length > 0) price[0].text = product.metadata.localizedPriceString;
        }

        public virtual void Purchase()
        {
            if (buyTrigger) ConfirmPurchase(false);
            IAPManager.PurchaseProduct(productId);
        }

        public void ConfirmPurchase(bool selected)
        {
            buyTrigger.SetActive(!selected);
        }
    }
}
