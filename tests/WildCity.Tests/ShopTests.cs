using System;
using System.Collections.Generic;
using System.Linq;
using _WildCity.Data;
using SIS;
using UnityEngine;
using UnityEngine.UI;
using WildCity.Host;
using WildCity.Tests.Support;
using Xunit;
using static WildCity.Host.Wiring;
using Packages = ShopPackages.Packages;

namespace WildCity.Tests
{
    // The shop tab: lives for coins, real-money products (unpaid unless the store charges), special offers and the
    // starter pack, and the no-funds popup.
    public class ShopTests : MenuTest
    {
        /// <summary>
        /// Throws unless exactly one child of the row sells the product.
        /// </summary>
        static Transform Item(Transform row, string productId)
        {
            return row.Cast<Transform>().Single(t => t.GetComponent<IAPItem>().productId == productId);
        }

        static bool Buy(Transform row, string productId) { return Tap(Item(row, productId).Find("BuyButton")); }

        static Text Price(Transform row, string productId) { return Item(row, productId).Find("BuyButton/Price").GetComponent<Text>(); }

        void OpenShop()
        {
            Assert.True(Tap("NavShop"));
            // One second lets the shop tab finish opening.
            EngineLoop.RunFor(1f);
        }

        [Fact]
        public void LivesAreBoughtWithCoinsInTheShop()
        {
            // The player has 25000 coins and no lives. After a 20,000-coin buy, 5000 coins are
            // left.
            SaveProgress(6, 25000, 0);
            OpenMenu();
            OpenShop();
            Assert.Equal("25", Item(Scene.LifeItems, "smallLifePack").Find("Amount").GetComponent<Text>().text);
            Assert.True(Buy(Scene.LifeItems, "smallLifePack"));
            Assert.True(Scene.BuyItem.IsShown());
            Assert.Equal("25 lives to keep your run going.", Get<Text>(Scene.BuyItem, "_descriptionText").text);
            Assert.Equal("20,000", Get<Text>(Scene.BuyItem, "_priceText").text);
            Assert.True(Tap("BuyItem"));
            Assert.False(Scene.BuyItem.IsShown());
            Assert.Equal(25, PlayerInventory.Lifes);
            Assert.Equal(5000, PlayerInventory.Coins);
            // The lives text is read only after three seconds.
            EngineLoop.RunFor(3f);
            Assert.Equal("25", Scene.LivesText.text);
            // the prices the coins left do not pay are red
            Assert.Equal(Color.red, Price(Scene.LifeItems, "smallLifePack").color);
            Assert.Equal(new Color(1f, 1f, 1f, 1f), Price(Scene.LifeItems, "miniLifePack").color);
        }

        // NoFundsPopup: it tells the coins missing and leads to the coins; once bought there, what was asked is done,
        // once; coins got otherwise buy nothing; closed, it gives up.
        [Fact]
        public void MissingCoinsBoughtInTheShopCompleteThePurchaseOnce()
        {
            // With 15000 coins, 5,000 are missing from the 20,000 price.
            SaveProgress(6, 15000, 0);
            OpenMenu();
            OpenShop();
            Assert.True(Buy(Scene.LifeItems, "smallLifePack"));
            Assert.True(Tap("BuyItem"));
            Assert.True(Scene.NoFunds.IsShown());
            Assert.Equal("5,000", Get<Text>(Scene.NoFunds, "_missingCoinsText").text);
            Assert.Equal(0, PlayerInventory.Lifes);
            Assert.True(Tap("ToShop"));
            Assert.False(Scene.NoFunds.IsShown());
            Assert.Equal(MainMenuController.MENU_TAB_SHOP, Scene.MainMenu.CurrentTabIndex);
            // These 20000 coins did not come from the no-funds way, so they must not complete the
            // waiting purchase.
            PlayerInventory.AddCoins(20000, "Test");
            Assert.Equal(0, PlayerInventory.Lifes);

            // a coin pack the store charges for
            Assert.True(Buy(Scene.CoinItems, "coinpack_small"));
            Assert.Equal(35000, PlayerInventory.Coins);
            // 35000 plus the pack's 8000 coins, minus the 20000 for the lives, leaves 23000.
            Assert.True(IAPManager.CompletePurchaseForTest("coinpack_small"));
            Assert.Equal(25, PlayerInventory.Lifes);
            Assert.Equal(23000, PlayerInventory.Coins);
            // A second completion adds coins only: the lives stay at 25.
            Assert.True(IAPManager.CompletePurchaseForTest("coinpack_small"));
            Assert.Equal(25, PlayerInventory.Lifes);

            Assert.True(Buy(Scene.LifeItems, "mediumLifePack"));
            Assert.True(Tap("BuyItem"));
            // Closing the no-funds popup gives up the medium lives purchase.
            Assert.True(Tap("closeButton"));
            Assert.False(Scene.NoFunds.IsShown());
            Assert.True(IAPManager.CompletePurchaseForTest("coinpack_medium"));
            Assert.Equal(25, PlayerInventory.Lifes);
            // 23000 + 8000 from the second small pack + 45000 from the medium pack = 76000, with
            // no lives bought.
            Assert.Equal(76000, PlayerInventory.Coins);
        }

