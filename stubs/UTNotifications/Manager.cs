// Stand-in for UTNotifications.Manager (the UTNotifications asset cannot be had here): local notifications are recorded in Manager.Instance.ScheduledNotifications (replaced by id, removed on cancel) and logged; nothing is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    public sealed class ScheduledNotification
    {
        internal ScheduledNotification(DateTime triggerAt, string title, string text, int id)
        {
            TriggerAt = triggerAt;
            Title = title;
            Text = text;
            Id = id;
        }

        public DateTime TriggerAt { get; private set; }
        public string Title { get; private set; }
        public string Text { get; private set; }
        public int Id { get; private set; }
    }

    public sealed class Manager
    {
        static Manager _instance;

        readonly List<ScheduledNotification> _scheduled = new List<ScheduledNotification>();
        bool _initialized;
        bool _enabled = true;

        public static Manager Instance { get { return _instance ?? (_instance = new Manager()); } }

        // For the tests: the notifications waiting to be shown, in the order they were scheduled.
        public IReadOnlyList<ScheduledNotification> ScheduledNotifications { get { return _scheduled; } }

        /// <summary>
        /// This stub ignores all three arguments and always returns true, unlike UTNotifications,
        /// which uses them.
        /// </summary>
        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
        {
            _initialized = true;
            Debug.Log("[UTNotifications] Initialized.");
            return true;
        }

        public bool NotificationsEnabled() { return _enabled; }

        // Disabling cancels the scheduled notifications; while disabled nothing is scheduled.
        public void SetNotificationsEnabled(bool enabled)
        {
            _enabled = enabled;
            if (!enabled) _scheduled.Clear();
            Debug.Log("[UTNotifications] Notifications " + (enabled ? "enabled." : "disabled."));
        }

        public void ScheduleNotification(DateTime triggerDateTime, string title, string text, int id)
        {
            if (!_initialized)
            {
                Debug.LogError("[UTNotifications] Manager.Initialize must be called before scheduling a notification.");
                return;
            }
            if (!_enabled)
            {
                Debug.Log("[UTNotifications] Notifications are disabled; notification " + id + " not scheduled.");
                return;
            }
            _scheduled.RemoveAll(n => n.Id == id);
            _scheduled.Add(new ScheduledNotification(triggerDateTime, title, text, id));
            Debug.Log("[UTNotifications] Notification " + id + " scheduled for " + triggerDateTime + ": " + title + " - " + text);
        }

        public void CancelNotification(int id)
        {
            if (_scheduled.RemoveAll(n => n.Id == id) > 0) Debug.Log("[UTNotifications] Notification " + id + " cancelled.");
        }

        // For the tests: a fresh manager (not initialized, enabled, nothing scheduled).
        public static void ResetForTest() { _instance = null; }
    }
}
