/*
 * Drives the app through its menu and pause events and checks which local notifications the shared
 * notification manager holds after each pause. Scheduled reduces that list to sorted ids so a
 * whole set can be compared at once. Each test sets up state first (level reached, inventory,
 * settings) and then sends an application pause, because the list only changes on a pause or on
 * the notifications toggle.
 */
using System;
using System.Linq;
using _WildCity.Data;
using _WildCity.Rewards;
using CloudOnce;
using UnityEngine;
using UnityEngine.EventSystems;
using UTNotifications;
using WildCity.Host;
using WildCity.Tests.Support;
using Xunit;

namespace WildCity.Tests
{
    public class NotificationTests : GameTest
    {
        /// <summary>
        /// Ids are sorted ascending, so the assertions hold whatever order the manager scheduled
        /// them in.
        /// </summary>
        static int[] Scheduled()
        {
            return Manager.Instance.ScheduledNotifications.Select(n => n.Id).OrderBy(i => i).ToArray();
        }

        [Fact]
        public void GoingToTheBackgroundSchedulesAReminderUnlessNotificationsAreOff()
        {
            CloudVariables.LevelReached = 4;
            OpenMenu();
            Assert.True(EventSystem.Click("Ok")); // the popup window in front
            Assert.True(EventSystem.Click("Login")); // then the Facebook benefits' panel (the login is cancelled)
            OpenSettings();
            // After this click a pause schedules the reminder. After the second click below, the
            // reminder is gone at once and a later pause schedules nothing.
            Assert.True(EventSystem.Click("Notifications"));

            // Reading the clock on both sides of the pause bounds the trigger time: it must fall
            // 24 hours after some moment inside that window.
            var before = DateTime.Now;
            EngineLoop.SendApplicationPause(true);
            var reminder = Manager.Instance.ScheduledNotifications.Single();
            Assert.Equal(7, reminder.Id);
            Assert.Equal("Wild City Rush", reminder.Title);
            Assert.Equal("Only 2 more levels to the next area chest!", reminder.Text);
            Assert.InRange(reminder.TriggerAt, before.AddHours(24), DateTime.Now.AddHours(24));

            EngineLoop.SendApplicationPause(false);
            Assert.True(EventSystem.Click("Notifications"));
            // Turning notifications off clears the list immediately, before any pause.
            Assert.Empty(Manager.Instance.ScheduledNotifications);
            EngineLoop.SendApplicationPause(true);
            Assert.Empty(Manager.Instance.ScheduledNotifications);
        }

        [Fact]
        public void EachPauseSchedulesWhatTheInventoryCallsForAndCancelsTheRest()
        {
            CloudVariables.LevelReached = 4;
            StartApp();
            // Sets the flag directly rather than through the settings panel the first test clicks.
            GameSettings.Instance.AllowNotifications = true;
            PlayerInventory.AddAnimal(AnimalType.Tiger, 4); // five cards: enough for level 2
            PlayerInventory.AddCoins(500, "Test");
            PlayerInventory.SelectedAnimalInfo.StaminaCooldownFinishTime = DateTime.Now.AddMinutes(30); // tired
            RewardBoxesInventory.Instance.AddBoxToInventory(RewardBoxFactory.CreateGenericRewardBox("Normal"));

            var before = DateTime.Now;
            EngineLoop.SendApplicationPause(true);
            var after = DateTime.Now;
            // Id 5 is the one timed to the stamina cooldown, as the check on byId[5] below shows.
            Assert.Equal(new[] { 2, 5, 6, 7 }, Scheduled());
            var byId = Manager.Instance.ScheduledNotifications.ToDictionary(n => n.Id);
            Assert.InRange(byId[2].TriggerAt, before.AddMinutes(15), after.AddMinutes(15));
            Assert.Equal(PlayerInventory.SelectedAnimalInfo.StaminaCooldownFinishTime, byId[5].TriggerAt);
            Assert.InRange(byId[6].TriggerAt, before.AddMinutes(180), after.AddMinutes(180));

            EngineLoop.SendApplicationPause(false);
            Assert.True(PlayerInventory.UseCoins(500, null)); // too few coins for the upgrade now
            PlayerInventory.SelectedAnimalInfo.StaminaCooldownFinishTime = DateTime.MinValue; // woken (AnimalSleepingPopup)
            EngineLoop.SendApplicationPause(true);
            // Ids 5 and 6 drop out once the coins are spent and the cooldown is cleared, so each
            // pause rebuilds the set rather than adding to it.
            Assert.Equal(new[] { 2, 7 }, Scheduled());
        }
    }
}