        // Coin packs and packages are bought for real money: tapped, the store does not charge and nothing is given.
        // What a completed purchase gives: the pack's coins; the package's box opened at once, the offer gone.
        [Fact]
        public void RealMoneyProductsAreGivenOnlyWhenPaid()
        {
            // No coins and no lives, as the checks after the taps show.
            SaveProgress(6);
            OpenMenu();
            OpenShop();
            var offers = Scene.SpecialOffers.IAPItems;
            Assert.Contains("starterPackage", offers.Keys);
            // Whether the winter offer is listed depends on today's date.
            Assert.Equal(Scene.ShopPackages.OfferCanBeShown("winterPackage"), offers.ContainsKey("winterPackage"));
            foreach (Transform pack in Scene.CoinItems) Assert.True(Tap(pack.Find("BuyButton")));
            // ToList: the loop must not read the live dictionary while taps may change it.
            foreach (var offer in offers.Values.ToList()) Assert.True(Tap(offer.transform.Find("BuyButton")));
            // The 1.1 seconds let the shop react to the taps before the checks.
            EngineLoop.RunFor(1.1f);
            Assert.Equal(0, PlayerInventory.Coins);
            Assert.Equal(0, PlayerInventory.Lifes);
            Assert.False(PlayerInventory.HasAnimal(AnimalType.Elephant));
            Assert.False(ShopPackages.IsPackBoughtShop(Packages.starterPackage));
            Assert.Contains("starterPackage", offers.Keys);

            Assert.True(IAPManager.CompletePurchaseForTest("coinpack_medium"));
            Assert.Equal(45000, PlayerInventory.Coins);
            // The starter package's box adds 15000 coins (60000 - 45000), 15 lives and the
            // elephant.
            Assert.True(IAPManager.CompletePurchaseForTest("starterPackage"));
            OpenAllItems();
            Assert.Equal(60000, PlayerInventory.Coins);
            Assert.Equal(15, PlayerInventory.Lifes);
            Assert.True(PlayerInventory.HasAnimal(AnimalType.Elephant));
            Assert.True(ShopPackages.IsPackBoughtCloud(Packages.starterPackage) && ShopPackages.IsPackBoughtShop(Packages.starterPackage));
            EngineLoop.RunFor(1.1f);
            // A bought offer is gone from the list after 1.1 seconds.
            Assert.DoesNotContain("starterPackage", offers.Keys);

            // with no offer left, the special offers are hidden
            foreach (var id in offers.Keys.ToList())
            {
                Assert.True(IAPManager.CompletePurchaseForTest(id));
                OpenAllItems();
            }
            EngineLoop.RunFor(1.1f);
            Assert.Empty(offers);
            Assert.False(Get<GameObject>(Scene.SpecialOffers, "_specialOfferContainer").activeSelf);
        }

        /// <summary>
        /// Only the month and day of from and to are kept; the year plays no part.
        /// </summary>
        static ShopPackages.PackageSetup Offer(Packages package, int minLevel, DateTime from, DateTime to)
        {
            return new ShopPackages.PackageSetup { Package = package, MinLevelReached = minLevel, StartMonth = from.Month, StartDay = from.Day, EndMonth = to.Month, EndDay = to.Day };
        }

