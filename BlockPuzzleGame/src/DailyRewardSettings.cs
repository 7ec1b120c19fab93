/*
 * Tracks a five-day daily reward streak that cycles through three weeks. It also holds per-quest
 * flags and a daily quest status, all persisted through a PlayerPrefsImpl. Load must run first: it
 * sets MaxDay and MaxWeek and fills the quest dictionary, and until then both limits are 0 and the
 * indexer has no keys. CheckDailyReward compares today with FirstDayUse and DayNum, SetDayComplete
 * advances the streak, and RestoreDaylyReward back-dates FirstDayUse so a missed day is forgiven.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class DailyRewardSettings
{
  public DailyRewardSettings()
  {
    QuestInfos = new Dictionary<QuestType, bool>();
  }
    public int ItemIndex { get; set; }
    public int CountAction { get; set; }
    public DateTime FirstDayUse { get; set; }
    public DateTime LastCompleteDay { get; set; }
    public int DayNum { get; set; }
    public int WeekNum { get; set; }
    public bool isWatchVideoUsed { get; set; }
    public int MaxDay { get; private set; }
    public int MaxWeek { get; private set; }
    public DateTime QuestUseDay { get; set; }
    public QuestType CurrentQuest { get; set; }
    private int IsQuestDayStatus { get; set; }
    private Dictionary<QuestType, bool> QuestInfos { get; set; } 

    public void Load(PlayerPrefsImpl prefsImpl)
    {
        MaxDay = 5;
        MaxWeek = 3;
        ItemIndex = prefsImpl.GetInt32("DailyRewardItemIndex", 0);
        CountAction = prefsImpl.GetInt32("DailyRewardCountAction", 0);
        DayNum = prefsImpl.GetInt32("DailyRewardDayNum", 0);
        WeekNum = prefsImpl.GetInt32("DailyRewardWeekNum", 1);
        FirstDayUse = prefsImpl.GetDateTime("DailyRewardDate", System.DateTime.Now);
        // With no stored value this is the default DateTime (year 1), which never matches today,
        // so a fresh save with DayNum 0 gets NeedReward.
        LastCompleteDay = prefsImpl.GetDateTime("LastCompleteDay");
        isWatchVideoUsed = prefsImpl.GetBoolean("DailyRewardIsUsed", false);
        QuestUseDay = prefsImpl.GetDateTime("QuestUseDay");
        IsQuestDayStatus = prefsImpl.GetInt32("IsQuestDayStatus", 0);
        CurrentQuest = (QuestType)prefsImpl.GetInt32("CurrentQuest", 1);
        QuestInfos.Clear();
        // One flag per QuestType value, keyed by the member name, so renaming a member drops its
        // stored flag back to false.
        foreach (QuestType questType in Enum.GetValues(typeof(QuestType)))
        {
            bool questInfo = prefsImpl.GetBoolean(questType.ToString(), false);
            QuestInfos.Add(questType, questInfo);
        }
    }

    public void Save(PlayerPrefsImpl prefsImpl)
    {
        prefsImpl.SetInt32("DailyRewardItemIndex", ItemIndex);
        prefsImpl.SetInt32("DailyRewardCountAction", CountAction);
        prefsImpl.SetInt32("DailyRewardDayNum", DayNum);
        prefsImpl.SetDateTime("LastCompleteDay", LastCompleteDay);
        prefsImpl.SetDateTime("DailyRewardDate", FirstDayUse);
        prefsImpl.SetBoolean("DailyRewardIsUsed", isWatchVideoUsed);
        prefsImpl.SetInt32("DailyRewardWeekNum", WeekNum);
        prefsImpl.SetDateTime("QuestUseDay", QuestUseDay);
        prefsImpl.SetInt32("CurrentQuest", (int)CurrentQuest);
        prefsImpl.SetInt32("IsQuestDayStatus", IsQuestDayStatus);
        foreach (KeyValuePair<QuestType, bool> questInfo in QuestInfos)
        {
            prefsImpl.SetBoolean(questInfo.Key.ToString(), questInfo.Value);
        }
    }

    public DailyRewardStatus CheckDailyReward()
    {
        // At the start of a cycle a reward is owed unless one was already completed today; that
        // case falls through to Complete below.
        if (DayNum == 0)
        {
			var result = LastCompleteDay.Date != DateTime.Now.Date;
			if (result)
			{
				return DailyRewardStatus.NeedReward;
			}
		}
		// Example: claims on Monday and Tuesday leave FirstDayUse Monday and DayNum 2. On
		// Wednesday leftDates is 2, equal to DayNum, so NeedReward; on Thursday it is 3, which
		// matches no check, so NeedRestore.
		var leftDates = GetLeftDates();
        // leftDates + 1 == DayNum means today's claim is already counted, e.g. on the second day
        // leftDates is 1 and DayNum becomes 2 after that day's claim.
        if (leftDates == 0 || leftDates + 1 == DayNum || LastCompleteDay.Date == DateTime.Now.Date)
            return DailyRewardStatus.Complete;
        if (leftDates - DayNum == 0)
            return DailyRewardStatus.NeedReward;
        return DailyRewardStatus.NeedRestore;
    }

    int GetLeftDates()
    {
        var now = System.DateTime.Now;
        return (now.Date - FirstDayUse.Date).Days;
    }

    public int GetWeekIndexUp()
    {
        // Example: week 2 gives 10.
        return MaxDay * WeekNum;
    }

    public int GetPrevWeekIndexUp()
    {
        // Week 1 gives 0; the Max keeps the result from going negative if WeekNum is 0.
        return Mathf.Max(0, MaxDay * (WeekNum - 1));
    }

    public void SetDayComplete()
    {
        // Later days of the cycle are counted from this start date.
        if (DayNum == 0)
        {
            FirstDayUse = System.DateTime.Now;
        }
        LastCompleteDay = System.DateTime.Now;
        DayNum += 1;
        // Example: the fifth claim makes DayNum 5, which wraps it to 0 and moves on a week; after
        // week 3 it returns to week 1.
        if (DayNum >= MaxDay)
        {
            DayNum = 0;
            WeekNum += 1;
            if (WeekNum > MaxWeek)
            {
                WeekNum = 1;
            }
        }
    }

    public void RestoreDaylyReward()
    {
        // Back-dates the start by DayNum days so GetLeftDates equals DayNum today, turning
        // NeedRestore into NeedReward.
        FirstDayUse = System.DateTime.Now - new TimeSpan(DayNum, 0, 0, 0);
    }

    public void ResetDaylyReward()
    {
        DayNum = 0;
    }

    public DailyQuestStatus GetDaylyQuestStatus()
    {
        return (DailyQuestStatus)IsQuestDayStatus;
    }

    public void SetDaylyQuestStatus(DailyQuestStatus questStatus)
    {
        IsQuestDayStatus = (int)questStatus;
    }

    public bool this[QuestType type]
    {
        get { return QuestInfos[type]; }
        set
        {
            // Reads before writing, so an unknown key throws KeyNotFoundException even on set;
            // Load adds every QuestType.
            var result = QuestInfos[type];
            if (result == value)
            {
                return;
            }
            QuestInfos[type] = value;
        }
    }
}
