using System.Linq;
using _WildCity;
using _WildCity.Data;
using _WildCity.Map;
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
        // The program, as a player runs it with the example input (host/example.txt): the first start plays the first
        // level's intro, the back key pauses and then leaves for the menu, whose start button plays the level again,
        // and a pause and the back key return to the menu. Each button the input taps can be tapped.
        [Fact]
        public void TheProgramGoesFromTheStartThroughTheMenuIntoALevelAndBack()
        {
            // The input file is read from the test's output folder, so example.txt has to be
            // copied there with the build.
            var screens = RunProgram(System.IO.File.ReadAllText(System.IO.Path.Combine(System.AppContext.BaseDirectory, "example.txt")));
            // Any line starting "> no button" fails the test, so every button named in the input
            // has to be found.
            Assert.DoesNotContain(screens, l => l.StartsWith("> no button"));
            // Substring(9) drops the 9 characters of "> scene: ". Trim() drops the '\r' that
            // Split('\n') can leave at the end of a line.
            Assert.Equal(new[] { "Game", "Menu", "Game", "Game", "Menu" }, screens.Where(l => l.StartsWith("> scene: ")).Select(l => l.Substring(9).Trim()));
            // These counts are taken from the end of the output, so adding or removing lines at
            // the end of example.txt moves them.
            Assert.Contains("ResumeButton", screens[screens.Count - 5]); // paused
            Assert.Contains("StartButton", screens[screens.Count - 2]);
            // Level number 0 is the first level.
            Assert.Equal(0, MapManager.StartupParameters.LevelNumber);
        }

        // The languages share one name: screen numbers them with the text each shows and click takes the number. A
        // tap on the volume slider sets it where the finger goes down. A swipe moves the finger in steps, so the menu
        // follows it to the next tab; the home key sends the app to the background and back, and the reminder is scheduled.
        [Fact]
        public void TheProgramTapsOneOfTheSameNamedButtonsSetsTheVolumeSwipesToTheNextTabAndGoesHome()
        {
            // A quality level is already set, as on a device that has run the quality test, so
            // this start skips it.
            QualityManager.CurrentQualityLevel = QualityManager.QualityLevel.Medium;
            CloudOnce.CloudVariables.LevelReached = 1;
            var screens = RunProgram("wait 3\nclick Ok\nclick SettingsButton\nclick LanguageButton\nscreen\nclick LanguageTemplate(Clone) 1\n" +
                "click VolumeSlider\ntap VolumeSlider 0.2\nclick Notifications\nclick Close\nswipe left\nhome\nscreen\n");

            Assert.DoesNotContain(screens, l => l.StartsWith("> no button"));
            // screens[1] is the second "> " line printed. The languages are numbered by where they
            // appear in the list, not by their names.
            Assert.Contains("LanguageTemplate(Clone) 1 (Deutsch), LanguageTemplate(Clone) 2 (English)", screens[1]);
            Assert.Equal("de", SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
            // The volume is compared to 3 decimal places, so a value that rounds to 0.200 passes.
            Assert.Equal(0.2f, GameSettings.Instance.Volume, 3);
            Assert.Equal(MainMenuController.MENU_TAB_MAP, MainMenuController.Instance.CurrentTabIndex);
            Assert.Single(UTNotifications.Manager.Instance.ScheduledNotifications);
        }

        // Program.Main with that input; the lines it printed for the player.
        static System.Collections.Generic.List<string> RunProgram(string input)
        {
            var output = new System.IO.StringWriter();
            var stdin = System.Console.In;
            var stdout = System.Console.Out;
            System.Console.SetIn(new System.IO.StringReader(input));
            System.Console.SetOut(output);
            // The program keeps its saved data in this test's own folder.
            try { Program.Main(new[] { "--data", Application.persistentDataPath }); }
            finally
            {
                // The console is restored in finally, so a Main that throws does not leave later
                // tests reading this input or writing to this StringWriter.
                System.Console.SetIn(stdin);
                System.Console.SetOut(stdout);
            }
            // Only the lines that start with "> " are kept. Any other output is dropped.
            return output.ToString().Split('\n').Where(l => l.StartsWith("> ")).ToList();
        }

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
            // Right after the start the bar is still filling.
            Assert.True(filler.fillAmount < 1f);
            Assert.False(UnityEngine.EventSystems.EventSystem.Click("NavShop")); // the bar covers the menu

            EngineLoop.RunFor(2f); // the menu's level map is ready: the bar fills up and makes way
            Assert.Equal(1f, filler.fillAmount, 2);
            // GameObject.Find returns null for inactive objects too, so this passes whether the
            // bar was destroyed or only hidden.
            Assert.True(GameObject.Find("LoadingBar") == null);
            Assert.True(GameObject.Find("Overlay") == null);
            Assert.True(UnityEngine.EventSystems.EventSystem.Click("Ok")); // the free lives' popup window
            Assert.True(UnityEngine.EventSystems.EventSystem.Click("NavShop"));
        }

        [Fact]
        public void TheFirstStartKeepsTheHighestQualityLevelUnder25MsAFrameAndLaterStartsApplyIt()
        {
            // Level 2 is High here. At High a frame takes 1/30 s (about 33 ms), which is over 25
            // ms. At Medium (level 1) it takes 1/60 s (about 17 ms), so Medium is kept.
            StartApp(() => QualitySettings.GetQualityLevel() == 2 ? 1 / 30f : 1 / 60f); // slow at High only
            Assert.True(QualityTestRan);
            Assert.Equal(QualityManager.QualityLevel.Medium, QualityManager.CurrentQualityLevel);
            Assert.Equal(1, QualitySettings.GetQualityLevel());

            // The second start sees the level chosen on the first start and keeps level 1.
            StartApp(() => 1 / 60f); // fast enough for High now, but not measured again
            Assert.False(QualityTestRan);
            Assert.Equal(1, QualitySettings.GetQualityLevel());
        }
    }
}