        // ShopPackages: a package is offered from its level and within its days (a range may run over the year's
        // end; the winter offer lasts as long as the winter); a popup offers one at most once in 24 hours, and none that
        // is bought. The game's day is today or, past midnight, tomorrow.
        [Fact]
        public void OffersFollowLevelDaysAndPurchases()
        {
            SaveProgress(6);
            OpenMenu();
            var shop = Scene.ShopPackages;
            var today = DateTime.Today;
            var winter = Get<List<ShopPackages.PackageSetup>>(shop, "_packages").Single(p => p.Package == Packages.winterPackage);
            var season = Get<List<SeasonSettings.SeasonSetup>>(SeasonSettings.Instance, "_seasons").Single(p => p.Season == SeasonSettings.Season.Winter);
            // The winter offer must end on the day the winter season ends.
            Assert.Equal((season.EndMonth, season.EndDay), (winter.EndMonth, winter.EndDay));
            // Replaces the shop's package list with a single winter offer.
            bool Shown(DateTime from, DateTime to, int minLevel = 0)
            {
                Set(shop, "_packages", new List<ShopPackages.PackageSetup> { Offer(Packages.winterPackage, minLevel, from, to) });
                return shop.OfferCanBeShown("winterPackage");
            }
            // Level 6 meets a minimum of 6 but not of 7.
            Assert.True(Shown(today, today.AddDays(1), 6));
            Assert.False(Shown(today, today.AddDays(1), 7));
            // 31 December to 30 December runs over the year's end and covers every day, so this
            // holds on any date.
            Assert.True(Shown(new DateTime(1, 12, 31), new DateTime(1, 12, 30)));
            // Today+2 to yesterday, running over the year's end, leaves out both today and
            // tomorrow. So neither possible game day is inside it.
            Assert.False(Shown(today.AddDays(2), today.AddDays(-1)));
            // An unknown package name is never offered.
            Assert.False(shop.OfferCanBeShown("None"));

            Set(shop, "_packages", new List<ShopPackages.PackageSetup>
            {
                Offer(Packages.starterPackage, 0, today, today.AddDays(1)), Offer(Packages.winterPackage, 7, today, today.AddDays(1))
            });
            // Until LastOffer is moved back 25 hours, no offer is picked.
            Assert.Equal(Packages.None, shop.GetRandomValidOffer());
            PlayerPrefs.SetString("ShopPackages.LastOffer", DateTime.Now.AddHours(-25).ToString("o"));
            // Winter needs level 7, so only the starter package is valid. Picking it resets the 24
            // hours, so the next call gives None.
            Assert.Equal(Packages.starterPackage, shop.GetRandomValidOffer());
            Assert.Equal(Packages.None, shop.GetRandomValidOffer());
            PlayerPrefs.SetString("ShopPackages.LastOffer", DateTime.Now.AddHours(-25).ToString("o"));
            // Even with 24 hours passed, a bought package is not offered.
            ShopPackages.SetPackBought(Packages.starterPackage);
            Assert.Equal(Packages.None, shop.GetRandomValidOffer());
        }

        // At the menu's start a valid offer comes in the starter pack popup, once a day; its buy button asks the store
        // (unpaid here: nothing is given) and closes it.
        [Fact]
        public void StarterPackIsOfferedOnceADay()
        {
            SaveProgress(6);
            // No LastOffer means an offer is due. The seed makes the random pick repeat from run
            // to run.
            PlayerPrefs.DeleteKey("ShopPackages.LastOffer");
            UnityEngine.Random.InitState(1);
            OpenMenu();
            var panel = Get<GameObject>(Scene.StarterPack, "_panel");
            Assert.True(panel.activeSelf);
            var offer = Scene.StarterPack.GetComponentInChildren<IAPItem>();
            Assert.True(Scene.ShopPackages.OfferCanBeShown(offer.productId));
            // The popup covers the menu, so the start button takes no tap.
            Assert.False(Tap(Scene.StartButton));
            Assert.True(Tap(offer.transform.Find("BuyButton")));
            Assert.False(panel.activeSelf);
            Assert.Null(Scene.StarterPack.GetComponentInChildren<IAPItem>());
            Assert.False(ShopPackages.IsPackBoughtShop(offer.productId));
            Assert.Equal(0, PlayerInventory.Coins);

            // Back from a run on the same day, the popup does not come again.
            BackFromRun();
            Assert.False(Get<GameObject>(Scene.StarterPack, "_panel").activeSelf);
        }
    }
}
