/*
 * Runs the revive offer shown after the player dies. Show sends early deaths straight to results,
 * and otherwise starts a countdown coroutine that freezes game time and draws level progress and
 * the next-chest marker. Continue spends lives if the player owns enough; if not, it picks a life
 * pack to buy with coins, and BuyLifesCoins in turn offers a coin pack for money when coins fall
 * short. The purchase callbacks LifesBought and CoinsBought finish that chain, guarded by waiting
 * flags that Cancel clears. Each revive raises the lives cost of the next one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using _WildCity;
using _WildCity.Map;
using _WildCity.Menu;
using _WildCity.Rewards;
using CloudOnce;
using GameAnalyticsSDK;
using Google2u;
using SIS;
using THUtils;

public class ContinueMenu : MenuBase<ContinueMenu> {

    [SerializeField] private float _continueTime;
    [SerializeField] private Image _clockImage;

    [SerializeField] private Image _distanceBar;
    [SerializeField] private LayoutElement _distanceBarParent;

    [SerializeField] private RectTransform _distanceBarChest;
    [SerializeField] private RectTransform _distanceBarPlayer;

    [SerializeField] private Button[] _skipButtons;
    [SerializeField] private Button _continueButton;
    [SerializeField] private Text _lifeCostText;

    [SerializeField] private GameObject _continuePanel;
    [SerializeField] private GameObject _useCoinsPanel;
    [SerializeField] private GameObject _useMoneyPanel;

    [SerializeField] private Button _buyLifesCoinsButton, _buyLifesMoneyButton;
    [SerializeField] private Text _coinsCostText;
    [SerializeField] private Text _totalCoins;
    [SerializeField] private Text _coinsAmountBuyText;
    [SerializeField] private Text _moneyCostText;
    [SerializeField] private Text _plusLifesAmount;

    [SerializeField] private Image _moneyPackImage;
    [SerializeField] private Button _closeButton;

    [SerializeField] private Text _lifePackTitle, _coinPackTitle;

    /// <summary>
    /// _try is the lives cost of the next revive. It starts at 1 and carries over between shows on
    /// this instance; _tries is only reset in Start.
    /// </summary>
    private int _try = 1, _tries, coinCount, diamondCount;
    private bool _isTutorial;
    /// <summary>
    /// Unscaled time at Show; Cancel uses it to ignore skip presses in the first second.
    /// </summary>
    private float _showTime;
    /// <summary>
    /// Set when the player continues or the offer is cancelled; the countdown polls it so it can
    /// stop.
    /// </summary>
    private bool _continued;
    private Animator _animator;
    private int _amount;
    private GSShopConfig.rowIds _coinPackId;
    private int _cost;
    private GSShopConfig.rowIds _lifePackId;
    /// <summary>
    /// The waiting flags make the purchase callbacks act only on purchases this menu started; the
    /// countdown polls _closeClicked.
    /// </summary>
    private bool _waitingForLifes, _waitingForCoins, _closeClicked;

    protected override void Awake() {
        base.Awake();
        _animator = GetComponentInChildren<Animator>();
    }

    void Start() {
        _tries = 0;
        _continueButton.onClick.AddListener(Continue);
        foreach (var skipButton in _skipButtons) {
            skipButton.onClick.AddListener(Cancel);
        }

        _buyLifesCoinsButton.onClick.AddListener(BuyLifesCoins);
        _buyLifesMoneyButton.onClick.AddListener(BuyLifesMoney);

        _closeButton.onClick.AddListener(OnCloseClick);
    }

    private void OnCloseClick() {
        _closeClicked = true;
    }

    private void BuyLifesCoins() {
        // When coins fall short, the coins panel is swapped for the money panel and a coin pack is
        // offered instead.
        if (PlayerInventory.Coins < _cost) {
            _useCoinsPanel.SetActive(false);
            _useMoneyPanel.SetActive(true);
            _animator.SetTrigger("show");
            // If no pack covers the cost, ChooseGoldpack leaves _coinPackId and _amount unchanged,
            // so they keep an earlier choice or their defaults.
            ChooseGoldpack(_cost);
            _coinsAmountBuyText.text = _amount.ToStringWithThousandSeperator();
            string coinText = "SIS." + _coinPackId + ".title";
            _coinPackTitle.text = LanguageManager.Instance.GetTextValue(coinText).Replace("\\n", Environment.NewLine);
            UnityEngine.Purchasing.Product prod = null;
            // The store's localized price is used once the controller has loaded the product;
            // otherwise the configured realPrice from the IAP object is shown.
            if (IAPManager.controller != null && IAPManager.controller.products != null)
                prod = IAPManager.controller.products.WithID(_coinPackId.ToString());

            if (prod != null) {
                _moneyCostText.text = prod.metadata.localizedPriceString.Replace("\u00A0", " ");
            }
            else {
                IAPObject iapObject = IAPManager.GetIAPObject(_coinPackId.ToString());
                _moneyCostText.text = iapObject.realPrice;
            }
        }
        else {
            // Coins suffice, so the life pack is bought directly, and LifesBought completes the
            // revive when the purchase reports back.
            _waitingForLifes = true;
            IAPManager.PurchaseProduct(_lifePackId.ToString());
        }
    }

    private void BuyLifesMoney() {
        // After this money purchase, CoinsBought continues by buying the life pack with the new
        // coins.
        _waitingForCoins = true;
        IAPManager.PurchaseProduct(_coinPackId.ToString());
    }

    private void IncreaseTry() {
        // Cost growth stops at the huge pack's life count, which keeps Lives plus that pack at or
        // above _try. For example, with a huge pack of 10, successive revives cost 1, 2, … 10, 10.
        if (_try < GSShopConfig.Instance.GetRow(GSShopConfig.rowIds.hugeLifePack)._Amount) {
            _try++;
        }
    }

    public void Show(int coinCount, int diamondCount) {
        _continued = false;
        _closeClicked = false;
        this.coinCount = coinCount;
        this.diamondCount = diamondCount;
        _lifeCostText.text = _try + "x";
        // No offer appears when no level has been reached while level 0 is played, or when the
        // player died within 10 units of the start.
        if ((CloudVariables.LevelReached == -1 && MapManager.Instance.Parameters.LevelNumber == 0) ||
            Player.Instance.LogicalPosition < 10) {
            ResultsMenu.Instance.Show(false, coinCount, diamondCount, true);
            return;
        }

        MapManager.Instance.StartCoroutine(DoContinueScreen(false));

        // Recorded after the coroutine starts, but the coroutine's first real-time second of
        // waiting happens later.
        _showTime = Time.unscaledTime;
    }

    private void Continue() {
        _continued = true;
        // With enough lives the game resumes, the spend is tracked and lives are deducted before
        // the cost is raised.
        if (PlayerInventory.Lifes >= _try) {
            Time.timeScale = 1;

            GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "Lifes", _try, "Revive", "Revive");
            Dictionary<string, string> eventData = new Dictionary<string, string>();
            eventData.Add("currency", "lives");
            eventData.Add("amount", (-_try).ToString());
            eventData.Add("source", "ingame");
            eventData.Add("id", "continue");
            TrackingHandler.TrackEvent("currency", eventData);
            PlayerInventory.UseLifes(_try);

            // The cost rises only after the lives are spent, so this revive is charged at the old
            // cost.
            IncreaseTry();

            Player.Instance.Revive();
            ResultsMenu.Instance.Hide();

            ChangeCanvasState(false);
        }
        else {
            // This is the fallback when no pack covers the shortfall. Packs are checked from mini
            // to huge, and the first whose amount plus owned lives reaches _try wins. For example,
            // with 1 life, _try 3, a mini pack of 1 and a very small pack of 3: 1 + 1 < 3 but 1 +
            // 3 ≥ 3, so very small is chosen.
            _lifePackId = GSShopConfig.rowIds.smallLifePack;

            if (PlayerInventory.Lifes + GSShopConfig.Instance.GetRow(GSShopConfig.rowIds.miniLifePack)._Amount >= _try) {
                _lifePackId = GSShopConfig.rowIds.miniLifePack;
            }
            else if (PlayerInventory.Lifes + GSShopConfig.Instance.GetRow(GSShopConfig.rowIds.verySmallLifePack)._Amount >= _try) {
                _lifePackId = GSShopConfig.rowIds.verySmallLifePack;
            }
            else if (PlayerInventory.Lifes + GSShopConfig.Instance.GetRow(GSShopConfig.rowIds.smallLifePack)._Amount >= _try) {
                _lifePackId = GSShopConfig.rowIds.smallLifePack;
            }
            else if (PlayerInventory.Lifes + GSShopConfig.Instance.GetRow(GSShopConfig.rowIds.mediumLifePack)._Amount >= _try) {
                _lifePackId = GSShopConfig.rowIds.mediumLifePack;
            }
            else if (PlayerInventory.Lifes + GSShopConfig.Instance.GetRow(GSShopConfig.rowIds.hugeLifePack)._Amount >= _try) {
                _lifePackId = GSShopConfig.rowIds.hugeLifePack;
            }

            // The coin price comes from the pack's first virtual price entry.
            _cost = IAPManager.GetIAPObject(_lifePackId.ToString()).virtualPrice[0].amount;
            _continuePanel.SetActive(false);
            _coinsCostText.text = _cost.ToStringWithThousandSeperator();
            _totalCoins.text = PlayerInventory.Coins.ToString();
            _plusLifesAmount.text = "+" + GSShopConfig.Instance.GetRow(_lifePackId)._Amount;

            string lifeText = "SIS." + _lifePackId + ".title";
            _lifePackTitle.text = LanguageManager.Instance.GetTextValue(lifeText).Replace("\\n", Environment.NewLine);
            _useCoinsPanel.SetActive(true);
            _animator.SetTrigger("show");
        }
    }

    private void Cancel() {
        // Skip presses within one second of Show are ignored, as is every press during the
        // tutorial.
        if (Time.unscaledTime < _showTime + 1) {
            return;
        }

        if (_isTutorial) {
            return;
        }

        _waitingForCoins = false;
        _waitingForLifes = false;
        StopAllCoroutines();
        _continued = true;
        ResultsMenu.Instance.Show(false, coinCount, diamondCount, false);
        ChangeCanvasState(false);
    }

    /// <summary>
    /// Waits one real second unless in the tutorial, then sets timeScale to 0. From then on the
    /// clock must advance with unscaled time.
    /// </summary>
    private IEnumerator DoContinueScreen(bool isTutorial) {
        Debug.Log("Continue screen isTutorial" + isTutorial);
        if (!isTutorial) {
            yield return new WaitForSecondsRealtime(1);
        }

        _isTutorial = isTutorial;

        Time.timeScale = 0;

        ChangeCanvasState(true);
        _animator.SetTrigger("show");
        _continuePanel.SetActive(true);
        _useCoinsPanel.SetActive(false);
        _useMoneyPanel.SetActive(false);

        float time = 0f;

        // The fill is the fraction of the level covered. For example, position 300 of length 1000
        // gives 0.3, which places the player marker at 30% of the bar's preferred width.
        float fillAmount = (float)Player.Instance.LogicalPosition / MapManager.Instance.LevelLength;
        _distanceBar.fillAmount = fillAmount;
        float playerPos = _distanceBarParent.preferredWidth * fillAmount;
        _distanceBarPlayer.anchoredPosition = new Vector2(playerPos, 0);
        int distance = PerDistanceBoxes.DistanceToNextBox();
        float factor = (Player.Instance.LogicalPosition + (float)distance) / MapManager.Instance.LevelLength;
        // The chest marker appears only if the next box lies within the level length.
        if (factor <= 1) {
            _distanceBarChest.gameObject.SetActive(true);
            float chestPos = _distanceBarParent.preferredWidth * factor;
            _distanceBarChest.anchoredPosition = new Vector2(chestPos, 0);
        }
        else {
            _distanceBarChest.gameObject.SetActive(false);
        }

        while (time < _continueTime) {
            if (_isTutorial) {
                // In the tutorial the clock stops at half, so the countdown never expires and only
                // continue or close can end it.
                if ((time / _continueTime) < 0.5f) { // Endless ticking.
                    time += Time.unscaledDeltaTime;
                }
            }
            else {
                time += Time.unscaledDeltaTime;
            }

            _clockImage.fillAmount = time / _continueTime;

            // Checked after the clock updates, so a continue ends the loop without calling Cancel.
            if (_continued) {
                yield break;
            }

            if (_closeClicked) {
                Cancel();
                yield break;
            }

            yield return null;
        }

        // One more frame passes before timing out, so a Continue pressed on the last frame is seen
        // before Cancel runs.
        yield return null;
        if (!_continued) {
            Cancel();
        }
    }

    private void ChooseGoldpack(int cost) {
        // Packs are checked from huge down to small and later matches overwrite earlier ones. The
        // result is small if it covers the cost, else medium, else huge.
        CheckSpecificGoldPack(cost, GSShopConfig.rowIds.coinpack_huge);
        CheckSpecificGoldPack(cost, GSShopConfig.rowIds.coinpack_medium);
        CheckSpecificGoldPack(cost, GSShopConfig.rowIds.coinpack_small);
    }

    private void CheckSpecificGoldPack(int cost, GSShopConfig.rowIds inRowId) {
        if (PlayerInventory.Coins + GSShopConfig.Instance.GetRow(inRowId)._Amount >= cost) {
            _coinPackId = inRowId;
            _amount = GSShopConfig.Instance.GetRow(inRowId)._Amount;
        }
    }

    public void LifesBought() {
        if (!_waitingForLifes) {
            return;
        }

        _waitingForLifes = false;
        // The lives for the revive are deducted after the purchase has supplied them.
        PlayerInventory.UseLifes(_try);
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "Lifes", _try, "Revive", "Revive");
        Dictionary<string, string> eventData = new Dictionary<string, string>();
        eventData.Add("currency", "lives");
        eventData.Add("amount", (-_try).ToString());
        eventData.Add("source", "ingame");
        eventData.Add("id", "continue");
        TrackingHandler.TrackEvent("currency", eventData);
        Time.timeScale = 1;
        IncreaseTry();
        Player.Instance.Revive();
        ResultsMenu.Instance.Hide();
        ChangeCanvasState(false);
    }

    public void CoinsBought() {
        if (!_waitingForCoins) {
            return;
        }

        _waitingForCoins = false;
        // Set before the delayed purchase so LifesBought accepts its result.
        _waitingForLifes = true;

        // The life pack purchase goes through DelayExec with zero delay instead of being started
        // inside this callback.
        this.DelayExec(0f, () => {
            IAPManager.PurchaseProduct(_lifePackId.ToString());
        });
    }
}
