/*
 * Schedules local reminders through the UTNotifications Manager from the animal's happiness
 * values. The constructor sets up the manager and clears anything pending.
 * InitializeNotificationSteps, which MainManager calls when the app pauses, rebuilds the list and
 * turns happiness values into hour offsets. It moves each time into the 9:00 to 20:00 window and
 * drops entries that fall too close together. The remaining entries are then scheduled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using WelmeTix;
using UTNotifications;
public class NotificationManager
{
    /// <summary>
    /// Each member's value is the notification id passed to the scheduler, and its name is the
    /// localization key. Numbering starts at 1, so the ids run from 1 to 14.
    /// </summary>
    private enum NotificationText
    {
        push1 = 1,
        push2,
        push3,
        push4,
        push5,
        push6,
        push7,
        push8,
        push9,
        push10,
        push11,
        push12,
        push13,
        push14
    }

    /// <summary>
    /// Set by SendPushStep1 and never cleared here. Once set, every later pass made while the
    /// animal sleeps schedules push1.
    /// </summary>
    private bool _isNeedPush1 = false;
    private const string GameTitle = "Dalrerio";

    private class Notification
    {
        public NotificationText PushType;
        public DateTime FireTime;
        public bool isNeedSend;
    }

    /// <summary>
    /// Rebuilt by ResetNotifications on every scheduling pass.
    /// </summary>
    List<Notification> notification;

    public NotificationManager()
    {
        Initialize();
        ResetNotifications();
    }

    private void Initialize()
    {
        var manager = Manager.Instance;
        manager.Initialize(true, 0, false);
        manager.SetBadge(0);
    }

    /// <summary>
    /// Clears all pending notifications, cancels ids 8 and 9 explicitly, and resets the badge to 0.
    /// </summary>
    protected void CancelAll()
    {
        Manager.Instance.CancelAllNotifications();
        Manager.Instance.CancelNotification(8);
        Manager.Instance.CancelNotification(9);
        Manager.Instance.SetBadge(0);
    }

    public void SendPushStep1()
    {
        _isNeedPush1 = true;
    }

    /// <summary>
    /// Each happiness value is multiplied by its restore time to give hours. For example, a sleep
    /// value of 0.5 with HappinesSleepRestoreTime 8 gives 4, so push2 fires 6 hours from now.
    /// </summary>
    public void InitializeNotificationSteps()
    {
        ResetNotifications();

        float SleepHappinessState = MainManager.Instance.AnimalInfo.GetHappinessValue(HappinessType.Sleep);
        float FeedHappinessState = MainManager.Instance.AnimalInfo.GetHappinessValue(HappinessType.Feed);
        float ToiletHappinessState = MainManager.Instance.AnimalInfo.GetHappinessValue(HappinessType.Toilet);
        float PlayHappinessState = MainManager.Instance.AnimalInfo.GetHappinessValue(HappinessType.Play);

        float timeSleepToRestore = SleepHappinessState * SingletonGameObjectManual<BalanceManager>.Instance.HappinesSleepRestoreTime;
        float timeToiletToRestore = ToiletHappinessState * SingletonGameObjectManual<BalanceManager>.Instance.HappinesToiletRestoreTime;
        
        if (MainManager.Instance.AnimalInfo.IsSleep() && _isNeedPush1)
        {
            // push1 uses the complement of the sleep value. With a sleep value of 0.25 and a
            // restore time of 8, it fires (1 - 0.25) * 8 = 6 hours from now.
            SetNotification(NotificationText.push1,
                            DateTime.Now.AddHours((1 - SleepHappinessState) * SingletonGameObjectManual<BalanceManager>.Instance.HappinesSleepRestoreTime));
        }

        if (!MainManager.Instance.AnimalInfo.IsSleep())
        {
            //push2 HP, HNG
            SetNotification(NotificationText.push2, DateTime.Now.AddHours(timeSleepToRestore + 2));

            float timeFeedToRestore = FeedHappinessState * SingletonGameObjectManual<BalanceManager>.Instance.HappinesFeedRestoreTime;
            float timePlayToRestore = PlayHappinessState * SingletonGameObjectManual<BalanceManager>.Instance.HappinesPlayRestoreTime;

            // Takes the largest of the four restore times, so push4 and the push5 to push7 pick
            // follow the slowest need.
            float timeToRestore = Mathf.Max(Mathf.Max(timeSleepToRestore, timeFeedToRestore), Mathf.Max(timeToiletToRestore, timePlayToRestore));

            //push4 HP,HNG,TID
            SetNotification(NotificationText.push4, DateTime.Now.AddHours(timeToRestore + 10));

            //push 5,6,7
            NotificationText notification = NotificationText.push5;
            // The float Range includes both ends, so rnd lies in [0, 3]. Above 2 picks push7,
            // above 1 picks push6, and anything else keeps push5.
            float rnd = UnityEngine.Random.Range(0f, 3f);
            if (rnd > 2)
            {
                notification = NotificationText.push7;
            }
            else if (rnd > 1)
            {
                notification = NotificationText.push6;
            }

            SetNotification(notification, DateTime.Now.AddHours(timeToRestore + 24));

        }

        //push3
        SetNotification(NotificationText.push3, DateTime.Now.AddHours(timeToiletToRestore + 1));

        //push11,push12,push13
        if (Profile.Instance.TutorialSettings[TutorialStateType.T_23])
        {
            // Daily-reward reminders are added only once tutorial state T_23 is set and
            // CheckDailyReward reports NeedRestore.
            DailyRewardStatus status = Profile.Instance.DailyRewardSettings.CheckDailyReward();

            if (status == DailyRewardStatus.NeedRestore)
            {
                DateTime tommorow = DateTime.Now.AddDays(1);
                // The int Range excludes its upper bound, so index is 11, 12 or 13. The two picks
                // are independent and may be the same.
                int index = UnityEngine.Random.Range(11, 14);
                // Both 10:30 and 18:00 tomorrow lie inside the 9:00 to 20:00 window, so
                // CheckDateTime leaves them unchanged.
                SetNotification((NotificationText)index, new DateTime(tommorow.Year, tommorow.Month, tommorow.Day, 10, 30, 0));

                index = UnityEngine.Random.Range(11, 14);
                SetNotification((NotificationText)index, new DateTime(tommorow.Year, tommorow.Month, tommorow.Day, 18, 00, 0));
            }
        }

        SendAllNotifications();
    }

    private void ResetNotifications()
    {
        // Starting from an empty list and cancelling pending notifications means each pass
        // replaces the previous schedule instead of adding to it.
        notification = new List<Notification>();
        CancelAll();
    }

    private void SendAllNotifications()
    {

        // Earlier entries win: each entry still marked to send disables every later entry within
        // 10 minutes of it, in either direction. For example, push2 at 14:00 removes push3 at
        // 14:05. An entry that is already disabled suppresses nothing.
        for (int i = 0; i < notification.Count - 1; i++)
        {
            if (notification[i].isNeedSend)
            {
                for (int j = i+1; j < notification.Count; j++)
                {
                    if (Math.Abs((notification[j].FireTime - notification[i].FireTime).TotalMinutes) < 10)
                    {
                        notification[j].isNeedSend = false;
                    }
                }               
            }
        }

        foreach (Notification n in notification)
        {
            if (!n.isNeedSend)
            {
                continue;
            }
            Manager.Instance.ScheduleNotification(n.FireTime, GameTitle, GetString(n.PushType), (int)n.PushType, null, "dalrerio", 1);
        }
    }

    private void SetNotification(NotificationText notificationId, DateTime fireTime)
    {
        notification.Add(new Notification
        {
            PushType = notificationId,
            FireTime = CheckDateTime(fireTime),
            isNeedSend = true
        });
    }

    /// <summary>
    /// Pushes a time into the 9:00 to 20:00 window. For example, 22:30 becomes 9:00 the next day,
    /// 06:15 becomes 9:00 the same day, and exactly 20:00 is kept.
    /// </summary>
    private DateTime CheckDateTime(DateTime firetime)
    {
        DateTime morning = new DateTime(firetime.Year, firetime.Month, firetime.Day, 9, 00, 00, 000);
        DateTime night = new DateTime(firetime.Year, firetime.Month, firetime.Day, 20, 00, 00, 000);

        if (firetime > night)
        {
            DateTime next = new DateTime(firetime.Year, firetime.Month, firetime.Day, 9, 00, 00, 000);
            return next.AddDays(1);
        }
        else if (firetime < morning)
        {
            return new DateTime(firetime.Year, firetime.Month, firetime.Day, 9, 00, 00, 000);
        }
        else
        {
            return firetime;
        }
    }

    private string GetString(NotificationText notificationId)
    {
        // Uses the enum member name, such as "push3", as the localization key.
        return Singleton<LocalizationService>.Instance.GetTextByKey(notificationId.ToString());
    }
}
