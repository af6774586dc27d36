using CloudOnce;
using SIS;
using UnityEngine;
using WildCity.Host;
using WildCity.Tests.Support;
using Xunit;

namespace WildCity.Tests
{
    // Continue: an animal caught from row 10 on may be revived for lives on the continue screen, before its countdown
    // runs out; otherwise the results come.
    public class ContinueTests : RunEndTest
    {
        public ContinueTests()
        {
            // xUnit builds the class anew for each test, so every test here starts at level
            // reached 4.
            CloudVariables.LevelReached = 4;
        }

        [Fact]
        public void DyingFarIntoALevelOffersAContinueThatSpendsALifeToReviveAndGoOn()
        {
            PlayerInventory.AddLifes(3, "test");
            StartLevel(5, 1, empty: true);
            // Row 12 is past row 10, so the continue screen is offered rather than the results.
            DieAtRow(12);

            Assert.True(Scene.ContinueMenu.gameObject.activeSelf);
            // The game stands still (timeScale 0) while the continue screen is up.
            Assert.Equal(0f, Time.timeScale);
            Assert.Equal("1x", Text("LifeCost"));
            Assert.True(Click("ContinueButton"));
            EngineLoop.Run(3);

            Assert.Equal(2, PlayerInventory.Lifes);
            Assert.False(Player.IsDead);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(Scene.ContinueMenu.gameObject.activeSelf);
            Assert.False(Scene.ResultsMenu.gameObject.activeSelf);
            Assert.True(Player.LogicalPosition > 12);
            int score = Scene.ScoreManager.ScoreLevel;
            EngineLoop.RunFor(0.5f);
            Tap();
            EngineLoop.Run(10);
            // One tap after the revive moves the animal on one row, which adds exactly one point.
            Assert.Equal(score + 1, Scene.ScoreManager.ScoreLevel);
        }

        // Without lives the continue button offers the smallest life pack for coins, and without coins the coin pack
        // that pays for it (real money, unpaid until the store completes it); once bought, the animal is revived.
        [Fact]
        public void ContinuingWithoutLivesOffersAPackInsteadAndRevivesOnlyOnceItIsBought()
        {
            StartLevel(5, 1, empty: true);
            DieAtRow(12);

            Assert.False(Shown("BuyLifesCoinsButton"));
            Assert.True(Click("ContinueButton"));
            EngineLoop.Run(3);
            Assert.True(Player.IsDead);
            Assert.True(Shown("UseCoinsPanel"));
            Assert.False(Shown("ContinuePanel"));
            Assert.Equal("+5", Text("PlusLifes"));
            // 5 lives for 4,500 coins, more than the 0 coins the player has.
            Assert.Equal("4,500", Text("CoinsCost"));

            Assert.True(Click("BuyLifesCoinsButton"));
            EngineLoop.Run(3);
            Assert.True(Shown("UseMoneyPanel"));
            Assert.False(Shown("CloseButton"));
            Assert.Equal("0.99 €", Text("MoneyCost"));
            Assert.True(Click("BuyLifesMoneyButton"));
            EngineLoop.RunFor(1f);
            Assert.True(Player.IsDead);
            // The coins stay at 0 and the animal stays dead until the store completes the
            // purchase.
            Assert.Equal(0, PlayerInventory.Coins);

            Assert.True(IAPManager.CompletePurchaseForTest("coinpack_small"));
            EngineLoop.Run(5);
            Assert.False(Player.IsDead);
            // The 8000-coin pack pays the 4500 for the lives, and 3500 are left.
            Assert.Equal(8000 - 4500, PlayerInventory.Coins);
            // 5 lives bought, one of them spent on the revive.
            Assert.Equal(5 - 1, PlayerInventory.Lifes);
            Assert.False(Scene.ContinueMenu.gameObject.activeSelf);
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
