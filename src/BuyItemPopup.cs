using System.Linq;
using SIS;
using THUtils;
using UnityEngine;
using UnityEngine.UI;

public class BuyItemPopup : Singleton<BuyItemPopup>
{
    [SerializeField] private GameObject _panel;
    [SerializeField] private Graphic _bg;
    [SerializeField] private Text _descriptionText;
    [SerializeField] private Text _priceText;
    [SerializeField] private Button _buyButton;
    [SerializeField] private Text _buyButtonText;
    [SerializeField] private Button _closeButton;

    private string _productId;

    protected override void Awake()
    {
        base.Awake();

        _buyButton.onClick.AddListener(() => Buy(_productId));
        _closeButton.onClick.AddListener(Hide);
    }

    public bool IsShown()
    {
        return _panel.activeInHierarchy;
    }

    public void Show(string buttonText, string description, string productId)
    {
        _productId = productId;
        _buyButtonText.text = buttonText;
        _descriptionText.text = description;
        _priceText.text = Price(productId).ToStringWithThousandSeperator();

        _panel.SetActive(true);
        _bg.raycastTarget = true;
        var anim = _panel.GetComponentInChildren<Animator>(true);
        if (anim != null)
        {
            anim.SetTrigger("show");
        }
    }

    public void Hide()
    {
        _panel.SetActive(false);
        _bg.raycastTarget = false;
    }

    private void Buy(string productId)
    {
        int price = Price(productId);
        Hide();
        if (PlayerInventory.Coins < price)
        {
            Singleton<NoFundsPopup>.Instance.Show(price, () => Buy(productId));
            return;
        }

        IAPManager.PurchaseProduct(productId);
        PlayerInventory.UpdateCoins();
    }

    private static int Price(string productId)
    {
        IAPObject product = IAPManager.GetIAPObject(productId);
        return product == null ? 0 : product.virtualPrice.Select(p => p.amount).FirstOrDefault();
    }
}
