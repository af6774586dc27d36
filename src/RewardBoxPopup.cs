/*
 * Popup describing a reward box that came either from an inventory slot or from a shop product. It
 * shows the possible contents and open time, offers start-unlock and open-now for slotted boxes
 * and a buy button for products, and refreshes the timer and open-now price every frame while
 * visible. Purchases go through IAPManager; the pending box and product id are remembered so that
 * only the matching success event opens that box.
 */
using System;
using System.Linq;
using _WildCity.Rewards;
using GameAnalyticsSDK;
using SIS;
using SmartLocalization;
using THUtils;
using UnityEngine;
using UnityEngine.UI;

public class RewardBoxPopup : Singleton<RewardBoxPopup>
{
    [SerializeField] private GameObject _panel;
    [SerializeField] private Graphic _bg;
    [SerializeField] private Image _boxImage;
    [SerializeField] private Text _nameText;
    [SerializeField] private Text _coinsText;
    [SerializeField] private Text _lifesText;
    [SerializeField] private Text _itemsText;
    [SerializeField] private Text _rarityText;
    [SerializeField] private Text _timeText;
    [SerializeField] private Button _startUnlockButton;
    [SerializeField] private Button _openNowButton;
    [SerializeField] private Text _openNowPriceText;
    [SerializeField] private Button _buyButton;
    [SerializeField] private Text _buyPriceText;
    [SerializeField] private Button _closeButton;

    private RewardBox _box;
    /// <summary>
    /// -1 means the box is not in a slot, which hides start-unlock and open-now and skips the
    /// open-now price.
    /// </summary>
    private int _slotIndex = -1;
    private string _productId;

    /// <summary>
    /// Pending purchase; cleared on success or on any failure event.
    /// </summary>
    private RewardBox _purchasedBox;
    private string _purchasedProductId;

    protected override void Awake()
    {
        base.Awake();

        _startUnlockButton.onClick.AddListener(StartUnlock);
        // The lambdas read the fields at click time, so they act on whatever box the latest Show
        // stored.
        _openNowButton.onClick.AddListener(() => OpenNow(_box, _slotIndex));
        _buyButton.onClick.AddListener(() => Buy(_box, _productId));
        _closeButton.onClick.AddListener(Hide);

        IAPManager.purchaseSucceededEvent += OnPurchaseSucceeded;
        IAPManager.purchaseFailedEvent += OnPurchaseFailed;
    }

    protected override void OnDestroy()
    {
        IAPManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
        IAPManager.purchaseFailedEvent -= OnPurchaseFailed;
        base.OnDestroy();
    }

    public bool IsShown()
    {
        return _panel.activeInHierarchy;
    }

