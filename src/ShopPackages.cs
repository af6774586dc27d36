/*
 * Manages one-time purchase packages: which can be offered, which have been bought, and what a
 * purchase grants. Bought package ids are kept in PlayerPrefs as comma-separated lists under two
 * keys. SetPackBought writes the cloud list and raises the account value; the shop list is written
 * only by this component's purchase handler. GetRandomValidOffer picks a random unbought package
 * that passes its level and date checks, at most once per configured number of hours. A successful
 * purchase of a configured package records it in both lists, opens its content box as a reward and
 * saves through the cloud manager.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using _WildCity.Rewards;
using CloudOnce;
using SIS;
using THUtils;
using UnityEngine;

public class ShopPackages : Singleton<ShopPackages>
{
    // The product ids of the packages in the shop's catalogue.
    public enum Packages
    {
        /// <summary>
        /// None is returned when there is no offer and is skipped in every lookup.
        /// </summary>
        None,
        starterPackage,
        winterPackage
    }

    [Serializable]
    public class PackageSetup
    {
        public Packages Package;
        public IAPItem Prefab;
        /// <summary>
        /// Name handed to RewardBoxFactory.CreateTutorialBox when the package is bought.
        /// </summary>
        public string ContentBox;
        public int MinLevelReached;
        /// <summary>
        /// The start and end form a yearly month/day window, checked in OfferCanBeShown.
        /// </summary>
        public int StartMonth = 1;
        public int StartDay = 1;
        public int EndMonth = 12;
        public int EndDay = 31;
    }

    private const string BoughtCloudKey = "ShopPackages.BoughtCloud";
    private const string BoughtShopKey = "ShopPackages.BoughtShop";
    private const string LastOfferKey = "ShopPackages.LastOffer";

    [SerializeField] private List<PackageSetup> _packages = new List<PackageSetup>();
    /// <summary>
    /// Minimum gap between two offers returned by GetRandomValidOffer.
    /// </summary>
    [SerializeField] private float _hoursBetweenOffers = 24f;

    protected override void Awake()
    {
        base.Awake();
        IAPManager.purchaseSucceededEvent += OnPurchaseSucceeded;
    }

    protected override void OnDestroy()
    {
        IAPManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
        base.OnDestroy();
    }

    public static void SetPackBought(Packages package)
    {
        AddToList(BoughtCloudKey, package.ToString());
        // The account value rises on every call, even when the id was already in the list.
        CloudVariables.AccountValue++;
    }

    public static bool IsPackBoughtCloud(Packages package)
    {
        return IsPackBoughtCloud(package.ToString());
    }

    public static bool IsPackBoughtCloud(string packageId)
    {
        return GetList(BoughtCloudKey).Contains(packageId);
    }

    public static bool IsPackBoughtShop(Packages package)
    {
        return IsPackBoughtShop(package.ToString());
    }

    public static bool IsPackBoughtShop(string packageId)
    {
        return GetList(BoughtShopKey).Contains(packageId);
    }

    public bool OfferCanBeShown(string packageId)
    {
        PackageSetup setup = GetSetup(packageId);
        // An unknown id, or a reached level below the package's minimum, means no offer.
        if (setup == null || CloudVariables.LevelReached < setup.MinLevelReached)
        {
            return false;
        }

        DateTime now = DateTime.Now;
        int today = now.Month * 100 + now.Day;
        int start = setup.StartMonth * 100 + setup.StartDay;
        int end = setup.EndMonth * 100 + setup.EndDay;
        // Example: a window from Dec 1 to Jan 31 gives start 1201 and end 131, which wraps. Dec 20
        // (1220) and Jan 5 (105) pass; Feb 2 (202) fails.
        return start <= end ? today >= start && today <= end : today >= start || today <= end;
    }

    public Packages GetRandomValidOffer()
    {
        DateTime lastOffer;
        // The date is parsed round-trip to match the "o" format written below. An empty or
        // unparsable value skips the cooldown. With 24 hours and a last offer 10 hours ago, None
        // is returned.
        if (DateTime.TryParse(PlayerPrefs.GetString(LastOfferKey, string.Empty), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out lastOffer) &&
            (DateTime.Now - lastOffer).TotalHours < _hoursBetweenOffers)
        {
            return Packages.None;
        }

        // Duplicate entries in _packages appear twice here and so double that package's chance of
        // being picked.
        List<Packages> valid = _packages
            .Select(p => p.Package)
            .Where(p => p != Packages.None && !IsPackBoughtCloud(p) && !IsPackBoughtShop(p) && OfferCanBeShown(p.ToString()))
            .ToList();
        if (valid.Count == 0)
        {
            return Packages.None;
        }

        // The timestamp is stored only when a package is actually returned, so an empty result
        // does not start the cooldown.
        PlayerPrefs.SetString(LastOfferKey, DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
        // The integer Random.Range excludes its upper bound, so the index stays within the list.
        return valid[UnityEngine.Random.Range(0, valid.Count)];
    }

    public IAPItem InstantiateIAPPrefab(Packages package)
    {
        return InstantiateIAPPrefab(package.ToString());
    }

    public IAPItem InstantiateIAPPrefab(string packageId)
    {
        PackageSetup setup = GetSetup(packageId);
        if (setup == null)
        {
            Debug.LogError("ShopPackages: no shop item for package " + packageId);
            return null;
        }
        return Instantiate(setup.Prefab);
    }

    private void OnPurchaseSucceeded(string productId)
    {
        // Products that are not configured packages are left to other purchase handlers.
        PackageSetup setup = GetSetup(productId);
        if (setup == null)
        {
            return;
        }

        // The shop list records only purchases made through this handler; SetPackBought adds the
        // cloud entry and account value.
        AddToList(BoughtShopKey, productId);
        SetPackBought(setup.Package);
        RewardBoxesInventory.Instance.OpenBox(RewardBoxFactory.CreateTutorialBox(setup.ContentBox));
        Singleton<CloudManager>.Instance.Save();
    }

    private PackageSetup GetSetup(string packageId)
    {
        // Compares the enum name with the id, case-sensitively, and takes the first match.
        return _packages.FirstOrDefault(p => p.Package != Packages.None && p.Package.ToString() == packageId);
    }

    private static List<string> GetList(string key)
    {
        // An absent key yields an empty list; RemoveEmptyEntries drops blank segments between
        // commas.
        return PlayerPrefs.GetString(key, string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
    }

    private static void AddToList(string key, string packageId)
    {
        List<string> list = GetList(key);
        // Ids already in the list are not written again.
        if (!list.Contains(packageId))
        {
            list.Add(packageId);
            PlayerPrefs.SetString(key, string.Join(",", list.ToArray()));
        }
    }
}
