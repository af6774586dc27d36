/*
 * Shows a reward box's contents one entry at a time, in front of a 3D box model that its own
 * camera renders. ShowContent spawns the model for the box type and builds a queue of entries:
 * gold, then lives, then one entry per distinct animal and powerup with duplicates summed. It then
 * starts the DoUpdate coroutine. DoUpdate takes each entry, resets the panels, fills in the texts
 * and plays a DOTween sequence that starts with DoBoxOpenAnimation and counts the totals up. Any
 * key or mouse press skips to the end of the animation, and a second press moves on. When the
 * queue is empty, CloseClick hides everything, calls the close callback and destroys the model.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using UnityEngine.EventSystems;
using UnityQuery;
using THUtils;
using _WildCity.Data;

public class RewardBoxOpenDisplay : THUtils.Singleton<RewardBoxOpenDisplay>
{
	#region FIELDS

	/// <summary>
	/// Seconds from the first open until _boxParticles turn on. DoBoxOpenAnimation also pads the
	/// first sequence by this amount, so the first item appears together with the particles.
	/// </summary>
	[SerializeField] private float _boxParticleActivationDelay = 0.7f;

	[SerializeField] private Text _itemsRemainingText = null;
	[SerializeField] private Text _nameText = null;
	[SerializeField] private Text _amountText = null;

	[SerializeField] private GameObject _goldParent = null;
	[SerializeField] private GameObject _lifeParent = null;
	[SerializeField] private GameObject _itemParent = null;

	[SerializeField] private GameObject _unlockedRibbonSmall = null;
	[SerializeField] private GameObject _legendaryShine = null;
	[SerializeField] private GameObject _legendaryParticles = null;

	[SerializeField] private Text _totalGoldText = null;
	[SerializeField] private Text _totalLifesText = null;

	[SerializeField] private Text _rarityText = null;
	[SerializeField] private Text _itemLevelText = null;
	[SerializeField] private Text _itemCurrentTotalAmountText = null;
	[SerializeField] private Slider _itemUpgradeSlider = null;
	[SerializeField] private CanvasGroup _rightSideCanvasGroup = null;

	[SerializeField] private CanvasGroup _titleRibbon = null;
	[SerializeField] private Text _titleText = null;

	[SerializeField] private CanvasGroup _upgradeAvailableCanvasGroup = null;
	[SerializeField] private Text _infoText = null;

	[SerializeField] private Transform _boxModelParent = null;
	[SerializeField] private GameObject _boxCamera = null;
	[SerializeField] private RuntimeAnimatorController _boxAnimatorController = null;
	[SerializeField] private GameObject _boxParticles = null;
	[SerializeField] private Animator _itemAppearAnimator = null;

	[SerializeField] private GameObject _goldImageParent = null;
	[SerializeField] private GameObject _livesImageParent = null;
	[SerializeField] private GameObject _itemImageParent = null;

	[SerializeField] private Image _itemImage = null;
	[SerializeField] private CanvasGroup _itemImageGroup = null;

	[SerializeField] private GameObject[] _upgradeObjects = null;
	[SerializeField] private GameObject _upgradeArrowYellow = null;

	[SerializeField] private AudioClip _boxOpenSound = null;
	[SerializeField] private AudioClip _boxNextItemSound = null;

	[SerializeField] private Animator _shineAnimator = null;

	/// <summary>
	/// Set by ShowContent and invoked directly by CloseClick, so the onClose passed in must not be
	/// null.
	/// </summary>
	private System.Action _onClose = null;
	/// <summary>
	/// Queue of entries still to show; DoUpdate removes them from the front.
	/// </summary>
	private List<ItemHolder> _items = null;

	private Transform _spawnedChestModel = null;
	private Transform _boxModelInstance = null;
	private Animator _boxAnimator = null;
	/// <summary>
	/// Cleared by each ShowContent and set by the first DoBoxOpenAnimation call, so only the first
	/// entry of a box gets the open sound and particles.
	/// </summary>
	private bool _particlesActivated = false;

	private BoxModelSettings _boxModelSettings = null;
	private AudioManager _audioManager = null;
	#endregion

	#region UNITY

	protected override void Awake ()
	{
		base.Awake ();
		_boxModelSettings = ScriptableSingleton<BoxModelSettings>.Instance;
		_audioManager = Singleton<AudioManager>.Instance;

		// Activates the content child but deactivates the root, so the panel starts hidden yet
		// appears complete as soon as ShowContent activates the root.
		this.transform.GetChild (0).gameObject.SetActive (true);
		this.gameObject.SetActive (false);
		_boxCamera.SetActive (false);
	}
	#endregion

	#region PUBLIC FUNCTIONS

	public void ShowContent(_WildCity.Rewards.RewardBox box, System.Action onClose)
	{
		NotificationsManager.Instance.Hide (true);
		_boxParticles.SetActive (false);

		_boxCamera.SetActive (true);
		// The model is chosen by box type and given an identity local transform under
		// _boxModelParent, so it sits at the parent's origin.
		_boxModelInstance = _boxModelSettings.InstantiateModel (box.BoxType);
		_boxModelInstance.SetParent (_boxModelParent);
		_boxModelInstance.localScale = Vector3.one;
		_boxModelInstance.localPosition = Vector3.zero;
		_boxModelInstance.localRotation = Quaternion.identity;

		_boxAnimator = _boxModelInstance.GetComponent<Animator> ();
		// The model's own controller is swapped for _boxAnimatorController, which
		// DoBoxOpenAnimation drives with its "open" trigger.
		_boxAnimator.runtimeAnimatorController = _boxAnimatorController;
		UnityUtils.SetLayer (_boxModelInstance.gameObject, "Reward_Box_Cam", true);

		_particlesActivated = false;

		_onClose = onClose;

		// Must come before StartCoroutine, because Unity refuses to start a coroutine on an
		// inactive GameObject.
		this.gameObject.SetActive (true);

		// Display order is gold, then lives, then animals in order of first appearance, then
		// powerups.
		_items = new List<ItemHolder>();

		if (box.Coins > 0)
		{
			_items.Add(new ItemHolder() { Type = ItemType.Gold, Amount = box.Coins });
		}
		if(box.Lives > 0)
		{
			_items.Add (new ItemHolder () { Type = ItemType.Lives, Amount = box.Lives });
		}

		Dictionary<AnimalType, ItemHolder> animals = new Dictionary<AnimalType, ItemHolder>();
		Dictionary<PowerupType, ItemHolder> powerups = new Dictionary<PowerupType, ItemHolder>();

		if(box.Animals.Count > 0)
		{
			// Duplicates share one holder through the dictionary. For example, Animals [A, B, A]
			// queues A with Amount 2 and B with Amount 1, because the holder in _items is the same
			// object whose Amount keeps rising.
			foreach(AnimalType a in box.Animals)
			{
				if(!animals.ContainsKey(a))
				{
					ItemHolder holder = new ItemHolder ();
					holder.Type = ItemType.Animal;
					holder.AnimalType = a;
					holder.Icon = ScriptableSingleton<AnimalPrefabSettings>.Instance.GetRewardboxSprite (a);
					animals.Add (a, holder);
					_items.Add (holder);
				}
				animals [a].Amount ++;
			}
		}
		if(box.Powerups.Count > 0)
		{
			foreach(PowerupType p in box.Powerups)
			{
				if(!powerups.ContainsKey(p))
				{
					ItemHolder holder = new ItemHolder ();
					holder.Type = ItemType.Powerup;
					holder.PowerupType = p;
					holder.Icon = ScriptableSingleton<PowerupSettings>.Instance.GetSprite (p);
					powerups.Add (p, holder);
					_items.Add (holder);
				}
				powerups [p].Amount ++;
			}
		}
		StartCoroutine(DoUpdate());
	}
	#endregion

	#region PRIVATE FUNCTIONS

	/// <summary>
	/// Turns every object in _upgradeObjects on or off together. It is the opposite of the yellow
	/// arrow in each place it is called.
	/// </summary>
	public void EnableUpgradeObjects(bool enable)
	{
		for(int i=0; i<_upgradeObjects.Length; i++)
		{
			_upgradeObjects [i].SetActive (enable);
		}
	}

	private enum ItemType
	{
		Gold,
		Lives,
		Animal,
		Powerup
	}

	/// <summary>
	/// AnimalType and PowerupType only mean something for the matching Type. Icon is only set for
	/// animals and powerups.
	/// </summary>
	private class ItemHolder
	{
		public ItemType Type;
		public int Amount;
		public AnimalType AnimalType;
		public PowerupType PowerupType;
		public Sprite Icon;
	}

	IEnumerator DoUpdate()
	{
		// Fade length and gap between fades, in seconds. The count-up tweens run for twice the
		// fade length.
		float boxAnimationDuration = 0.2f;
		float delayBetweenAnimations = 0.1f;

		while(_items.Count > 0)
		{
			ItemHolder item = _items[0];
			_items.RemoveAt(0);

			// Every panel, badge and ribbon is switched off first, because the previous entry may
			// have left any of them on.
			_goldParent.SetActive (false);
			_lifeParent.SetActive (false);
			_itemParent.SetActive (false);

			_livesImageParent.SetActive (false);
			_goldImageParent.SetActive (false);
			_itemImageParent.SetActive (false);

			_rarityText.gameObject.SetActive (false);

			_legendaryShine.SetActive (false);
			_legendaryParticles.GetComponent<ParticleSystem> ().Stop ();
			_legendaryParticles.SetActive (false);

			_unlockedRibbonSmall.gameObject.SetActive (false);

			// Shows the count after removal. With three entries the first shows "2", and the last
			// entry hides the counter entirely.
			_itemsRemainingText.text = _items.Count.ToString ();

			_itemsRemainingText.transform.parent.gameObject.SetActive (_items.Count > 0);

			_titleRibbon.alpha = 0;
			_upgradeAvailableCanvasGroup.alpha = 0;

			switch(item.Type)
			{
			case ItemType.Gold:

				_goldParent.SetActive (true);
				_goldImageParent.SetActive (true);

				_rightSideCanvasGroup.alpha = 0;
				_nameText.text = LanguageManager.Instance.GetTextValue ("Menu.Label.Gold");
				_amountText.text = "+" + UnityUtils.ToStringWithThousandSeperator(item.Amount);

				_amountText.color = _amountText.color.WithAlpha (0);
				_itemImageGroup.alpha = 0;

				_totalGoldText.text = UnityUtils.ToStringWithThousandSeperator(PlayerInventory.Coins);

				yield return null;

				Sequence sequence = DOTween.Sequence ();
				DoBoxOpenAnimation (sequence);
				sequence.Append (_itemImageGroup.DOFade (1, boxAnimationDuration));
				sequence.AppendInterval (delayBetweenAnimations);
				sequence.Append (_rightSideCanvasGroup.DOFade (1, boxAnimationDuration));
				sequence.AppendInterval (delayBetweenAnimations);
				sequence.Append (_amountText.DOFade (1, boxAnimationDuration));
				sequence.AppendInterval (delayBetweenAnimations);

				// Counts from 0 to item.Amount over 0.4 s and shows PlayerInventory.Coins plus the
				// count. For example, 1000 coins and a 250 reward ends at "1,250" if the separator
				// is a comma.
				int amount = 0;
				sequence.Append (DOTween.To (() => amount, x => {
					amount = x;
					_totalGoldText.text = UnityUtils.ToStringWithThousandSeperator(PlayerInventory.Coins + amount);
				}, item.Amount, boxAnimationDuration*2));

				// Complete jumps the sequence to its end state. Input.anyKeyDown is only true on
				// the frame of a press, so after the yield the next loop waits for a fresh press
				// before moving to the next entry.
				while(sequence.IsPlaying())
				{
					if(Input.anyKeyDown)
					{
						sequence.Complete();
					}
					yield return null;
				}
				while(!Input.anyKeyDown)
				{
					yield return null;
				}

				break;
			case ItemType.Lives:

				_livesImageParent.SetActive (true);
				_lifeParent.SetActive (true);

				_rightSideCanvasGroup.alpha = 0;
				_nameText.text = LanguageManager.Instance.GetTextValue ("Menu.Label.Lifes");
				// Unlike gold, lives amounts are shown without a thousands separator.
				_amountText.text = "+" + item.Amount;
				_amountText.color = _amountText.color.WithAlpha (0);
				_itemImageGroup.alpha = 0;

				_totalLifesText.text = PlayerInventory.Lifes.ToString();

				yield return null;

				sequence = DOTween.Sequence ();
				DoBoxOpenAnimation (sequence);
				sequence.Append (_itemImageGroup.DOFade (1, boxAnimationDuration));
				sequence.AppendInterval (delayBetweenAnimations);
				sequence.Append (_rightSideCanvasGroup.DOFade (1, boxAnimationDuration));
				sequence.AppendInterval (delayBetweenAnimations);
				sequence.Append (_amountText.DOFade (1, boxAnimationDuration));
				sequence.AppendInterval (delayBetweenAnimations);

				// Reuses the gold case's amount variable; only the totals text it writes to
				// differs.
				amount = 0;
				sequence.Append (DOTween.To (() => amount, x => {
					amount = x; 
					_totalLifesText.text = (PlayerInventory.Lifes + amount).ToString();
				}, item.Amount, boxAnimationDuration*2));

				while(sequence.IsPlaying())
				{
					if(Input.anyKeyDown)
					{
						sequence.Complete();
					}
					yield return null;
				}
				while(!Input.anyKeyDown)
				{
					yield return null;
				}

				break;
			case ItemType.Animal:
			case ItemType.Powerup:

				_itemParent.SetActive (true);

				_rightSideCanvasGroup.alpha = 0;
				_nameText.text = item.Type == ItemType.Animal ? LanguageManager.Instance.GetTextValue ("Animal.Name." + item.AnimalType) : LanguageManager.Instance.GetTextValue ("Powerup.Name." + item.PowerupType);
				_amountText.text = item.Amount + "x";
				_amountText.color = _amountText.color.WithAlpha (0);
				_itemImageGroup.alpha = 0;

				var itemLevelInfo = item.Type == ItemType.Animal ? PlayerInventory.GetAnimalInfo (item.AnimalType) : PlayerInventory.GetPowerupInfo (item.PowerupType);
				int itemLevel = itemLevelInfo.Level;
				// Level 0 is looked up as level 1 in the cards-required tables, so the index used
				// is at least 1.
				if(itemLevel == 0)
				{
					itemLevel = 1;
				}

				float itemAmount = 0;
				int cardsRequiredForLevelup = item.Type == ItemType.Animal ? PlayerInventory.LevelUpCardsRequiredAnimals [itemLevel] : PlayerInventory.LevelUpCardsRequiredPowerups [itemLevel];

				_itemCurrentTotalAmountText.text = itemLevelInfo.Amount + " / " + cardsRequiredForLevelup;
				_itemUpgradeSlider.maxValue = cardsRequiredForLevelup;
				// The slider is clamped to the requirement, while the text shows the raw count.
				// For example, 12 owned of 10 shows "12 / 10" with a full bar.
				_itemUpgradeSlider.value = Mathf.Min(itemLevelInfo.Amount, cardsRequiredForLevelup);

				_itemLevelText.text = itemLevel.ToString();

				_upgradeArrowYellow.gameObject.SetActive(itemLevelInfo.Amount < cardsRequiredForLevelup);
				EnableUpgradeObjects(itemLevelInfo.Amount >= cardsRequiredForLevelup);

				_infoText.text = string.Empty;

				_itemImageParent.SetActive (true);

				_itemImage.sprite = item.Icon;

				string rarity = string.Empty;
				if(item.Type == ItemType.Powerup)
				{
					// Rarity comes from the config row keyed by the enum name, and the same string
					// also builds the localization key and picks the colour.
					rarity = Google2u.GSPowerupConfig.Instance.GetRow(item.PowerupType.ToString())._Rarity;
					_infoText.text = LanguageManager.Instance.GetTextValue("Description.Powerups." + item.PowerupType + ".Xtend");
				}
				else
				{
					rarity = Google2u.GSAnimalConfig.Instance.GetRow(item.AnimalType.ToString())._Rarity;
					_infoText.text = LanguageManager.Instance.GetTextValue ("Animal.Info." + item.AnimalType);
				}


				_rarityText.text = LanguageManager.Instance.GetTextValue ("Menu.Label." + rarity);
				_rarityText.color = PlayerInventory.GetRarityColor(rarity);
				_rarityText.gameObject.SetActive (true);
				// Only these two rarity strings get the shine and particles. Both are switched off
				// again at the top of the next entry.
				if(rarity == "Legendary" || rarity == "Exclusive")
				{
					_legendaryShine.SetActive(true);
					_legendaryParticles.SetActive (true);
					_legendaryParticles.GetComponent<ParticleSystem>().Play();
				}

				yield return null;

				sequence = DOTween.Sequence ();
				DoBoxOpenAnimation (sequence);
				sequence.Append (_itemImageGroup.DOFade (1, boxAnimationDuration));
				sequence.AppendInterval (delayBetweenAnimations);
				sequence.Append (_rightSideCanvasGroup.DOFade (1, boxAnimationDuration));
				sequence.AppendInterval (delayBetweenAnimations);
				sequence.Append (_amountText.DOFade (1, boxAnimationDuration));
				sequence.AppendInterval (delayBetweenAnimations);
			

				// For example, owning 8 of 10 with a reward of 3: the text climbs from 8 / 10 to
				// 11 / 10, the bar stops at 10, and once the total reaches 10 the arrow hides and
				// the upgrade objects show.
				itemAmount = 0;
				sequence.Append (DOTween.To (() => itemAmount, x => {
					itemAmount = x;
					float currentTotal = itemLevelInfo.Amount + itemAmount;
					_itemCurrentTotalAmountText.text = (int)currentTotal + " / " + cardsRequiredForLevelup;
					_itemUpgradeSlider.value = Mathf.Min(currentTotal, cardsRequiredForLevelup);

					_upgradeArrowYellow.gameObject.SetActive(currentTotal < cardsRequiredForLevelup);
					EnableUpgradeObjects(currentTotal >= cardsRequiredForLevelup);
				}, item.Amount, boxAnimationDuration*2));

				// Amount and Level both zero means a first unlock. Insert at time 0 fades the
				// title ribbon in alongside the box opening rather than after the count.
				if(itemLevelInfo.Amount == 0 && itemLevelInfo.Level == 0)
				{
					_unlockedRibbonSmall.gameObject.SetActive(true);
					if(item.Type == ItemType.Powerup)
					{
						_titleText.text = LanguageManager.Instance.GetTextValue("Menu.Label.NewPowerup").ToUpper();
					}
					else
					{
						_titleText.text = LanguageManager.Instance.GetTextValue("Menu.Label.NewAnimal").ToUpper();
					}
					sequence.Insert(0, _titleRibbon.DOFade(1, boxAnimationDuration));
				}
				else if(!itemLevelInfo.IsMaxLevel && itemLevelInfo.Amount + item.Amount >= cardsRequiredForLevelup)
				{
					// Reached only when the item is not at max level and owned plus reward meets
					// the requirement. The info text is then replaced by the upgrade tutorial
					// text.
					_titleText.text = LanguageManager.Instance.GetTextValue("Menu.Label.UpgradeAvailable");
					_infoText.text = item.Type == ItemType.Animal ? LanguageManager.Instance.GetTextValue("Tutorial.AnimalUpgrade") : LanguageManager.Instance.GetTextValue("Tutorial.PowerupUpgrade");
					sequence.Insert(0, _titleRibbon.DOFade(1, boxAnimationDuration));
				}

				// Repeats both ribbon conditions, so in either case the upgrade panel fades in
				// after the count-up finishes.
				if((itemLevelInfo.Amount == 0 && itemLevelInfo.Level == 0) || (!itemLevelInfo.IsMaxLevel && itemLevelInfo.Amount + item.Amount >= cardsRequiredForLevelup))
				{
					sequence.AppendInterval (delayBetweenAnimations);
					sequence.Append (_upgradeAvailableCanvasGroup.DOFade (1, boxAnimationDuration));
				}

				while(sequence.IsPlaying())
				{
					if(Input.anyKeyDown)
					{
						sequence.Complete();
					}
					yield return null;
				}
				while(!Input.anyKeyDown)
				{
					yield return null;
				}
				break;
			}
		}

		// Turns the touch input module back on before closing.
		CustomTouchInputModule.Instance.enabled = true;
		CloseClick ();
	}

	/// <summary>
	/// Appends to the given sequence, so it must run before the item fades are appended, as
	/// DoUpdate does. The first call plays the open sound, schedules the particles with DelayExec
	/// after _boxParticleActivationDelay, and pads by the same delay. Later calls play the
	/// next-item sound and pad by 0.1 s. Either way, the item's "appear" trigger fires after the
	/// padding.
	/// </summary>
	private void DoBoxOpenAnimation(Sequence sequence)
	{
		_boxAnimator.SetTrigger ("open");

		_shineAnimator.SetTrigger ("open");

		if(!_particlesActivated)
		{
			_audioManager.PlayEffect (_boxOpenSound);
			_particlesActivated = true;
			this.DelayExec (_boxParticleActivationDelay, () => _boxParticles.SetActive (true));
			sequence.AppendInterval (_boxParticleActivationDelay);
		}
		else
		{
			_audioManager.PlayEffect (_boxNextItemSound);
			sequence.AppendInterval (0.1f);
		}
		sequence.AppendCallback (() => _itemAppearAnimator.SetTrigger ("appear"));
	}

	/// <summary>
	/// Uses _boxModelInstance and _onClose, so it depends on ShowContent having run. The panel is
	/// hidden before the callback, and the model is destroyed so the next ShowContent spawns a
	/// fresh one.
	/// </summary>
	private void CloseClick()
	{
		this.gameObject.SetActive (false);
		_onClose ();

		_boxCamera.SetActive (false);
		Destroy (_boxModelInstance.gameObject);
	}
	#endregion
}
