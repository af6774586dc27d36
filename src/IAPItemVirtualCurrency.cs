/*
 * Shop item priced in coins. Its price text switches to a warning color whenever the player has
 * fewer coins than the virtual price, rechecked on enable, on init and on every coin change.
 * Buying first maps the product id to either a box type or a formatted description, then opens a
 * reward box preview for box items or a buy popup for the rest.
 */
using SIS;
using _WildCity;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using _WildCity.Rewards;
using Google2u;

/// <summary>
/// Virtual currency item.
/// </summary>
public class IAPItemVirtualCurrency : SIS.IAPItem
{

	private string _text;
	[SerializeField] private bool _isBox;
	private GSBoxConfig.rowIds _boxType;

	private Color _originalColor;

	[SerializeField] private Color _notEnoughCoinsColor = Color.red;

	private void Awake()
	{
		// Keeps the designer-set price color so it can be restored once the player has enough
		// coins.
		_originalColor = price [0].color;
		PlayerInventory.CoinsAmountChanged += UpdatePriceColor;
	}

	public override void Purchase ()
	{
		SetText ();
	    // For box items SetText never sets _text; only this non-box path reads it.
	    if (!_isBox)
	    {
			string buttonText = SmartLocalization.LanguageManager.Instance.GetTextValue ("Menu.Button.Buy");
			THUtils.Singleton<BuyItemPopup>.Instance.Show (buttonText, _text, this.productId);
		}
		else
		{
			var box = RewardBoxFactory.CreateGenericRewardBox(_boxType.ToString());
			(THUtils.Singleton<RewardBoxPopup>.Instance).Show(box,-1,productId,false,false);
		}

		if (buyTrigger)
		{
			ConfirmPurchase(false);
		}
	}

    public override void Init(IAPObject obj)
    {
		base.Init(obj);
		UpdatePriceColor();
    }

    void OnEnable()
	{
		UpdatePriceColor();
	}

	private void UpdatePriceColor()
	{
		// Removing first keeps the Loaded handler from stacking up; if data still isn't loaded it
		// is added back, so it runs once when loading ends.
		PlayerInventory.Loaded -= UpdatePriceColor;
		// Unity's overloaded equality reports a destroyed component as null, so the coin event
		// handler is removed and stops firing on a dead object.
		if (this == null)
		{
			PlayerInventory.CoinsAmountChanged -= UpdatePriceColor;
			return;
		}

		if (PlayerInventory.HasLoaded)
		{
			// e.g. 80 coins against a price of 100 shows the warning color.
			if (PlayerInventory.Coins >= virtualPrice)
				price [0].color = _originalColor;
			else
				price [0].color = _notEnoughCoinsColor;
		}
		else
			PlayerInventory.Loaded += UpdatePriceColor;
	}

	private void SetText()
	{
		switch (productId)  
		{				  
			case "bigRewardBox":
				_boxType = GSBoxConfig.rowIds.Big;
				break;
			case "giantRewardBox":
				_boxType = GSBoxConfig.rowIds.Giant;
				break;
			case "ultraRewardBox":
				_boxType = GSBoxConfig.rowIds.Ultra;
				break;
			case "smallLifePack":
				// Life pack descriptions fill their placeholder with the amount from the shop
				// config row that has the same product id.
				_text = string.Format (LanguageManager.Instance.GetTextValue ("SIS." + productId + ".description" ), GSShopConfig.Instance.GetRow(productId)._Amount);
				break;
			case "mediumLifePack":
				_text = string.Format (LanguageManager.Instance.GetTextValue ("SIS." + productId + ".description" ), GSShopConfig.Instance.GetRow(productId)._Amount);
				break;
			case "hugeLifePack":
				_text = string.Format (LanguageManager.Instance.GetTextValue ("SIS." + productId + ".description" ), GSShopConfig.Instance.GetRow(productId)._Amount);
				break;
		}
	}


}
