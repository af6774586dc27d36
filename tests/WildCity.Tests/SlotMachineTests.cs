using System.Collections.Generic;
using System.Linq;
using Google2u;
using THUtils;
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WildCity.Host;
using WildCity.Tests.Support;
using Xunit;
using static WildCity.Host.Wiring;

namespace WildCity.Tests
{
    // The slot machine of the run tab (a spin for coins or for an ad) and what it pays.
    public class SlotMachineTests : MenuTest
    {
        // The coins of GSBoxConfig's Slotmachine_1 to _5: what 1 to 5 equal pictures pay.
        static readonly int[] Payouts = { 5, 100, 250, 1000, 100000 };

        Button Control(string field) { return Get<Button>(Scene.SlotMachine, field); }

        /// <summary>
        /// The back button is disabled only while the reels turn, so it tells whether the machine
        /// is spinning.
        /// </summary>
        bool Spinning { get { return !Control("_backButton").interactable; } }

        void OpenSlotMachine(int coins)
        {
            SaveProgress(3, coins);
            OpenMenu();
            Assert.True(Tap("SlotmachineButton"));
            Assert.True(Scene.SlotMachine.gameObject.activeSelf);
        }

        // A paid spin until the reels stop: what it paid, shown as the win and as that many equal pictures on the reels,
        // highlighted when more than one.
        int Spin()
        {
            int coins = PlayerInventory.Coins;
            Assert.True(Tap("Spin"));
            // A spin costs 50 coins.
            Assert.Equal(coins - 50, PlayerInventory.Coins);
            Assert.True(Spinning);
            Assert.False(Control("_spinButton").interactable);
            Assert.True(EngineLoop.RunUntil(() => !Spinning, 600));
            // The win is counted with the cost added back. For example, 200000 coins, less 50 for
            // the spin, plus a win of 100 gives 200050. Then 200050 - 200000 + 50 = 100.
            int paid = PlayerInventory.Coins - coins + 50;
            Assert.Equal("+" + paid.ToStringWithThousandSeperator(), Get<Text>(Scene.SlotMachine, "_winGoldText").text);
            Assert.True(Control("_spinButton").interactable);
            Assert.False(Control("_getPrizeButton").gameObject.activeSelf);
            // A win of Payouts[i] means i + 1 equal pictures. A win not in Payouts gives 0.
            int same = System.Array.IndexOf(Payouts, paid) + 1;
            // Each reel shows the picture whose anchored y is within 1 of the reel's centre.
            var shown = Get<RectTransform[]>(Scene.SlotMachine, "_slotParents")
                .Select(r => r.GetComponentsInChildren<SlotImage>().Single(i => Mathf.Abs(((RectTransform)i.transform).anchoredPosition.y) < 1f).Image.sprite.name);
            Assert.Equal(same, shown.GroupBy(n => n).Max(g => g.Count()));
            // Highlights light up only for two or more equal pictures.
            Assert.Equal(same > 1 ? same : 0, Get<Image[]>(Scene.SlotMachine, "_highlights").Count(h => h.enabled));
            return paid;
        }

        // The win is drawn from GSSlotmachineConfig's probabilities: a seed that falls in each range pays that range's
        // win. One of the second to fourth spins is a staged win of four.
        [Fact]
        public void SlotMachineSpinsForCoinsAndPaysByItsProbabilities()
        {
            OpenSlotMachine(200000);
            Assert.Equal("50", Get<Text>(Scene.SlotMachine, "_spinCostText").text);
            EngineLoop.FrameTime = 0.1f;
            Random.InitState(1);
            var paid = new List<int>();
            while (paid.Count == 0 || PlayerPrefs.GetInt("sc", 1) <= PlayerPrefs.GetInt("sw", -1)) paid.Add(Spin());
            Assert.InRange(paid.Count, 2, 4);
            // The staged win is four equal pictures, Payouts[3] = 1000.
            Assert.Equal(1000, paid.Last());
            Assert.Single(Log, l => l.StartsWith("[GameAnalytics] design slot:staged4:paid"));

            var probabilities = GSSlotmachineConfig.Instance.GetRow(GSSlotmachineConfig.rowIds.Setting)._Probabilities;
            for (int same = 1; same <= probabilities.Count; same++)
            {
                // Cumulative range in percent. For example, probabilities 50 and 30 give (0, 50]
                // for one picture and (50, 80] for two.
                float from = probabilities.Take(same - 1).Sum(), to = from + probabilities[same - 1];
                // First throws if no seed below 100000 draws into the range.
                int seed = Enumerable.Range(0, 100000).First(s =>
                {
                    Random.InitState(s);
                    float r = Random.value * 100;
                    return r > from && r <= to;
                });
                // Seeding again makes the spin start from the value just checked.
                Random.InitState(seed);
                Assert.Equal(Payouts[same - 1], Spin());
            }

            Assert.True(Tap("SlotBack"));
            EngineLoop.RunFor(1f);
            Assert.False(Scene.SlotMachine.gameObject.activeSelf);
        }

        // Without the coins for a spin, the no-funds popup's way to the shop closes the slot machine on the shop.
        [Fact]
        public void TheMissingCoinsForASpinLeadToTheShop()
        {
            // 30 coins are short of the 50 a spin costs.
            OpenSlotMachine(30);
            Assert.True(Tap("Spin"));
            Assert.True(Tap("ToShop"));
            Assert.False(Scene.SlotMachine.gameObject.activeSelf);
            Assert.Equal(MainMenuController.MENU_TAB_SHOP, Scene.MainMenu.CurrentTabIndex);
            // Closing on the shop spends nothing.
            Assert.Equal(30, PlayerInventory.Coins);
        }

        // An ad (AdManager) gives a free spin (a paid one asks for the coins missing, in front of the slot machine): the
        // menu takes no touches while it plays; the next ad spin comes after GSTimingConfig's wait.
        [Fact]
        public void AnAdGivesAFreeSpin()
        {
            OpenSlotMachine(0);
            Assert.True(Tap("Spin"));
            // With no coins, the paid spin opens the no-funds popup. Once it is closed, the ad
            // button is reachable.
            Assert.True(Tap(Get<Button>(Scene.NoFunds, "_closeButton")));
            var ad = Control("_spinButtonAd");
            Assert.True(ad.gameObject.activeSelf && ad.interactable);
            Random.InitState(1);
            Assert.True(EventSystem.Click(ad.gameObject));
            // Touches are blocked while the ad plays; one step ends it.
            Assert.False(Scene.Input.gameObject.activeSelf);
            Assert.Equal(LanguageManager.Instance.GetTextValue("Ad.Slotmachine"), Get<Text>(AdManager.Instance, "_text").text);
            EngineLoop.Step();
            Assert.True(Scene.Input.gameObject.activeSelf);
            Assert.Contains("[GameAnalytics] design adwatched:slotmachine:success = 1", Log);
            Assert.True(Spinning);
            Assert.True(EngineLoop.RunUntil(() => !Spinning, 600));
            // Starting from 0 coins, the free spin leaves exactly its win.
            Assert.Contains(PlayerInventory.Coins, Payouts);
            Assert.Contains(Log, l => l.StartsWith("[GameAnalytics] design slot:") && l.EndsWith(":ad = 1"));
            Assert.True(ad.interactable);
        }
    }
}
