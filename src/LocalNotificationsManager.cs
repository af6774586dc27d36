/*
 * Schedules localized local notifications through the UTNotifications manager. Each kind of
 * notification uses its own fixed id, so it can be replaced or cancelled later. Public methods
 * schedule chest and lives reminders directly. When the app pauses, the quit-time reminders with
 * ids 2 to 7 are cancelled and scheduled again from the current game state: free and powerup
 * chests, animal stamina, idle chests, possible upgrades and a next-area reminder. Message text is
 * looked up under a Notifications key, and nothing is scheduled while notifications are disabled.
 */
using SmartLocalization;
using System;
using THUtils;
using UnityEngine;
using UTNotifications;
using _WildCity.Rewards;
using Manager = UTNotifications.Manager;
using Google2u;


public class LocalNotificationsManager : Singleton<LocalNotificationsManager>{

    private Manager _notifications;


    private DateTime _lastTime;

    protected override void Awake()
    {
        base.Awake();
        Debug.Log("LocalNotificationsManager Awake");
        _notifications = Manager.Instance;
        _notifications.Initialize(false, 0, false);
    }

    public void NormalChestOpen(DateTime time)
    {
        SheduleNotification(time, "NormalChestOpen", 1);
    }

    public void ApplicationQuitNoChestActive(DateTime time)
    {
        SheduleNotification(time, "NoChestActive", 2);
    }

    public void ApplicationQuitPowerupChestAvailable(DateTime time)
    {
        SheduleNotification(time, "PowerupChestNotOpened", 3);
    }

    public void ApplicationQuitFreeChestAvailable(DateTime time)
    {
        SheduleNotification(time, "FreeChestNotOpened", 4);
    }

    public void ApplicationQuitAnimalStaminaCooldownFinished(DateTime time)
    {
        SheduleNotification(time, "AnimalStaminaCooldownFinished", 5);
    }

    private void ApplicationQuitLevelUpAvailable(DateTime time)
    {
        SheduleNotification(time, "LevelUpAvailable", 6);
    }

    private void ApplicationQuit24hReminder(DateTime time)
    {
        var currentLevel = CloudOnce.CloudVariables.LevelReached;
        var missingLevel = 0;
        // Takes the first row, in table order, whose unlock level is above the reached level. For
        // example, reached level 7 and a row needing 10 gives missingLevel 3, which fills the
        // message's format slot.
        for (var i = 0; i < GSAreaBoxConfig.Instance.Rows.Count; i++)
        {
            var cell = GSAreaBoxConfig.Instance.Rows[i];
            if (cell._UnlockAfterLevel > currentLevel)
            {
                missingLevel = cell._UnlockAfterLevel - currentLevel;
                break;
            }
        }

        // When no row lies above the reached level, no reminder is scheduled.
        if (missingLevel > 0)
        {
            SheduleNotification(time, "24hReminder", 7, missingLevel);
        }
    }

    public void FreeChest(DateTime time)
    {
        SheduleNotification(time, "FreeChestReady", 9);
    }

    public void FreeLives(DateTime time)
    {
        SheduleNotification(time, "FreeLivesReady", 10);
    }

    private void SheduleNotification(DateTime time, string key, int id, object formatParam = null)
    {
        // While notifications are disabled, every schedule call does nothing, including calls from
        // the public methods.
        if (!_notifications.NotificationsEnabled())
        {
            Debug.Log("Notifications are disabled, won't schedule notification " + key);
            return;
        }

        // The key selects the localization entry; for example, FreeLivesReady reads
        // Notifications.FreeLivesReady.Text.
        var txt = LanguageManager.Instance.GetTextValue("Notifications." + key + ".Text");

        if (formatParam != null)
        {
            // formatParam fills the {0} placeholder in the localized text.
            txt = string.Format(txt, formatParam);
        }

        Debug.Log("Scheduling Notification " + key + " -> " + time);

        _notifications.ScheduleNotification(time, "Wild City Rush", txt, id);
    }


    public void OnApplicationPause(bool pause)
    {
        // Resuming does nothing; all the work happens when the app goes into the background.
        if (!pause)
            return;

        Debug.Log("Application entered Pause!");

        // Ids 1, 9 and 10 are not cancelled, so chest and free-lives reminders scheduled during
        // play survive. Ids 2 to 7 are cleared so the checks below schedule again only those that
        // still apply.
        _notifications.CancelNotification(2);
        _notifications.CancelNotification(3);
        _notifications.CancelNotification(4);
        _notifications.CancelNotification(5);
        _notifications.CancelNotification(6);
        _notifications.CancelNotification(7);


        // Both chest reminders also require their tutorial step to be done. The null checks skip
        // them when those singletons don't exist.
        if (Singleton<FreeBoxUI>.Instance != null &&
            Singleton<FreeBoxUI>.Instance.FreeBoxAvailable &&
            Singleton<TutorialManager>.Instance != null &&
            Singleton<TutorialManager>.Instance.IsDone(TutorialManager.TutorialType.FreeBoxesUnlock))
        {
            ApplicationQuitFreeChestAvailable(DateTime.Now.AddMinutes(60));
        }

        if (Singleton<PowerupBoxUI>.Instance != null &&
            Singleton<PowerupBoxUI>.Instance.PowerupBoxAvaiable &&
            Singleton<TutorialManager>.Instance != null &&
            Singleton<TutorialManager>.Instance.IsDone(TutorialManager.TutorialType.DiamondChestUnlocked))
        {
            ApplicationQuitPowerupChestAvailable(DateTime.Now.AddMinutes(120));
        }

        var coolDown = PlayerInventory.GetAnimalsCooldownFirstFinished();
        // A stamina cooldown is scheduled only if it ends in the future, and the notification
        // fires at that end time.
        if (coolDown.HasValue && coolDown.Value > DateTime.Now)
        {
            ApplicationQuitAnimalStaminaCooldownFinished(coolDown.Value);
        }

        // Reminds after 15 minutes when chests are waiting but none is being unlocked.
        if (!RewardBoxesInventory.Instance.IsUnlockInProgress && !RewardBoxesInventory.Instance.IsEmpty)
        {
            ApplicationQuitNoChestActive(DateTime.Now.AddMinutes(15));
        }

        if (PlayerInventory.CanUpgradeAnimal || PlayerInventory.CanUpgradePowerup)
        {
            ApplicationQuitLevelUpAvailable(DateTime.Now.AddMinutes(180));
        }
        
        // The 24-hour reminder is tried on every pause and is dropped inside the method when no
        // locked area remains.
        ApplicationQuit24hReminder(DateTime.Now.AddMinutes(24*60));

        UpdateBadgeIcon();
    }

    private void UpdateBadgeIcon()
    {
    }

}
