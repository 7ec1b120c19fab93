/*
 * Tracks a minigame's level and the player's progress toward it, shows both in UI text, and turns
 * finished levels into rewards. AddProgress and RemoveProgress change the counter and redraw the
 * display. AddProgress also runs CheckLevel, which, once the level's Count is reached, raises
 * happiness, advances the level, opens the level-up panel and reports the new speed. Finishing the
 * last entry of MinigameLevel switches to a record mode that freezes the display, stops level
 * checks and raises the speed until ResetState.
 */
using System;
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

public class MinigamesLevels : MonoBehaviour
{
    public SoundObject Sound;

    public GameObject LevelUpPanel;
    public Text Progress;
    public MinigameLevel[] MinigameLevel;
    public Text LevelNumber;
    public Text LevelUpNumber;
    public Text TaskTarget;
    public GameObject ProgressPanel;
    public GameObject Icon;
    public GameObject IconRecord;
    public int currentLevel { get; private set; }
    public Action OnLevelUpPanelOpen;
    public Action OnLevelUpPanelClosed;
    public Action<float> OnSpeedChanged;
    /// <summary>
    /// Happiness added when a level is finished, indexed by the finished level, so entry 0 belongs
    /// to the first level.
    /// </summary>
    private float[] HappinesReward = new[] {0.02f,0.01f,0.01f,0.01f,0.05f,0.02f,0.01f,0.02f,0.05f,0.05f};

    private int currentProgress;
    private bool isRecordTime;

    public float GetCurrentSpeed()
    {
        // In record mode the last level's speed is scaled, so 0.15 becomes 0.195.
        if (isRecordTime)
            return MinigameLevel[currentLevel].Speed*1.3f;
        return MinigameLevel[currentLevel].Speed;
    }

    public void SetTask(string task)
    {
        if (isRecordTime)
        {
            TaskTarget.text = Singleton<LocalizationService>.Instance.GetTextByKey("MaxLevel");
            return;
        }
        
        // The task string is a format pattern whose {0} receives the current level's Count.
        TaskTarget.text = string.Format(task, MinigameLevel[currentLevel].Count);
    }

    void Awake()
    {
        currentLevel = 0;
        currentProgress = 0;
        ProgressPanel.SetActive(true);
        isRecordTime = false;
        ViewLevel();

        Icon.gameObject.SetActive(true);
        IconRecord.gameObject.SetActive(false);
    }

    public void AddProgress()
    {
        currentProgress++;
        // CheckLevel runs before ViewLevel, so a finished level is shown straight away as the next
        // level at zero progress; with Count 30, the thirtieth call shows level 2 at 0 out of its
        // own Count.
        CheckLevel();
        ViewLevel();
    }

    public void RemoveProgress()
    {
        currentProgress--;
        // Progress is clamped at zero. In record mode the counter still goes down, but ViewLevel
        // leaves the labels unchanged.
        if (currentProgress < 0)
        {
            currentProgress = 0;
        }
        ViewLevel();
    }

    void CheckLevel()
    {
        if (isRecordTime)
            return;
        if (currentProgress >= MinigameLevel[currentLevel].Count)
        {
            currentProgress = 0;
            // The reward is added to the current Play happiness rather than replacing it.
            var currentHappiness = WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.GetHappinessValue(HappinessType.Play);
            WelmeTix.SingletonManual<MainManager>.Instance.AnimalInfo.ChangeHappiness(HappinessType.Play, currentHappiness + HappinesReward[currentLevel]);

            if (currentLevel >= MinigameLevel.Length-1)
            {
                currentLevel = MinigameLevel.Length-1;
                // Progress is pinned at the final Count so the counter stays full.
                currentProgress = MinigameLevel[currentLevel].Count;
                WelmeTix.SingletonManual<MainManager>.Instance.AccountInfo.AddCoins(5, CoinSourceType.MinigamesWin,false);
                WelmeTix.SingletonManual<Profile>.Instance.Save();
                ProgressPanel.SetActive(false);
                ViewRecordLevel();
                Icon.gameObject.SetActive(false);
                IconRecord.gameObject.SetActive(true);
                // Invoke finds the method by its name string, so PlayWinSound must keep this name
                // for the delayed sound to play.
                Invoke("PlayWinSound",0.5f);
                WelmeTix.Singleton<AnalyticsManager>.Instance.CustomEvent("minigame_win", new System.Collections.Generic.Dictionary<string, object>
                {
                    { "game", LoadManager.CurrentScene }
                });
            }
            else
            {
                currentLevel += 1;
                // currentLevel is zero-based here, so this reports reaching the displayed levels 5
                // and 10.
                if (currentLevel == 4 || currentLevel == 9)
                {
                    WelmeTix.Singleton<AnalyticsManager>.Instance.CustomEvent("minigame_progress", new System.Collections.Generic.Dictionary<string, object>
                    {
                        { "game", LoadManager.CurrentScene },
                        { "level",currentLevel+1 }
                    },AnalyticsType.Localytics);
                }
                OpenLevelUpPanel();
                OnSpeedChanged.SafeInvoke(MinigameLevel[currentLevel].Speed);
            }
        }
    }

    private void PlayWinSound()
    {
        Sound.PlaySound(0);
    }

    void ViewRecordLevel()
    {
        isRecordTime = true;
        // Shows one past the last level's displayed number; a ten-entry array shows 11.
        LevelNumber.text = (currentLevel + 2).ToString();
        LevelUpNumber.text = string.Format("{0} {1}",Singleton<LocalizationService>.Instance.GetTextByKey("Level"), currentLevel + 2);
        TaskTarget.text = Singleton<LocalizationService>.Instance.GetTextByKey("MaxLevel");
        LevelUpPanel.SetActive(true);
        OnLevelUpPanelOpen.SafeInvoke();
    }

    void ViewLevel()
    {
        if (isRecordTime)
            return;
        // Skipped in record mode so the labels written by ViewRecordLevel stay in place.
        Progress.text = string.Format("{0}/{1}", currentProgress, MinigameLevel[currentLevel].Count);
        LevelNumber.text = (currentLevel + 1).ToString();
        LevelUpNumber.text = string.Format("{0} {1}", Singleton<LocalizationService>.Instance.GetTextByKey("Level"), currentLevel + 1);
    }

    public void OpenLevelUpPanel()
    {
        LevelUpPanel.SetActive(true);
        OnLevelUpPanelOpen.SafeInvoke();
    }

    public void CloseLevelUpPanel()
    {
        LevelUpPanel.SetActive(false);
        OnLevelUpPanelClosed.SafeInvoke();
    }

    public void ResetState()
    {
        currentLevel = 0;
        currentProgress = 0;
        // ResetState clears isRecordTime, so after the last level the view leaves record mode and
        // levels advance again.
        isRecordTime = false;
        ProgressPanel.SetActive(true);
        Icon.gameObject.SetActive(true);
        IconRecord.gameObject.SetActive(false);
        // Speed listeners receive the first level's speed, because the raised record-mode speed no
        // longer applies.
        OnSpeedChanged.SafeInvoke(MinigameLevel[currentLevel].Speed);
        ViewLevel();
    }
}
