using _WildCity;
using _WildCity.Data;
using SIS;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WildCity.Host;
using WildCity.Tests.Support;
using Xunit;

namespace WildCity.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void TheAppLoadsTheInventoryAndOpensTheMenuBehindTheLoadingBar()
        {
            QualityManager.CurrentQualityLevel = QualityManager.QualityLevel.Medium; // the quality test ran before
            CloudOnce.CloudVariables.LevelReached = 0;
            StartApp();

            Assert.Equal("Menu", ActiveScene);
            Assert.False(QualityTestRan);
            Assert.True(PlayerInventory.HasLoaded && PlayerInventory.HasAnimal(AnimalType.Tiger));
            var filler = GameObject.Find("BarFiller").GetComponent<Image>();
            Assert.True(filler.fillAmount < 1f);
            Assert.False(UnityEngine.EventSystems.EventSystem.Click("NavShop")); // the bar covers the menu

            EngineLoop.RunFor(2f); // the menu's level map is ready: the bar fills up and makes way
            Assert.Equal(1f, filler.fillAmount, 2);
            Assert.True(GameObject.Find("LoadingBar") == null);
            Assert.True(GameObject.Find("Overlay") == null);
            Assert.True(UnityEngine.EventSystems.EventSystem.Click("NavShop"));
        }

        [Fact]
        public void TheFirstStartMeasuresTheQualityLevelAndLaterStartsApplyIt()
        {
            StartApp(); // 30 frames a second: neither High nor Medium runs under 25 ms a frame
            Assert.True(QualityTestRan);
            Assert.Equal(QualityManager.QualityLevel.Low, QualityManager.CurrentQualityLevel);
            Assert.Equal(0, QualitySettings.GetQualityLevel());

            StartApp(() => 1 / 60f);
            Assert.False(QualityTestRan);
            Assert.Equal(0, QualitySettings.GetQualityLevel());
        }

        [Fact]
        public void TheQualityTestKeepsTheHighestLevelThatRunsUnder25MsAFrame()
        {
            StartApp(() => 1 / 60f);
            Assert.Equal(QualityManager.QualityLevel.High, QualityManager.CurrentQualityLevel);
            Assert.Equal(2, QualitySettings.GetQualityLevel());

            PlayerPrefs.DeleteAll(); // another device: slow at High only
            StartApp(() => QualitySettings.GetQualityLevel() == 2 ? 1 / 30f : 1 / 60f);
            Assert.Equal(QualityManager.QualityLevel.Medium, QualityManager.CurrentQualityLevel);
            Assert.Equal(1, QualitySettings.GetQualityLevel());
        }
    }
}