    public void Show(RewardBox box, int slotIndex, string iapProductId, bool fromInventory, bool canStartUnlock)
    {
        _box = box;
        _slotIndex = fromInventory ? slotIndex : -1;
        _productId = iapProductId;

        _nameText.text = string.IsNullOrEmpty(box.NameKey) ? string.Empty : LanguageManager.Instance.GetTextValue(box.NameKey);
        _boxImage.sprite = RewardBoxSettings.Instance.GetRewardBoxSprite(box.BoxType);

        RewardBox.PossibleContent content = box.GetPossibleContent();
        _coinsText.text = content.Coins;
        _lifesText.text = content.Lifes;
        _itemsText.text = content.Items;
        _rarityText.text = string.IsNullOrEmpty(content.Rarity) ? string.Empty : LanguageManager.Instance.GetTextValue("Menu.Label." + content.Rarity);
        _rarityText.color = PlayerInventory.GetRarityColor(content.Rarity);

        _startUnlockButton.gameObject.SetActive(_slotIndex >= 0 && canStartUnlock);
        _openNowButton.gameObject.SetActive(_slotIndex >= 0);
        _buyButton.gameObject.SetActive(!string.IsNullOrEmpty(iapProductId));
        if (!string.IsNullOrEmpty(iapProductId))
        {
            _buyPriceText.text = VirtualPrice(iapProductId).ToStringWithThousandSeperator();
        }
        UpdateTime();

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

    private void Update()
    {
        if (_box != null && IsShown())
        {
            UpdateTime();
        }
    }

    private void UpdateTime()
    {
        // While unlocking, the remaining time is shown clamped at 0; otherwise the full open time
        // is shown. Seconds are truncated, so 59.9 shows as 59, and the text is hidden at 0.
        bool unlocking = _box.IsUnlocking && !_box.IsUnlocked;
        float seconds = unlocking ? Mathf.Max(_box.TimeRemaining, 0f) : _box.TotalOpenTime;
        _timeText.gameObject.SetActive(seconds > 0f);
        _timeText.text = TimeSpan.FromSeconds((int)seconds).ToReadable(unlocking, unlocking);

        if (_slotIndex >= 0)
        {
            _openNowPriceText.text = OpenNowPrice(_box).ToStringWithThousandSeperator();
        }
    }

    private void StartUnlock()
    {
        if (_slotIndex < 0)
        {
            return;
        }
        RewardBoxesInventory.Instance.SelectBox(_slotIndex);
        Hide();
    }

    private void OpenNow(RewardBox box, int slotIndex)
    {
        var inventory = RewardBoxesInventory.Instance;
        // The slot must still hold this same box object, so a popup left open after the inventory
        // changed cannot open a different box.
        if (slotIndex < 0 || inventory.RewardBoxes[slotIndex] != box || box.IsEmptyBox)
        {
            return;
        }

        int price = OpenNowPrice(box);
        if (price > 0)
        {
            // UseCoins receives a retry of this same call; when it returns false, this call stops
            // and the popup stays open.
            if (!PlayerInventory.UseCoins(price, () => OpenNow(box, slotIndex)))
            {
                return;
            }
            // The coin sink is reported only after UseCoins succeeds.
            GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "Coins", price, "Box", "OpenNow");
        }

        Hide();
        inventory.OpenBox(true, slotIndex);
    }

    private static int OpenNowPrice(RewardBox box)
    {
        if (box.IsUnlocked)
        {
            return 0;
        }

        // A box that is not yet unlocking is priced as a copy that starts unlocking now, so the
        // quote matches a full open time counted from this moment.
        RewardBox unlocking = box;
        if (!box.IsUnlocking)
        {
            unlocking = new RewardBox
            {
                IsEmptyBox = false,
                BoxType = box.BoxType,
                TotalOpenTime = box.TotalOpenTime,
                IsUnlocking = true,
                BeganOpening = DateTime.UtcNow
            };
        }
        return Mathf.Max(RewardBoxesInventory.Instance.GetBuyOpenPrice(unlocking), 0);
    }

    private void Buy(RewardBox box, string productId)
    {
        int price = VirtualPrice(productId);
        // Too few coins opens NoFundsPopup with a retry of this purchase, which runs after a
        // qualifying coin pack purchase.
        if (PlayerInventory.Coins < price)
        {
            Singleton<NoFundsPopup>.Instance.Show(price, () => Buy(box, productId));
            return;
        }

        _purchasedBox = box;
        _purchasedProductId = productId;
        IAPManager.PurchaseProduct(productId);
    }

    private void OnPurchaseSucceeded(string productId)
    {
        // Success events for other products, or arriving with nothing pending, are ignored.
        if (_purchasedBox == null || productId != _purchasedProductId)
        {
            return;
        }

        // Pending state is cleared before opening, so a repeated event for the product cannot open
        // the box twice.
        RewardBox box = _purchasedBox;
        _purchasedBox = null;
        _purchasedProductId = null;

        PlayerInventory.UpdateCoins();
        Hide();
        RewardBoxesInventory.Instance.OpenBox(box);
    }

    private void OnPurchaseFailed(string error)
    {
        // Any failure clears the pending purchase, whichever product failed.
        _purchasedBox = null;
        _purchasedProductId = null;
    }

    private static int VirtualPrice(string productId)
    {
        IAPObject product = IAPManager.GetIAPObject(productId);
        // The first virtual price amount is used; a missing product or an empty price list gives
        // 0, which lets Buy's coin check pass for any non-negative balance.
        return product == null ? 0 : product.virtualPrice.Select(p => p.amount).FirstOrDefault();
    }
}
