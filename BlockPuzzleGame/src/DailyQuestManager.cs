/*
 * Keeps the daily quest state in the profile's DailyRewardSettings and raises OnDailyQuestStatus
 * when the status changes through SetDaylyQuestStatus. Each day follows the same path.
 * GetDaylyQuestStatus runs Check, which resets the status to NeedActivate once the calendar day
 * differs from QuestUseDay. ActivateDailyQuest then switches to Activate and picks a quest.
 * ApplyQuestAction moves to NeedRewarded when the matching action is done. Quests are taken in
 * enum order from the current one, skipping those already flagged as done.
 */
using System;

using WelmeTix;


/// <summary>
/// DailyQuestManager class хранит настройки ежедневных ежедневных заданий
/// Класс предоставляет методы по проверке заданий и выдаче и обновлению наград
/// </summary>
public class DailyQuestManager : Singleton<DailyQuestManager>
{
    /// <summary>
    /// Событие конечного обновления статуса выполнения текущего миссия на день.
    /// </summary>
    public Action<DailyQuestStatus> OnDailyQuestStatus = null;


//-------------------------------------------------------------------------------------------------------
    protected override void Init()
    {
        base.Init();
    }

//-------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Активация ежедневного задания.
    /// </summary>
    public void ActivateDailyQuest()
    {
        // Repeated calls while a quest is active keep the same quest and its parameters.
        if (SingletonManual<Profile>.Instance.DailyRewardSettings.GetDaylyQuestStatus() == DailyQuestStatus.Activate)
        {
            return;
        }
        SetDaylyQuestStatus(DailyQuestStatus.Activate);
        SingletonManual<Profile>.Instance.DailyRewardSettings.CurrentQuest = CreateQuest();

    }

//-------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Выбор и активация текущего задания
    /// </summary>
    private QuestType CreateQuest()
    {
        QuestType questType = GetQuest();
        switch (questType)
        {
            case QuestType.EatMeToday:
                // An EatMeToday quest stores which food item must be eaten.
                SingletonManual<Profile>.Instance.DailyRewardSettings.ItemIndex = SingletonGameObjectManual<BalanceManager>.Instance.GetRandomEat();
                break;
            case QuestType.RubMyBelly:
                // Unity's integer Range excludes the upper bound, so the quest requires 2 or 3
                // rubs.
                SingletonManual<Profile>.Instance.DailyRewardSettings.CountAction = UnityEngine.Random.Range(2, 4);
                break;
        }
        return questType;
    }

//-------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Выбор нового задания
    /// </summary>
    private QuestType GetQuest()
    {
        //Получаем список всех типов миссий
        var qTypes = (QuestType[])Enum.GetValues(typeof(QuestType));
        // The search starts at the current quest itself, so it is picked again if its done flag is
        // still false. Types before it are not revisited.
        var startQuest = Array.IndexOf(qTypes, SingletonManual<Profile>.Instance.DailyRewardSettings.CurrentQuest);
        for (int i = startQuest; i < qTypes.Length; i++)
        {
            var qType = qTypes[i];
            if (!SingletonManual<Profile>.Instance.DailyRewardSettings[qType])
            {
                return qType;
            }
        }
        // Reached only when every type from the start index onward is done. The current quest is
        // reset to PhotoWhenEat and all flags are cleared, so the recursive call finds an undone
        // type and stops.
        SingletonManual<Profile>.Instance.DailyRewardSettings.CurrentQuest = QuestType.PhotoWhenEat;
        ClearAllQuest();
        return GetQuest();
    }
//-------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Очистка всех типов заданий
    /// </summary>
    private void ClearAllQuest()
    {
        var qTypes = (QuestType[])Enum.GetValues(typeof(QuestType));
        foreach (var qType in qTypes)
        {
            SingletonManual<Profile>.Instance.DailyRewardSettings[qType] = false;
        }

    }
//-------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Проверка на наступление нового дня/сброст статуса ежедневного задания
    /// </summary>
    private void Check()
    {
        // Сравниваем текущую дату с датой выполнения
        var questUseDate = SingletonManual<Profile>.Instance.DailyRewardSettings.QuestUseDay;

        // Only calendar dates are compared, so a new quest day begins at local midnight.
        if ( questUseDate.Date != DateTime.Now.Date)
        {
            SingletonManual<Profile>.Instance.DailyRewardSettings.QuestUseDay = DateTime.Now;
            // The status is written to the settings directly here, not through
            // SetDaylyQuestStatus, so OnDailyQuestStatus is not raised.
            SingletonManual<Profile>.Instance.DailyRewardSettings.SetDaylyQuestStatus(DailyQuestStatus.NeedActivate);
        }

    }

//-------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Возвращает статус выполнения текущего миссия на день.
    /// </summary>
    public DailyQuestStatus GetDaylyQuestStatus()
    {
        Check();
        return SingletonManual<Profile>.Instance.DailyRewardSettings.GetDaylyQuestStatus();
    }

//-------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Возвращает оставшееся время в формате 00:00:00
    /// </summary>
    public string GetLeftQuestTime()
    {
        // The target is the local midnight after QuestUseDay. Example: at 21:15:10 on that same
        // day, the result is "02:44:50".
        var questTime = SingletonManual<Profile>.Instance.DailyRewardSettings.QuestUseDay.AddDays(1);
        var nowTime = new DateTime(questTime.Year, questTime.Month, questTime.Day, 0, 0, 0);

        var timeLeft = nowTime - DateTime.Now;
        // Only the hour, minute and second parts are formatted, so any whole days in the span are
        // dropped.
        return String.Format("{0:D2}:{1:D2}:{2:D2}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
    }

//-------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Возвращает награды за выполнение текущего квеста
    /// </summary>
    public Reward[] GetCurrentQuestRewards()
    {
        // The quest type's integer value is the lookup key for its rewards.
        return SingletonGameObjectManual<BalanceManager>.Instance.GetQuestRewards((int)GetCurrenType());
    }

//-------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Возвращает тип текущего ежедневного задания
    /// </summary>
    public QuestType GetCurrenType()
    {
        return SingletonManual<Profile>.Instance.DailyRewardSettings.CurrentQuest;
    }

//-------------------------------------------------------------------------------------------------------
    /// <summary>
    /// Отправка сигнала о произошедшем событии выполнения квеста
    /// </summary>
    public void ApplyQuestAction(QuestType actionType, object param=null)
    {
        var status = SingletonManual<Profile>.Instance.DailyRewardSettings.GetDaylyQuestStatus();
        // Actions count only while a quest is active; any other status ignores them.
        if (status !=DailyQuestStatus.Activate)
        {
            return;
        }
        
        var corrected = true;
        switch (actionType)
        {
            case QuestType.EatMeToday:
                // A missing param counts as a match. A given param must be a boxed FoodType whose
                // value equals the stored item index.
                if (param!=null && (int)(FoodType)param != SingletonManual<Profile>.Instance.DailyRewardSettings.ItemIndex)
                {
                    corrected = false;
                }
                break;
            case QuestType.RubMyBelly:
                // The counter drops on every RubMyBelly action during an active quest, before the
                // current quest type is compared. Example: starting at 3, the calls leave 2, then
                // 1, and the third call reaches 0 and completes the quest.
                SingletonManual<Profile>.Instance.DailyRewardSettings.CountAction -= 1;
                if (SingletonManual<Profile>.Instance.DailyRewardSettings.CountAction>0)
                {
                    corrected = false;
                }
                break;
        }

        var quest = GetCurrenType();
        // An action of another type than the current quest never changes the status.
        if (quest == actionType)
        {
            if (corrected)
            {
                SetDaylyQuestStatus(DailyQuestStatus.NeedRewarded);
                // The done flag makes GetQuest skip this type on later days.
                SingletonManual<Profile>.Instance.DailyRewardSettings[quest] = true;
            }
        }
    }

    /// <summary>
    /// Устанавливает статус выполнения текущего миссия на день.
    /// </summary>
    public void SetDaylyQuestStatus(DailyQuestStatus questStatus)
    {
        SingletonManual<Profile>.Instance.DailyRewardSettings.SetDaylyQuestStatus(questStatus);
        // The status is stored in the profile first, then listeners are notified with the new
        // value.
        OnDailyQuestStatus.SafeInvoke(questStatus);
    }
}
