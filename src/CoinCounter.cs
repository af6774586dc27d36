/*
 * Shows a coin total on a UI text, refreshed when the score manager reports a collected coin and
 * when inventory coins change. With _levelOnly set it shows only this level's coins. Otherwise it
 * shows inventory coins plus level coins minus PlayerInventory.MenuCountCoins; for example, 1,000
 * + 50 − 0 shows "1,050".
 */
using UnityEngine;
using UnityEngine.UI;
using THUtils;

public class CoinCounter : MonoBehaviour {

    [SerializeField] private Text _text;
    [SerializeField] private bool _levelOnly;

    void Start() {
        Singleton<ScoreManager>.Instance.CoinCollected += UpdateCoin;
        PlayerInventory.CoinsAmountChanged += PlayerInventoryOnCoinsAmountChanged;
        UpdateCoin();
    }

    public void OnDestroy() {
        PlayerInventory.CoinsAmountChanged -= PlayerInventoryOnCoinsAmountChanged;
    }

    private void PlayerInventoryOnCoinsAmountChanged() {
        UpdateCoin();
    }

    private void UpdateCoin() {
        if (_levelOnly) {
            _text.text = Singleton<ScoreManager>.Instance.CoinCount.ToStringWithThousandSeperator();
        }
        else {
            _text.text = (PlayerInventory.Coins + Singleton<ScoreManager>.Instance.CoinCount - PlayerInventory.MenuCountCoins).ToStringWithThousandSeperator();
        }
    }
}
