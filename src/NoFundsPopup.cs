/*
 * Popup shown when the player lacks coins: it displays the shortfall, can send the player to the
 * shop's gold section, and listens for IAPManager purchase success. A callback given to Show runs
 * once, and only after a coin pack purchase leaves enough coins; it is dropped when the player
 * closes the popup.
 */
using System;
using SIS;
using THUtils;
using UnityEngine;
using UnityEngine.UI;

public class NoFundsPopup : Singleton<NoFundsPopup>
{
    [SerializeField] private GameObject _panel;
    [SerializeField] private Graphic _bg;
    [SerializeField] private Text _missingCoinsText;
    [SerializeField] private Button _shopButton;
    [SerializeField] private Button _closeButton;

    private int _coinsNeeded;
    private Action _onPurchased;

    protected override void Awake()
    {
        base.Awake();

        _shopButton.onClick.AddListener(GoToShop);
        _closeButton.onClick.AddListener(Hide);
        IAPManager.purchaseSucceededEvent += OnPurchaseSucceeded;
    }

    protected override void OnDestroy()
    {
        IAPManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
        base.OnDestroy();
    }

    public bool IsShown()
    {
        return _panel.activeInHierarchy;
    }

    public void Show(int coinsNeeded, Action onPurchased)
    {
        _coinsNeeded = coinsNeeded;
        _onPurchased = onPurchased;
        // The shortfall is clamped at 0: needing 500 with 320 coins shows 180, and with 600 coins
        // shows 0.
        _missingCoinsText.text = Mathf.Max(coinsNeeded - PlayerInventory.Coins, 0).ToStringWithThousandSeperator();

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
        Close();
        _onPurchased = null;
    }

    private void Close()
    {
        _panel.SetActive(false);
        _bg.raycastTarget = false;
    }

    private void GoToShop()
    {
        // Close keeps the stored callback, so a coin pack bought in the shop can still resume the
        // blocked action.
        Close();
        if (Singleton<SlotMachine>.Instance != null)
        {
            Singleton<SlotMachine>.Instance.gameObject.SetActive(false);
        }
        Singleton<MainMenuController>.Instance.GoToTab(MainMenuController.MENU_TAB_SHOP);
        Singleton<ShopScroller>.Instance.ScrollToGold();
    }

    private void OnPurchaseSucceeded(string productId)
    {
        if (_onPurchased == null || !productId.StartsWith("coinpack_") || PlayerInventory.Coins < _coinsNeeded)
        {
            return;
        }

        // The callback is cleared before it runs, so it fires at most once, and a Show called from
        // inside it keeps its new callback.
        Action onPurchased = _onPurchased;
        _onPurchased = null;
        Close();
        onPurchased();
    }
}
