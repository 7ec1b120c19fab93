/*
 * Drives the daily quest button and its countdown text. It refreshes from DailyQuestManager when
 * enabled and on every status event, and opens the daily quest panel whenever a reward is waiting.
 */
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;


public class DailyQuestLeftTimer : MonoBehaviour
{
    public GameObject ButtonRoot;
    public Text leftTime;
    public Animator Animator;

    private const string AnimationPlayName = "Play";

    private void Awake()
    {
        // Subscribing in Awake and removing in OnDestroy keeps the button updated even while this
        // object is disabled.
        Singleton<DailyQuestManager>.Instance.OnDailyQuestStatus += Initialize;
    }

    private void OnEnable()
    {
        var status = Singleton<DailyQuestManager>.Instance.GetDaylyQuestStatus();
        Initialize(status);
        // If a window is already showing, the panel is queued after it; otherwise it is shown
        // directly.
        if (status == DailyQuestStatus.NeedRewarded)
        { 
            var windowController = WindowController.runtime;
            if (windowController.CurrentWindow != null)
            {
                windowController.ShowNextWindow(WindowName.DailyQuestPanel);
            }
            else
            {
                windowController.ShowWindow(WindowName.DailyQuestPanel);
            }
        }
    }

    private void OnDestroy()
    {
        if (Singleton<DailyQuestManager>.Instance != null)
        {
            Singleton<DailyQuestManager>.Instance.OnDailyQuestStatus -= Initialize;
        }
    }
    private void Initialize(DailyQuestStatus status)
    {
        // The button is hidden only when the quest is Complete.
        ButtonRoot.SetActive(!(status == DailyQuestStatus.Complete));
        if (status == DailyQuestStatus.NeedActivate)
        {
            Animator.enabled=true;
            // This branch runs only for NeedActivate, so the bool passed here is always true.
            Animator.SetBool(AnimationPlayName, !(status == DailyQuestStatus.Complete));
        }
        else
        {
            Animator.enabled=false;
        }
    }
    private void Update()
    {
        // The text is recomputed every frame, but only while the button is visible.
        if (ButtonRoot.activeSelf)
        {
            leftTime.text = Singleton<DailyQuestManager>.Instance.GetLeftQuestTime();
        }
    }
}
