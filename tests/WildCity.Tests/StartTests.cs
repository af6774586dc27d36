using _WildCity;
using _WildCity.Data;
using SIS;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WildCity.Tests.Support;
using Xunit;

namespace WildCity.Tests
{
    public class StartTests : StartScenes
    {
        [Fact]
        public void TheAppLoadsTheInventoryAndOpensTheMenuBehindTheLoadingBar()
        {
            QualityManager.CurrentQualityLevel = QualityManager.QualityLevel.Medium; // the quality test ran before
            StartApp();

            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.Equal(0, PerformanceTestLoads);
            Assert.True(PlayerInventory.HasAnimal(AnimalType.Tiger));
            Assert.NotNull(CloudManager.Instance);
            Assert.NotNull(GameSettings.Instance);
            Assert.NotNull(AudioManager.Instance);
            Assert.NotNull(LocalNotificationsManager.Instance);
            Assert.NotNull(AppRatePopup.Instance);
            Assert.NotNull(IAPListener.Instance);

            var filler = GameObject.Find("BarFiller").GetComponent<Image>();
            EngineLoop.RunFor(1f);
            Assert.InRange(filler.fillAmount, 0.39f, 0.46f); // the bar follows the loading progress (0.4)
            Assert.True(GameObject.Find("Overlay") != null);

            AppStartManager.LoadingProgress = 1f; // the menu's level map is ready (LevelSelectionMenu sets it)
            EngineLoop.RunFor(2f);
            Assert.InRange(filler.fillAmount, 0.99f, 1.01f);
            Assert.True(GameObject.Find("LoadingBar") == null);
            Assert.True(GameObject.Find("Overlay") == null);
        }

        [Fact]
        public void TheFirstStartMeasuresTheQualityLevelAndLaterStartsApplyIt()
        {
            StartApp(); // 30 frames a second: neither High nor Medium runs under 25 ms a frame
            Assert.Equal(1, PerformanceTestLoads);
            Assert.Equal(1, MenuLoads);
            Assert.Equal(QualityManager.QualityLevel.Low, QualityManager.CurrentQualityLevel);
            Assert.Equal(0, QualitySettings.GetQualityLevel());

            StartApp(() => 1 / 60f);
            Assert.Equal(1, PerformanceTestLoads);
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
