/*
 * Builds reward boxes from spreadsheet config rows and picks the random animal and power-up cards
 * they hold. CreateGenericRewardBox rolls coins and lives between a row's bounds and flags the box
 * to generate its items when opened. CreateTutorialBox copies fixed amounts and item lists from a
 * tutorial row. CalulateRandomItems first draws itemAmount item types by rarity from an
 * ItemDatabase built from the player's inventory, then pads the output with extra copies of those
 * types up to itemTotalCount, dropping a type once its card caps are hit. ItemHolder wraps either
 * an animal or a power-up so both kinds share one selection list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _WildCity.Data;
using Google2u;
using ProceduralToolkit;
using UnityEngine;
using AnimalType = _WildCity.Data.AnimalType;
using PowerupType = _WildCity.Data.PowerupType;

namespace _WildCity.Rewards
{
    public class RewardBoxFactory
    {
        /// <summary>
        /// Looks up the named box row and returns an unopened box whose coins and lives are rolled
        /// now but whose animals and power-ups are not filled in here. An unknown name logs two
        /// errors and falls back to the first row. A positive overrideUnlockTime replaces the row's
        /// open time and sets IsTimeOverridden; zero or negative keeps the configured time.
        /// </summary>
        public static RewardBox CreateGenericRewardBox(string boxType, int overrideUnlockTime = 0, bool obeyLevelRestrictions = true)
        {
            GSBoxConfigRow cfg = GSBoxConfig.Instance.GetRow(boxType);
            if (cfg == null)
            {
                Debug.LogError("Could not find a box configuration called " + boxType);
                Debug.LogError("returning first box instead");
                cfg = GSBoxConfig.Instance.Rows[0];
            }

            int lifes = CalculateAmount(cfg._LifesMin,
                cfg._LifesMax);
            int coins = CalculateAmount(cfg._CoinsMin,
                cfg._CoinsMax);

            int openTime = cfg._OpenTimeSeconds;
            if (overrideUnlockTime > 0)
            {
                openTime = overrideUnlockTime;
            }

            // The enum value is the row's position in Rows, so rowIds must list box types in the
            // same order as the config rows; the fallback row maps to enum value 0.
            var type = (GSBoxConfig.rowIds)GSBoxConfig.Instance.Rows.IndexOf(cfg);

            return new RewardBox()
            {
                IsEmptyBox = false,
                Coins = coins,
                Lives = lifes,
                TotalOpenTime = openTime,
                BoxType = type,
                IsTimeOverridden = overrideUnlockTime > 0,
                GenerateItemsOnOpen = true,
                NameKey = cfg._NameKey,
                ObeyLevelRestrictions = obeyLevelRestrictions
            };
        }

        /// <summary>
        /// Tutorial boxes take fixed amounts instead of rolled ranges and carry their animal and
        /// power-up lists straight from the row. An unknown name falls back to the first tutorial
        /// row with logged errors.
        /// </summary>
        public static RewardBox CreateTutorialBox(string boxName)
        {
            GSTutorialBoxConfigRow cfg = GSTutorialBoxConfig.Instance.GetRow(boxName);
            if (cfg == null)
            {
                Debug.LogError("Could not find a box configuration called " + boxName);
                Debug.LogError("returning first box instead");
                cfg = GSTutorialBoxConfig.Instance.Rows[0];
            }

            int lifes = cfg._Lifes;
            int coins = cfg._Coins;

            int openTime = cfg._OpenTimeSeconds;

            var animals = new List<AnimalType>();
            var powerups = new List<PowerupType>();

            // Names that are not members of the enum are skipped without a log, so a misspelt
            // entry in the sheet simply drops that item; Enum.IsDefined compares names
            // case-sensitively.
            foreach (string animal in cfg._Animals)
            {
                if (Enum.IsDefined(typeof (AnimalType), animal))
                {
                    animals.Add((AnimalType) Enum.Parse(typeof (AnimalType), animal));
                }
            }

            foreach (string powerup in cfg._Powerups)
            {
                if (Enum.IsDefined(typeof (PowerupType), powerup))
                {
                    powerups.Add((PowerupType) Enum.Parse(typeof (PowerupType), powerup));
                }
            }

            // BoxType is always Tutorial, and the display name comes from the Tutorial row of the
            // generic box config, not from the tutorial row itself.
            return new RewardBox()
            {
                IsEmptyBox = false,
                Lives = lifes,
                Coins = coins,
                Animals = animals,
                Powerups = powerups,
                TotalOpenTime = openTime,
                BoxType = GSBoxConfig.rowIds.Tutorial,
                NameKey = GSBoxConfig.Instance.GetRow("Tutorial")._NameKey
            };
        }

        #region Item System

        /// <summary>
        /// Fills the two out lists in two phases. First, itemAmount types are drawn one by one:
        /// each draw rolls a rarity and asks the ItemDatabase for a type not yet drawn, with
        /// forceRare lifting the first draw. Second, the remaining slots up to itemTotalCount get
        /// extra copies of the drawn types, so the output holds at most itemAmount distinct types.
        /// maxNewItems limits how many not-yet-unlocked types the first phase may pick.
        /// </summary>
        public static void CalulateRandomItems(int itemAmount, int itemTotalCount, Rareness forceRare, int maxNewItems,
            bool obeyLevelRestrictions, out List<PowerupType> powerups, out List<AnimalType> animals)
        {
            powerups = new List<PowerupType>();
            animals = new List<AnimalType>();

            var itemDatabase = new ItemDatabase(maxNewItems, obeyLevelRestrictions);
            // GetItem needs at least one pooled entry, so both lists stay empty when every type
            // was capped, maxed or filtered out.
            if (itemDatabase.IsEmpty)
            {
                return;
            }

            // get randomly selected item types
            var itemTypes = new List<ItemHolder>(itemAmount);
            List<GSRarityConfigRow> rarityProbabilities = GSRarityConfig.Instance.Rows;
            for (int i = 0; i < itemAmount; i++)
            {
                float r = UnityEngine.Random.value;
                // Forcing sets r just below that tier's threshold instead of keeping the roll, so
                // with thresholds falling from Normal to Legendary the checks below pick at least
                // that tier. A forceRare of Exclusive matches no case and keeps the random roll.
                if (i == 0 && forceRare != Rareness.Normal)
                {
                    // force a minimum rareness when chosing the first item
                    switch (forceRare)
                    {
                        case Rareness.Rare:
                            r = rarityProbabilities[1]._Probability - 0.01f;
                            break;
                        case Rareness.Epic:
                            r = rarityProbabilities[2]._Probability - 0.01f;
                            break;
                        case Rareness.Legendary:
                            r = rarityProbabilities[3]._Probability - 0.01f;
                            break;
                    }
                }

                // The checks are not else-if: each later tier overrides an earlier match. For
                // example, with thresholds 1.0, 0.3, 0.1 and 0.02, r = 0.25 passes Normal and Rare
                // but fails Epic, giving Rare; r = 0.01 passes all four, giving Legendary. The
                // rarity config needs at least four rows.
                Rareness targetRareness = Rareness.Normal;
                if (r <= rarityProbabilities[0]._Probability)
                {
                    // Normal
                    targetRareness = Rareness.Normal;
                }

                if (r <= rarityProbabilities[1]._Probability)
                {
                    targetRareness = Rareness.Rare;
                }

                if (r <= rarityProbabilities[2]._Probability)
                {
                    targetRareness = Rareness.Epic;
                }

                if (r <= rarityProbabilities[3]._Probability)
                {
                    targetRareness = Rareness.Legendary;
                }

                // select random animal or power-up from missing in that rarity group
                ItemHolder item = itemDatabase.GetItem(targetRareness, itemTypes);

                // The holder is recorded so later draws exclude its type and the fill phase can
                // reuse it; GetItem may have flagged it as new and spent one new-item allowance.
                itemTypes.Add(item);
                if (item.IsAnimal)
                {
                    animals.Add(item.Animal);
                }
                else
                {
                    powerups.Add(item.Powerup);
                }
            }

            // Entry 1 of each CardsRequired list minus one caps how many copies of a new type one
            // box can contain. For example, an entry of 4 allows three copies of a newly unlocked
            // animal.
            int maximumCardsRequiredToCompleteAnimalTypes =
                GSLevelUpConfig.Instance.GetRow(GSLevelUpConfig.rowIds.ConfigAnimals)._CardsRequired[1] - 1;
            int maximumCardsRequiredToCompletePowerupType =
                GSLevelUpConfig.Instance.GetRow(GSLevelUpConfig.rowIds.ConfigPowerups)._CardsRequired[1] - 1;

            // now start filling up to the total item count
            itemTotalCount -= itemTypes.Count;

            // The fill loop runs itemTotalCount minus the drawn count times, and each iteration
            // that removes a capped type uses up a slot without adding a card. For example,
            // itemAmount 3 and itemTotalCount 10 give seven iterations; if two hit caps, the lists
            // end with eight cards.
            if (itemTypes.Count > 0)
            {
                for (int i = 0; i < itemTotalCount; i++)
                {
                    if (itemTypes.Count == 0)
                    {
                        break;
                    }

                    // select another random item
                    ItemHolder itemTypeHolder = itemTypes.GetRandom();

                    // check if those are now too many
                    if (itemTypeHolder.IsAnimal)
                    {
                        // amount counts copies already in this box's output, including the
                        // first-phase draw.
                        int amount = animals.Count(o => o == itemTypeHolder.Animal);
                        // The second check adds this box's copies to the player's stored cards and
                        // compares against the maximum for the current level, so even a type that
                        // is not new stops at that maximum.
                        PlayerInventory.AnimalLevelInfo currentInfo =
                            PlayerInventory.GetAnimalInfo(itemTypeHolder.Animal);

                        // Remove drops the first entry equal by value, so if a duplicate entry
                        // came from GetItem's last fallback, one copy stays selectable.
                        if ((itemTypeHolder.IsNew && amount == maximumCardsRequiredToCompleteAnimalTypes))
                        {
                            // new animal and reached animals maximum restriction -> remove from selection list
                            itemTypes.Remove(itemTypeHolder);
                        }
                        else if (currentInfo.Amount + amount >= PlayerInventory.MaxAnimalCards[currentInfo.Level])
                        {
                            // maximum level for animal type reached -> remove from selection list
                            itemTypes.Remove(itemTypeHolder);
                        }
                        else
                        {
                            animals.Add(itemTypeHolder.Animal);
                        }
                    }
                    else
                    {
                        // Power-ups follow the same two caps, using the power-up card maximum.
                        PlayerInventory.ItemLevelInfo currentPowerupInfo =
                            PlayerInventory.GetPowerupInfo(itemTypeHolder.Powerup);
                        int amount = powerups.Count(o => o == itemTypeHolder.Powerup);

                        if (itemTypeHolder.IsNew && amount == maximumCardsRequiredToCompletePowerupType)
                        {
                            // new item and max reached
                            itemTypes.Remove(itemTypeHolder);
                        }
                        else if (currentPowerupInfo.Amount + amount >=
                                 PlayerInventory.MaxPowerupCards[currentPowerupInfo.Level])
                        {
                            // Reached maximum available cards for power-up
                            // remove
                            itemTypes.Remove(itemTypeHolder);
                        }
                        else
                        {
                            powerups.Add(itemTypeHolder.Powerup);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Interpolates from min to max by a uniform random fraction, clamps below at zero and
        /// rounds. For example, min 10, max 20 and a roll of 0.42 give 14.2, rounded to 14; min -5,
        /// max 5 and a roll of 0.2 give -3, clamped to 0.
        /// </summary>
        private static int CalculateAmount(int min, int max)
        {
            return Mathf.RoundToInt(Mathf.Max(0, Mathf.Lerp(min, max, UnityEngine.Random.value)));
        }

        /// <summary>
        /// Snapshot, taken at construction, of the types the player can still receive, grouped into
        /// rarity pools plus a flat fallback list. It also counts down the allowance of
        /// not-yet-unlocked types across GetItem calls, so one instance serves one
        /// CalulateRandomItems call.
        /// </summary>
        private class ItemDatabase
        {
            /// <summary>
            /// Animals are added twice to each pool, so an animal is twice as likely as a power-up
            /// in the same pool to be picked.
            /// </summary>
            private Dictionary<Rareness, List<ItemHolder>> _items;
            /// <summary>
            /// Every pooled entry regardless of rarity, with the same doubling for animals; IsEmpty
            /// and the GetItem fallbacks read it.
            /// </summary>
            private List<ItemHolder> _allItems;

            /// <summary>
            /// At zero or below, GetItem offers only unlocked types while any remain.
            /// </summary>
            private int _maxNewItems;

            public ItemDatabase(int maxNewItems, bool obeyLevelRestrictions)
            {
                _maxNewItems = maxNewItems;

                // The initial capacity of 3 is only a hint; five keys are added, and the Exclusive
                // list stays empty because exclusive items are filed under Rare or Epic below.
                _items = new Dictionary<Rareness, List<ItemHolder>>(3);
                _items[Rareness.Normal] = new List<ItemHolder>();
                _items[Rareness.Rare] = new List<ItemHolder>();
                _items[Rareness.Epic] = new List<ItemHolder>();
                _items[Rareness.Legendary] = new List<ItemHolder>();
                _items[Rareness.Exclusive] = new List<ItemHolder>();

                _allItems = new List<ItemHolder>();

                // build random database of power ups
                if (PlayerInventory.AllPowerupTypes.Select(t => PlayerInventory.GetPowerupInfo(t).Level).Any(l => l < PlayerInventory.PowerupsMaxLevel))
                {
                    for (int i = 0; i < GSPowerupConfig.Instance.Rows.Count; i++)
                    {
                        // If level restrictions apply, ignore configs for which the player has not yet reached the specified level.
                        if (obeyLevelRestrictions && CloudOnce.CloudVariables.LevelReached < GSPowerupConfig.Instance.Rows[i]._MinLevelReached)
                        {
                            continue;
                        }

                        // Rows[i] and rowNames[i] share an index, so names and rows must stay
                        // aligned; names that are not PowerupType members are ignored.
                        string rarity = GSPowerupConfig.Instance.Rows[i]._Rarity;
                        string type = GSPowerupConfig.Instance.rowNames[i];

                        if (!Enum.IsDefined(typeof (PowerupType), type))
                        {
                            continue;
                        }

                        PowerupType powerupType = (PowerupType) Enum.Parse(typeof (PowerupType), type);
                        PlayerInventory.ItemLevelInfo info = PlayerInventory.GetPowerupInfo(powerupType);
                        // Types at the maximum level, or whose stored cards already reach the
                        // maximum for their level, are left out and can never be drawn.
                        if (info.Level == PlayerInventory.PowerupsMaxLevel)
                        {
                            continue;
                        }

                        if (info.Amount >= PlayerInventory.MaxPowerupCards[info.Level])
                        {
                            continue;
                        }

                        // addedToAll stays true for a rarity string matching no case, so such an
                        // item enters only the flat fallback list.
                        bool addedToAll = true;

                        var holder = new ItemHolder(powerupType);
                        switch (rarity)
                        {
                            case "Normal":
                                _items[Rareness.Normal].Add(holder);
                                break;
                            case "Rare":
                                _items[Rareness.Rare].Add(holder);
                                break;
                            case "Epic":
                                _items[Rareness.Epic].Add(holder);
                                break;
                            case "Legendary":
                                _items[Rareness.Legendary].Add(holder);
                                break;
                            case "Exclusive":
                                // An exclusive power-up is offered only once unlocked, and then
                                // counts as Rare.
                                if (PlayerInventory.IsUnlockedItem(holder))
                                {
                                    _items[Rareness.Rare].Add(holder);
                                }
                                else
                                {
                                    addedToAll = false;
                                }

                                break;
                        }

                        if (addedToAll)
                        {
                            _allItems.Add(holder);
                        }
                    }
                }

                // build random database of animals
                if (PlayerInventory.AllAnimalTypes.Select(t => PlayerInventory.GetAnimalInfo(t).Level).Any(l => l < PlayerInventory.AnimalsMaxLevel))
                {
                    // Same filtering as the power-up pass; unlocked exclusive animals count as
                    // Epic rather than Rare.
                    for (int i = 0; i < GSAnimalConfig.Instance.Rows.Count; i++)
                    {
                        // If level restrictions apply, ignore configs for which the player has not yet reached the specified level.
                        if (obeyLevelRestrictions && CloudOnce.CloudVariables.LevelReached < GSAnimalConfig.Instance.Rows[i]._MinLevelReached)
                        {
                            continue;
                        }

                        string rarity = GSAnimalConfig.Instance.Rows[i]._Rarity;
                        string type = GSAnimalConfig.Instance.rowNames[i];

                        if (!Enum.IsDefined(typeof (AnimalType), type))
                        {
                            continue;
                        }

                        AnimalType animalType = (AnimalType) Enum.Parse(typeof (AnimalType), type);
                        PlayerInventory.ItemLevelInfo info = PlayerInventory.GetAnimalInfo(animalType);
                        if (info.Level == PlayerInventory.AnimalsMaxLevel)
                        {
                            continue;
                        }

                        if (info.Amount >= PlayerInventory.MaxAnimalCards[info.Level])
                        {
                            continue;
                        }

                        bool addedToAll = true;

                        var holder = new ItemHolder(animalType);
                        switch (rarity)
                        {
                            case "Normal":
                                _items[Rareness.Normal].Add(holder);
                                _items[Rareness.Normal].Add(holder);
                                break;
                            case "Rare":
                                _items[Rareness.Rare].Add(holder);
                                _items[Rareness.Rare].Add(holder);
                                break;
                            case "Epic":
                                _items[Rareness.Epic].Add(holder);
                                _items[Rareness.Epic].Add(holder);
                                break;
                            case "Legendary":
                                _items[Rareness.Legendary].Add(holder);
                                _items[Rareness.Legendary].Add(holder);
                                break;
                            case "Exclusive":
                                if (PlayerInventory.IsUnlockedItem(holder))
                                {
                                    _items[Rareness.Epic].Add(holder);
                                    _items[Rareness.Epic].Add(holder);
                                }
                                else
                                {
                                    addedToAll = false;
                                }

                                break;
                        }

                        if (addedToAll)
                        {
                            _allItems.Add(holder);
                            _allItems.Add(holder);
                        }
                    }
                }
            }

            /// <summary>
            /// True when both passes accepted nothing; GetItem must not be called then, because its
            /// last fallback picks from the flat list.
            /// </summary>
            public bool IsEmpty
            {
                get
                {
                    return _allItems.Count == 0;
                }
            }

            /// <summary>
            /// Chooses in three stages, each excluding already selected types by value: a random
            /// entry from the requested pool; failing that, any pooled entry; failing that, any
            /// pooled entry at all, which can repeat a type. Once the allowance is spent the first
            /// two stages offer only unlocked types, but the last ignores that filter. A chosen
            /// type that is not unlocked spends one allowance and is flagged IsNew; pools share
            /// holder objects, so the flag stays on that holder.
            /// </summary>
            public ItemHolder GetItem(Rareness rareness, List<ItemHolder> alreadySelectedItems)
            {
                var relevantItems = _items[rareness]
                    .Where(s => !alreadySelectedItems.Contains(s, ItemHolder.AnimalPowerupComparer));
                if (_maxNewItems <= 0)
                {
                    // if the new item cap is already reached -> strict new item selection
                    relevantItems = relevantItems.Where(PlayerInventory.IsUnlockedItem);
                }

                ItemHolder item = relevantItems.ToList().GetRandomOrNull();

                if (item == null)
                {
                    // no item available, fallback
                    relevantItems = _allItems.Where(s => !alreadySelectedItems.Contains(s, ItemHolder.AnimalPowerupComparer));
                    if (_maxNewItems <= 0)
                    {
                        relevantItems = relevantItems.Where(PlayerInventory.IsUnlockedItem);
                    }

                    var allItems = relevantItems.ToList();
                    if (allItems.Count == 0)
                    {
                        // fallback 2, to avoid nulls, but may have duplicates
                        allItems = new List<ItemHolder>(_allItems);
                    }

                    item = allItems.GetRandom();
                }

                if (!PlayerInventory.IsUnlockedItem(item))
                {
                    _maxNewItems--;
                    item.IsNew = true;
                }

                return item;
            }
        }

        /// <summary>
        /// The constructor picks the kind; the other kind's field keeps its default enum value,
        /// which equality and hashing rely on to compare holders by content.
        /// </summary>
        public class ItemHolder
        {
            public readonly _WildCity.Data.AnimalType Animal;
            public readonly _WildCity.Data.PowerupType Powerup;
            public bool IsAnimal;
            public bool IsNew;

            public ItemHolder(_WildCity.Data.AnimalType animalType)
            {
                IsAnimal = true;
                Animal = animalType;
            }

            public ItemHolder(_WildCity.Data.PowerupType powerupType)
            {
                IsAnimal = false;
                Powerup = powerupType;
            }

            public static IEqualityComparer<ItemHolder> AnimalPowerupComparer
            {
                get
                {
                    return AnimalPowerupComparerInstance;
                }
            }
            public override string ToString()
            {
                return IsAnimal ? Animal.ToString() : Powerup.ToString();
            }

            /// <summary>
            /// Determines whether the specified <see cref="System.Object"/> is equal to the current <see cref="System.Object"/>.
            /// </summary>
            /// <returns>
            /// <c>true</c> if the specified <see cref="System.Object"/> is equal to the current
            /// <see cref="System.Object"/>; otherwise, <c>false</c>.
            /// </returns>
            /// <param name="obj">The <see cref="System.Object"/> to compare with the current
            /// <see cref="System.Object"/>.</param>
            public override bool Equals(object obj)
            {
                if (ReferenceEquals(null, obj)) return false;
                if (ReferenceEquals(this, obj)) return true;
                // The exact-type check makes a derived holder unequal to a base one with the same
                // values.
                if (obj.GetType() != this.GetType()) return false;
                return Equals((ItemHolder)obj);
            }

            /// <summary>
            /// Serves as a hash function for a <see cref="System.Object"/> object.
            /// </summary>
            /// <returns>
            /// A hash code for this instance that is suitable for use in hashing algorithms and data structures such as a hash table.
            /// </returns>
            public override int GetHashCode()
            {
                unchecked
                {
                    // IsAnimal is not hashed, so an animal and a power-up with matching field
                    // values share a hash and are told apart only by Equals.
                    return ((int)Animal * 397) ^ (int)Powerup;
                }
            }

            protected bool Equals(ItemHolder other)
            {
                return IsAnimal == other.IsAnimal && Animal == other.Animal && Powerup == other.Powerup;
            }

            private static readonly IEqualityComparer<ItemHolder> AnimalPowerupComparerInstance = new AnimalPowerupEqualityComparer();
            private sealed class AnimalPowerupEqualityComparer : IEqualityComparer<ItemHolder>
            {
                #region Implementation of IEqualityComparer<in ItemHolder>

                /// <summary>
                /// Determines whether the specified objects are equal.
                /// </summary>
                /// <returns>
                /// true if the specified objects are equal; otherwise, false.
                /// </returns>
                /// <param name="x">The first object of type <paramref name="T"/> to compare.</param>
                /// <param name="y">The second object of type <paramref name="T"/> to compare.</param>
                public bool Equals(ItemHolder x, ItemHolder y)
                {
                    if (ReferenceEquals(x, y)) return true;
                    if (ReferenceEquals(x, null)) return false;
                    if (ReferenceEquals(y, null)) return false;
                    if (x.GetType() != y.GetType()) return false;
                    return x.IsAnimal == y.IsAnimal && x.Animal == y.Animal && x.Powerup == y.Powerup;
                }

                /// <summary>
                /// Returns a hash code for the specified object.
                /// </summary>
                /// <returns>
                /// A hash code for the specified object.
                /// </returns>
                /// <param name="obj">The object for which a hash code is to be returned.</param>
                /// <exception cref="ArgumentNullException">The type of <paramref name="obj"/> is a reference type and <paramref name="obj"/> is null.</exception>
                public int GetHashCode(ItemHolder obj)
                {
                    unchecked
                    {
                        return ((int)obj.Animal * 397) ^ (int)obj.Powerup;
                    }
                }

                #endregion
            }
        }

        #endregion
    }
}
