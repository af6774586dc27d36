/*
 * Keeps the player's coins, lives, animal cards and powerup cards, with their levels. Coins and
 * lives are read and written directly through DBManager funds. The card and level data lives in an
 * Items object. Load fills that object from base64 JSON in CloudVariables.ItemsInventory, or
 * builds a fresh set. Save writes it back. Load must run before the card and level queries mean
 * anything. Each change raises one of the static events, updates achievements and analytics, and
 * usually ends with Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CloudOnce;
using Google2u;
using SIS;
using THUtils;
using _WildCity;
using _WildCity.Data;
using _WildCity.PowerUp;
using _WildCity.Rewards;
using UnityEngine;
using Random = UnityEngine.Random;

public static class PlayerInventory
{
	public static bool DebugStartWithoutMenu;

	/// <summary>
	/// Holds one level-info entry per animal and powerup type; Load replaces the whole object and
	/// Save serializes it.
	/// </summary>
	private static Items _items = new Items();

	/// <summary>
	/// Backing field for SelectedAnimalType; Load assigns it directly so loading neither saves nor
	/// raises SelectedanimalChanged.
	/// </summary>
	private static AnimalType _selectedAnimalType;

	public static bool HasLoaded { get; private set; }

	public static int Lifes
	{
		get { return DBManager.GetFunds("lifes"); }
	}

	/// <summary>
	/// A zero or negative amount still changes funds, AccountValue and fires LifeAmountChanged;
	/// only positive amounts reach analytics.
	/// </summary>
	public static void AddLifes(int amount, string itemID, bool ingame = false)
	{
		DBManager.IncreaseFunds("lifes", amount);
		OnLifeAmounyChanged();

		CloudVariables.AccountValue += amount;

		if (amount > 0)
		{
			GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Lifes", amount, "Box", itemID);

			TrackingHandler.TrackEvent("currency", new Dictionary<string, string>
			{
				{"currency", "lives"},
				{"amount", amount.ToString()},
				{"source", "box"},
				{"id", itemID}
			});
		}
	}

	/// <summary>
	/// Reads the current funds and writes back the difference; the running LifesUsed total, not the
	/// amount, is what the achievement receives.
	/// </summary>
	public static void UseLifes(int amount = 1)
	{
		DBManager.SetFunds("lifes", DBManager.GetFunds("lifes") - amount);

		CloudVariables.LifesUsed += (uint) amount;
		AchievementsManager.Update(AchievementsManager.LifesUsed, (int) CloudVariables.LifesUsed);

		OnLifeAmounyChanged();
	}


	/// <summary>
	/// On shortage nothing is deducted: the popup gets the price and onPurchased so the action can
	/// be retried, and false is returned. Example: with 100 coins, 150 shows the popup; 40 leaves
	/// 60 and returns true. AccountValue grows by the amount spent.
	/// </summary>
	public static bool UseCoins(int amount, Action onPurchased)
	{
		int funds = DBManager.GetFunds("coins");
		if (funds < amount)
		{
			Singleton<NoFundsPopup>.Instance.Show(amount, onPurchased);
			return false;
		}

		DBManager.SetFunds("coins", funds - amount);

		CloudVariables.AccountValue += amount;

		OnCoinsAmountChanged();

		return true;
	}

	/// <summary>
	/// Only raises CoinsAmountChanged, for listeners to refresh after coins change through some
	/// other route.
	/// </summary>
	public static void UpdateCoins()
	{
		OnCoinsAmountChanged();
	}

	public static int Coins
	{
		get { return DBManager.GetFunds("coins"); }
	}

	/// <summary>
	/// Zero or negative amounts are ignored entirely: no funds change, no event, no analytics.
	/// </summary>
	public static void AddCoins(int amount, string source, string sourceId = "")
	{
		if (amount > 0)
		{
			DBManager.IncreaseFunds("coins", amount);
			OnCoinsAmountChanged();

			CloudVariables.AccountValue += amount;

			GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Source, "Coins", amount, source,
				sourceId);
			TrackingHandler.TrackEvent("currency", new Dictionary<string, string>
			{
				{"currency", "coins"},
				{"amount", amount.ToString()},
				{"source", source},
				{"id", sourceId}
			});
		}
	}

	/// <summary>
	/// Goes through GetAnimalInfo, so an animal with no entry yields a detached level-0 object.
	/// </summary>
	public static AnimalLevelInfo SelectedAnimalInfo
	{
		get { return GetAnimalInfo(_selectedAnimalType); }
	}

	/// <summary>
	/// Builds a new list on every access.
	/// </summary>
	public static List<AnimalType> AllAnimalTypes
	{
		get { return Enum.GetValues(typeof(AnimalType)).Cast<AnimalType>().ToList(); }
	}

	public static List<PowerupType> AllPowerupTypes
	{
		get { return Enum.GetValues(typeof(PowerupType)).Cast<PowerupType>().ToList(); }
	}

	/// <summary>
	/// Cache reused by UnlockedPowerupTypes.
	/// </summary>
	private static List<PowerupType> _unlockedPowerupTypes;
	
	/// <summary>
	/// The setter persists through CloudManager only, not through Save, and fires the event even
	/// when the value is unchanged.
	/// </summary>
	public static AnimalType SelectedAnimalType
	{
		get { return _selectedAnimalType; }
		set
		{
			_selectedAnimalType = value;
			CloudVariables.SelectedPlayerAnimal = (int) _selectedAnimalType;
			Singleton<CloudManager>.Instance.Save();
			OnSelectedanimalChanged();
		}
	}

	public static event Action Loaded;
	public static event Action CoinsAmountChanged;
	public static event Action LifeAmountChanged;
	public static event Action<AnimalType, int> AnimalLevelUp;
	public static event Action<PowerupType, int> PowerupLevelUp;

	/// <summary>
	/// Level-up tables. In the level-up code, card requirements are indexed by the current level
	/// and coin costs by current level minus one.
	/// </summary>
	public static int[] LevelUpCostsAnimals { get; private set; }
	public static int[] LevelUpCardsRequiredAnimals { get; private set; }
	public static int[] LevelUpCostsPowerups { get; private set; }
	public static int[] LevelUpCardsRequiredPowerups { get; private set; }
	public static int[] MaxAnimalCards { get; private set; }
	public static int[] MaxPowerupCards { get; private set; }

	public const int AnimalsMaxLevel = 10;
	public const int PowerupsMaxLevel = 5;

	/// <summary>
	/// Runs on first use of the class, so the config sheets must be readable then. MaxCards arrays
	/// are suffix sums of the card requirements. Example: required [0,2,4,10] sums to 16, giving
	/// Max [16,16,14,10], the cards still needed from that index to the last level.
	/// </summary>
	static PlayerInventory()
	{
		LevelUpCardsRequiredPowerups = GSLevelUpConfig.Instance.GetRow(GSLevelUpConfig.rowIds.ConfigPowerups)._CardsRequired.ToArray();
		LevelUpCostsPowerups = GSLevelUpConfig.Instance.GetRow(GSLevelUpConfig.rowIds.ConfigPowerups)._Cost.ToArray();
		LevelUpCardsRequiredAnimals = GSLevelUpConfig.Instance.GetRow(GSLevelUpConfig.rowIds.ConfigAnimals)._CardsRequired.ToArray();
		LevelUpCostsAnimals = GSLevelUpConfig.Instance.GetRow(GSLevelUpConfig.rowIds.ConfigAnimals)._Cost.ToArray();

		int remainingCards = LevelUpCardsRequiredAnimals.Sum();
		MaxAnimalCards = new int[LevelUpCardsRequiredAnimals.Length];
		for (int i = 0; i < LevelUpCardsRequiredAnimals.Length; i++)
		{
			MaxAnimalCards[i] = remainingCards;
			remainingCards -= LevelUpCardsRequiredAnimals[i];
		}

		remainingCards = LevelUpCardsRequiredPowerups.Sum();
		MaxPowerupCards = new int[LevelUpCardsRequiredPowerups.Length];
		for (int i = 0; i < LevelUpCardsRequiredPowerups.Length; i++)
		{
			MaxPowerupCards[i] = remainingCards;
			remainingCards -= LevelUpCardsRequiredPowerups[i];
		}
	}

	/// <summary>
	/// Serialized by JsonUtility as part of Items. Level 0 means not owned, Amount is cards held,
	/// and New starts true and is counted by GetNewAvailable.
	/// </summary>
	[Serializable]
	public class ItemLevelInfo
	{
		public int Level;
		public int Amount;
		public bool New = true;

		public virtual bool IsMaxLevel
		{
			get { return Level == PowerupsMaxLevel; }
		}
	}

	[Serializable]
	public class AnimalLevelInfo : ItemLevelInfo
	{
		public AnimalType AnimalType;
		/// <summary>
		/// Holds the DateTime in ToBinary form for serialization; the property below converts both
		/// ways. The default 0 decodes to DateTime.MinValue, so a fresh animal's cooldown counts as
		/// finished.
		/// </summary>
		public long StaminaCooldownFinishTimeInternal;
		public int Stamina;

		public AnimalLevelInfo(AnimalType animalType)
		{
			AnimalType = animalType;
		}

		public DateTime StaminaCooldownFinishTime
		{
			get { return DateTime.FromBinary(StaminaCooldownFinishTimeInternal); }
			set { StaminaCooldownFinishTimeInternal = value.ToBinary(); }
		}

		/// <summary>
		/// Refills only when stamina is spent, the cooldown has passed and the animal is owned. The
		/// value comes from the per-level row at Level - 1; for example, level 3 reads index 2. It
		/// then calls the outer PlayerInventory.Save.
		/// </summary>
		public void CheckResetStamina()
		{
			if (Stamina <= 0 && StaminaCooldownFinishTime <= DateTime.Now && Level > 0)
			{
				Stamina = GSPowerupSystemConfig.Instance.GetRow(GSPowerupSystemConfig.rowIds.Stamina)._PerLevel[Level - 1];
				Save();
			}
		}

		public override bool IsMaxLevel
		{
			get { return Level == AnimalsMaxLevel; }
		}

		/// <summary>
		/// The rarity's start amount plus one per level above 1; for example, start 2 at level 4
		/// gives 5. First throws if no rarity row matches.
		/// </summary>
		public int PowerupAmount
		{
			get
			{
				string rarity = GSAnimalConfig.Instance.GetRow(AnimalType.ToString())._Rarity;
				int startAmount = GSRarityConfig.Instance.Rows.First(r => r._Rarerity == rarity)._AnimalStartPowerupAmount;
				return startAmount + Level - 1;
			}
		}
	}

	/// <summary>
	/// Discards its text, but callers still evaluate their arguments, including the base64 decode
	/// in Load.
	/// </summary>
	static void Log(string text)
	{
	}

	public static void Load()
	{
		// A non-empty saved string is decoded from base64 and parsed as JSON, replacing every
		// entry.
		if (!string.IsNullOrEmpty(CloudVariables.ItemsInventory))
		{
			Log("PlayerInventory: Load player inventory from cloud data: '" +
			    CloudOnce.Internal.Utils.CloudOnceUtils.FromBase64StringToString(CloudVariables.ItemsInventory) + "'");

			_items = JsonUtility.FromJson<Items>(CloudOnce.Internal.Utils.CloudOnceUtils.FromBase64StringToString(CloudVariables.ItemsInventory));

			Log("PlayerInventory: Loaded successfully");
		}
		else
		{
			// The fresh inventory gets a level-0 entry for every enum value, then the Tiger. With
			// doSave false that grant skips saving, the items-added event and achievements, but it
			// still raises NewItemAquired and unlock analytics. It ends at level 1 with one card.
			Log("PlayerInventory: Build fresh Inventory!");

			_items = new Items();

			Array values = Enum.GetValues(typeof (AnimalType));
			for (int i = 0; i < values.Length; i++)
			{
				AnimalType animalType = (AnimalType) values.GetValue(i);
				_items.Animals.Add(animalType, new AnimalLevelInfo(animalType));
			}

			values = Enum.GetValues(typeof (PowerupType));
			for (int i = 0; i < values.Length; i++)
			{
				PowerupType powerupType = (PowerupType) values.GetValue(i);
				_items.Powerups.Add(powerupType, new ItemLevelInfo());
			}

			AddAnimal(AnimalType.Tiger, doSave: false);
		}

		// Read in both branches, straight from the cloud value.
		_selectedAnimalType = (AnimalType) CloudVariables.SelectedPlayerAnimal;

		// Set before Loaded fires so handlers already see HasLoaded as true.
		HasLoaded = true;
		OnLoaded();
	}

	/// <summary>
	/// Writes nothing while LevelReached is negative. If the CloudManager instance is null, the
	/// cloud variable is still updated but not pushed.
	/// </summary>
	public static void Save()
	{
		if (CloudVariables.LevelReached >= 0)
		{
			Log("PlayerInventory: Save!");

			CloudVariables.ItemsInventory = CloudOnce.Internal.Utils.CloudOnceUtils.ToBase64String(JsonUtility.ToJson(_items));

			if (Singleton<CloudManager>.Instance != null)
			{
				Singleton<CloudManager>.Instance.Save();
			}
		}
	}


	/// <summary>
	/// Afterwards GetAnimalInfo returns detached defaults and the counting helpers see no animals.
	/// </summary>
	public static void DebugClearAnimals()
	{
		_items.Animals.Clear();
	}

	public static void DebugClearPowerups()
	{
		_items.Powerups.Clear();
	}

	/// <summary>
	/// Each raiser copies the delegate to a local before the null check, so an unsubscribe between
	/// check and call cannot null it.
	/// </summary>
	static void OnAnimalLevelUp(AnimalType type, int level)
	{
		Action<AnimalType, int> onAnimalLevelUp = AnimalLevelUp;
		if (onAnimalLevelUp != null) onAnimalLevelUp(type, level);
	}

	static void OnPowerupLevelUp(PowerupType type, int level)
	{
		Action<PowerupType, int> onPowerupLevelUp = PowerupLevelUp;
		if (onPowerupLevelUp != null) onPowerupLevelUp(type, level);
	}

	static void OnLoaded()
	{
		Action onLoaded = Loaded;
		if (onLoaded != null) onLoaded();
	}

	/// <summary>
	/// Among owned animals other than the selected one whose cooldown has ended, picks the highest
	/// PowerupAmount. The &gt;= lets later entries in dictionary order win ties. Returns null if
	/// none qualify.
	/// </summary>
	public static AnimalType? GetNextFreeAnimal()
	{
		KeyValuePair<AnimalType, AnimalLevelInfo>? animal = null;
		foreach (KeyValuePair<AnimalType, AnimalLevelInfo> keyValuePair in _items.Animals)
		{
			if (keyValuePair.Key != SelectedAnimalType && keyValuePair.Value.Level >= 1 && keyValuePair.Value.StaminaCooldownFinishTime <= DateTime.Now)
			{
				if (!animal.HasValue || keyValuePair.Value.PowerupAmount >= animal.Value.Value.PowerupAmount)
				{
					animal = keyValuePair;
				}
			}
		}
		return animal.HasValue ? (AnimalType?)animal.Value.Key : null;
	}

	static void OnCoinsAmountChanged()
	{
		Action coinsAmountchanged = CoinsAmountChanged;
		if (coinsAmountchanged != null) coinsAmountchanged();
	}

	static void OnLifeAmounyChanged()
	{
		Action onLifeAmounyChanged = LifeAmountChanged;
		if (onLifeAmounyChanged != null) onLifeAmounyChanged();
	}

	/// <summary>
	/// Counts entries whose cards meet the requirement at their current level, ignoring coins.
	/// </summary>
	public static int GetLevelupsAvailable()
	{
		int levelupAnimals = 0;
		foreach (var pair in _items.Animals)
		{
			if (pair.Value.Level < AnimalsMaxLevel && pair.Value.Amount >= LevelUpCardsRequiredAnimals[pair.Value.Level])
			{
				levelupAnimals++;
			}
		}

		int levelupPowerups = 0;
		foreach (var pair in _items.Powerups)
		{
			if (pair.Value.Level < PowerupsMaxLevel && pair.Value.Amount >= LevelUpCardsRequiredPowerups[pair.Value.Level])
			{
				levelupPowerups++;
			}
		}

		return levelupAnimals + levelupPowerups;
	}

	public static event Action AnimalItemsAdded;
	public static event Action PowerupItemsAdded;

	static void OnAnimalItemsAdded()
	{
		Action addedanimalitems = AnimalItemsAdded;
		if (addedanimalitems != null) addedanimalitems();
	}

	static void OnPowerupItemsAdded()
	{
		Action addedpowerupitems = PowerupItemsAdded;
		if (addedpowerupitems != null) addedpowerupitems();
	}

	public static event Action SelectedanimalChanged;

	static void OnSelectedanimalChanged()
	{
		Action selectedanimalChanged = SelectedanimalChanged;
		if (selectedanimalChanged != null) selectedanimalChanged();
	}


	/// <summary>
	/// Counts owned items still flagged New; unowned level-0 entries are excluded even though New
	/// defaults to true.
	/// </summary>
	public static int GetNewAvailable()
	{
		int animalCount = _items.Animals.Count(o => o.Value.New && o.Value.Level >= 1);
		int powerupCount = _items.Powerups.Count(o => o.Value.New && o.Value.Level >= 1);
		return animalCount + powerupCount;
	}

	public static event Action NewItemAquired;

	static void OnNewItemAquired()
	{
		Action newitemAquired = NewItemAquired;
		if (newitemAquired != null) newitemAquired();
	}

	/// <summary>
	/// A missing or level-0 entry counts as a first unlock. GetAnimalInfo's object is stored, and
	/// NewItemAquired and the unlock analytics fire. The count then includes that first card.
	/// Example: a new animal with count 1 ends at Level 1, Amount 1. doSave false skips everything
	/// from AccountValue down.
	/// </summary>
	public static void AddAnimal(AnimalType type, int count = 1, bool doSave = true)
	{
		if (GetAnimalInfo(type).Level == 0)
		{
			_items.Animals[type] = GetAnimalInfo(type);

			OnNewItemAquired();
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("inventory:itemunlocked:" + type.ToString(), 1);
			TrackingHandler.TrackEvent("animal", "unlocked", type.ToString());
		}
		_items.Animals[type].Amount += count;

		if (_items.Animals[type].Level == 0)
		{
			_items.Animals[type].Level = 1;
		}
		if (doSave)
		{
			CloudVariables.AccountValue++;

			OnAnimalItemsAdded();
			Save();

			AchievementsManager.Update(AchievementsManager.AnimalCollector, GetUnlockedItems(_items.Animals.Values));
			if (IsLegendary(type))
			{
				UpdateLegendaryCollectorAchievement();
			}

			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("inventory:itemreceived:" + type.ToString(), count);
			TrackingHandler.TrackEvent("animal", type.ToString(), count);
		}
	}

	/// <summary>
	/// Same unlock and card logic as AddAnimal, but it always saves and updates achievements.
	/// </summary>
	public static void AddPowerup(PowerupType type, int count = 1)
	{
		if (GetPowerupInfo(type).Level == 0)
		{
			_items.Powerups[type] = GetPowerupInfo(type);

			OnNewItemAquired();
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("inventory:itemunlocked:" + type.ToString(), 1);
			TrackingHandler.TrackEvent("powerup", "unlocked", type.ToString());
		}
		_items.Powerups[type].Amount += count;

		if (_items.Powerups[type].Level == 0)
		{
			_items.Powerups[type].Level = 1;
		}
		CloudVariables.AccountValue++;

		OnPowerupItemsAdded();
		Save();

		AchievementsManager.Update(AchievementsManager.PowerupCollector, GetUnlockedItems(_items.Powerups.Values));
		if (IsLegendary(type))
		{
			UpdateLegendaryCollectorAchievement();
		}

		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("inventory:itemreceived:" + type.ToString(), count);
		TrackingHandler.TrackEvent("powerup", type.ToString(), count);
	}

	/// <summary>
	/// Checks cards only, ignoring coins; false for missing entries or animals at the max level.
	/// </summary>
	public static bool CheckAnimalLevelUpAmountOnly(AnimalType type)
	{
		if (!_items.Animals.ContainsKey(type))
		{
			return false;
		}
		AnimalLevelInfo info = _items.Animals[type];
		if (info.Level == AnimalsMaxLevel)
		{
			return false;
		}
		return info.Amount >= LevelUpCardsRequiredAnimals[info.Level];
	}

	public static bool CheckPowerupLevelUpAmountOnly(PowerupType type)
	{
		if (!_items.Powerups.ContainsKey(type))
		{
			return false;
		}
		ItemLevelInfo info = _items.Powerups[type];
		if (info.Level == PowerupsMaxLevel)
		{
			return false;
		}
		return info.Amount >= LevelUpCardsRequiredPowerups[info.Level];
	}

	public static bool AnimalLevelupAvailableAmountOnly
	{
		get { return _items.Animals.Any(keyValuePair => CheckAnimalLevelUpAmountOnly(keyValuePair.Key)); }
	}

	public static bool PowerupLevelupAvailableAmountOnly
	{
		get { return _items.Powerups.Any(keyValuePair => CheckPowerupLevelUpAmountOnly(keyValuePair.Key)); }
	}

	/// <summary>
	/// Expects an existing entry at level 1 or above; the dictionary indexer throws for a missing
	/// key. If coins fall short, UseCoins shows the popup with LevelUpOnClick as the retry.
	/// </summary>
	public static bool DoAnimalLevelUp(AnimalType type)
	{
		AnimalLevelInfo info = _items.Animals[type];
		int costs = LevelUpCostsAnimals[info.Level - 1];
		if (!UseCoins(costs, Singleton<AnimalInfoPopup>.Instance.LevelUpOnClick))
		{
			return false;
		}

		// Subtracts the requirement at the old level, then increments it. Example: level 2 pays
		// LevelUpCostsAnimals[1], loses LevelUpCardsRequiredAnimals[2] cards and becomes level 3.
		info.Amount -= LevelUpCardsRequiredAnimals[info.Level++];
		// Clearing the cooldown and stamina makes CheckResetStamina refill at the new level's
		// value, and that call also saves.
		info.StaminaCooldownFinishTime = DateTime.MinValue;
		info.Stamina = 0;
		info.CheckResetStamina();

		CloudVariables.AccountValue++;

		OnAnimalLevelUp(type, info.Level);
		Save();

		AchievementsManager.Update(AchievementsManager.AnimalUpgrader, GetLevelUpsDone(_items.Animals.Values));

		// Analytics records the sink as a positive cost, while the tracking event sends it
		// negated.
		GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Coins", costs, "AnimalUpgrade",
			"Upgrade");
		TrackingHandler.TrackEvent("currency", new Dictionary<string, string>
		{
			{"currency", "coins"},
			{"amount", (-costs).ToString()},
			{"source", "upgrade"},
			{"id", "animal"}
		});
		;
		return true;
	}

	/// <summary>
	/// Two identical overloads exist because ICollection&lt;T&gt; is invariant, so animal values
	/// cannot be passed as ICollection&lt;ItemLevelInfo&gt;.
	/// </summary>
	private static int GetUnlockedItems(ICollection<ItemLevelInfo> Infos)
	{
		int count = 0;

		foreach (ItemLevelInfo levelInfo in Infos)
		{
			if (levelInfo.Level > 0)
			{
				count += 1;
			}
		}

		return count;
	}

	private static int GetUnlockedItems(ICollection<AnimalLevelInfo> Infos)
	{
		int count = 0;

		foreach (ItemLevelInfo levelInfo in Infos)
		{
			if (levelInfo.Level > 0)
			{
				count += 1;
			}
		}

		return count;
	}

	/// <summary>
	/// Sums levels above 1, with Max keeping level-0 entries at zero. Example: levels 1, 3 and 0
	/// give 0 + 2 + 0 = 2.
	/// </summary>
	private static int GetLevelUpsDone(ICollection<ItemLevelInfo> Infos)
	{
		int count = 0;

		foreach (ItemLevelInfo levelInfo in Infos)
		{
			count += Mathf.Max(0, levelInfo.Level - 1);
		}

		return count;
	}

	private static int GetLevelUpsDone(ICollection<AnimalLevelInfo> Infos)
	{
		int count = 0;

		foreach (ItemLevelInfo levelInfo in Infos)
		{
			count += Mathf.Max(0, levelInfo.Level - 1);
		}

		return count;
	}

	/// <summary>
	/// Same card and coin steps as DoAnimalLevelUp without the stamina reset. Here the level-up
	/// event fires before Save.
	/// </summary>
	public static bool DoPowerupLevelUp(PowerupType type)
	{
		ItemLevelInfo info = _items.Powerups[type];
		int costs = LevelUpCostsPowerups[info.Level - 1];
		if (!UseCoins(costs, Singleton<PowerupInfoPopup>.Instance.LevelUpOnClick))
		{
			return false;
		}

		info.Amount -= LevelUpCardsRequiredPowerups[info.Level++];
		OnPowerupLevelUp(type, info.Level);
		CloudVariables.AccountValue++;
		Save();

		AchievementsManager.Update(AchievementsManager.PowerupUpgrader, GetLevelUpsDone(_items.Powerups.Values));

		GameAnalyticsSDK.GameAnalytics.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "Coins", costs, "PowerupUpgrade",
			"Upgrade");
		TrackingHandler.TrackEvent("currency", new Dictionary<string, string>
		{
			{"currency", "coins"},
			{"amount", (-costs).ToString()},
			{"source", "upgrade"},
			{"id", "powerup"}
		});
		;
		return true;
	}

	public static bool HasAnimal(AnimalType type)
	{
		return GetAnimalInfo(type).Level >= 1;
	}

	/// <summary>
	/// The returned default for a missing type is not stored, so changes to it are lost unless
	/// placed in the dictionary, as AddAnimal does.
	/// </summary>
	public static AnimalLevelInfo GetAnimalInfo(AnimalType type)
	{
		if (!_items.Animals.ContainsKey(type))
		{
			return new AnimalLevelInfo(type);
		}
		return _items.Animals[type];
	}
	
	public static bool HasPowerup(PowerupType type)
	{
		return GetPowerupInfo(type).Level >= 1;
	}

	public static ItemLevelInfo GetPowerupInfo(PowerupType type)
	{
		if (!_items.Powerups.ContainsKey(type))
		{
			return new ItemLevelInfo();
		}
		return _items.Powerups[type];
	}

	public static int UnlockedPowerupCount
	{
		get { return UnlockedPowerupTypes().Count; }
	}


	public static int MenuCountCoins { get; set; }

	/// <summary>
	/// True on the first animal below max level that has enough cards at index Level and enough
	/// coins at index Level - 1.
	/// </summary>
	public static bool CanUpgradeAnimal
	{
		get
		{
			foreach (KeyValuePair<AnimalType, AnimalLevelInfo> pair in _items.Animals)
			{
				if(pair.Value.Level == PlayerInventory.AnimalsMaxLevel)
					continue;

				bool result = pair.Value.Amount >= LevelUpCardsRequiredAnimals[pair.Value.Level] &&
				    Coins >= LevelUpCostsAnimals[pair.Value.Level - 1];

				if (result)
				{
					return true;
				}
			}

			return false;
		}
	}

	public static bool CanUpgradePowerup
	{
		get
		{
			foreach (KeyValuePair<PowerupType, ItemLevelInfo> pair in _items.Powerups)
			{
				if (pair.Value.Level == PowerupsMaxLevel)
					continue;

				bool result = (pair.Value.Amount >= LevelUpCardsRequiredPowerups[pair.Value.Level] &&
					   Coins >= LevelUpCostsPowerups[pair.Value.Level - 1]);

				if (result)
				{
					return true;
				}
			}

			return false;
		}
	}

	/// <summary>
	/// Any level above 1 means at least one upgrade has been done.
	/// </summary>
	public static bool HasUpgradedAnimals
    {
		get
		{
			foreach (KeyValuePair<AnimalType, AnimalLevelInfo> pair in _items.Animals)
			{
				if (pair.Value.Level > 1)
				{
					return true;
				}
			}

			return false;
		}
	}

	public static bool HasUpgradedPowerups
	{
		get
		{
			foreach (KeyValuePair<PowerupType, ItemLevelInfo> pair in _items.Powerups)
			{
				if (pair.Value.Level > 1)
				{
					return true;
				}
			}

			return false;
		}
	}

	/// <summary>
	/// The cached list is reused only when its length equals the number of powerup entries, which
	/// happens when every entry was owned at caching time; otherwise it is rebuilt on each call.
	/// Callers receive the cached instance itself, so changing it changes the cache.
	/// </summary>
	public static List<PowerupType> UnlockedPowerupTypes()
	{
		if (_unlockedPowerupTypes != null && _unlockedPowerupTypes.Count == _items.Powerups.Count)
		{
			return _unlockedPowerupTypes;
		}

		_unlockedPowerupTypes = new List<PowerupType>();
		foreach (KeyValuePair<PowerupType, ItemLevelInfo> pair in _items.Powerups)
		{
			if (pair.Value.Level >= 1)
			{
				_unlockedPowerupTypes.Add(pair.Key);
			}
		}

		return _unlockedPowerupTypes;
	}

	public static bool IsUnlockedItem(RewardBoxFactory.ItemHolder itemHolder)
	{
		if (itemHolder.IsAnimal)
		{
			return HasAnimal(itemHolder.Animal);
		}
		return HasPowerup(itemHolder.Powerup);
	}

	/// <summary>
	/// Legendary and Exclusive share a colour, and any unlisted string gets the same white as
	/// Normal.
	/// </summary>
	public static Color32 GetRarityColor(string rarity)
	{
		switch (rarity)
		{
			case "Rare":
				return new Color32(234, 255, 43, 255);
			case "Epic":
				return new Color32(255, 31, 31, 255);
			case "Legendary":
			case "Exclusive":
				return new Color32(181, 0, 187, 255);
			case "Normal":
				return new Color32(255, 255, 255, 255);
        }

		return new Color32(255, 255, 255, 255);
	}

	/// <summary>
	/// Removes every subscriber from all nine events. Static events otherwise keep their handlers,
	/// and the objects those handlers reference, for the life of the program.
	/// </summary>
	public static void ClearEvents()
	{
		Loaded = null;
		CoinsAmountChanged = null;
		LifeAmountChanged = null;
		AnimalLevelUp = null;
		PowerupLevelUp = null;
		AnimalItemsAdded = null;
		PowerupItemsAdded = null;
		SelectedanimalChanged = null;
		NewItemAquired = null;
	}

	/// <summary>
	/// Counts owned legendary animals and powerups together as one total. It walks the enum values,
	/// so types without an entry are skipped.
	/// </summary>
	static void UpdateLegendaryCollectorAchievement()
	{
		int count = 0;

		foreach (AnimalType animalType in Enum.GetValues(typeof(AnimalType)))
		{
			if(!_items.Animals.ContainsKey(animalType))
				continue;
			
			AnimalLevelInfo info = _items.Animals[animalType];

			if (info != null && info.Level > 0 && IsLegendary(animalType))
			{
				count++;
			}
		}

		foreach (PowerupType powerupType in Enum.GetValues(typeof(PowerupType)))
		{
			if (!_items.Powerups.ContainsKey(powerupType))
				continue;

			ItemLevelInfo info = _items.Powerups[powerupType];

			if (info != null && info.Level > 0 && IsLegendary(powerupType))
			{
				count++;
			}
		}

		AchievementsManager.Update(AchievementsManager.LegendaryCollector, count);
	}

	/// <summary>
	/// Compares the config's rarity string with the enum name of Rareness.Legendary.
	/// </summary>
	static bool IsLegendary(AnimalType animalType)
	{
		return GSAnimalConfig.Instance.GetRow(animalType.ToString())._Rarity == Rareness.Legendary.ToString();
	}

	static bool IsLegendary(PowerupType powerupType)
	{
		return GSPowerupConfig.Instance.GetRow(powerupType.ToString())._Rarity == Rareness.Legendary.ToString();
	}

	/// <summary>
	/// Returns null as soon as any owned animal is already off cooldown. Otherwise it returns the
	/// earliest finish time, or DateTime.MaxValue when no animal is owned. Example: cooldowns
	/// ending in 5 and 2 minutes return the 2-minute one.
	/// </summary>
	public static DateTime? GetAnimalsCooldownFirstFinished()
	{
		DateTime result = DateTime.MaxValue;
		foreach (KeyValuePair<AnimalType, AnimalLevelInfo> pair in _items.Animals)
		{
			if(pair.Value.Level == 0)
				continue;
			
			if (pair.Value.StaminaCooldownFinishTime <= DateTime.Now)
			{
				return null;
			}

			if (pair.Value.StaminaCooldownFinishTime < result)
			{
				result = pair.Value.StaminaCooldownFinishTime;
			}
		}
		return result;
	}
}
