/*
 * Shows one care tip for the animal's most pressing need and hides it when nothing is low. Once
 * MainManager, its animal and its info exist, it subscribes to happiness changes and behaviour
 * start/end events, and hooks the four tip buttons to hide the tip. It then reruns the check every
 * 15 seconds. CheckHappines picks at most one need, ActivateHappines shows the panel through
 * PanelAnimationUI and leaves only the matching button visible, and ReleaseViewTip hides it.
 * OnDisable undoes the subscriptions under the same level condition used when adding them.
 */
using System.Collections;
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

public class HappinesTipController : MonoBehaviour
{

    [SerializeField]
    private PanelAnimationUI m_Animator;

    [SerializeField]
    private Button m_ToiletButton;

    [SerializeField]
    private Button m_FeedButton;
    
    [SerializeField]
    private Button m_SleepButton; 

    [SerializeField]
    private Button m_PlayButton;

    /// <summary>
    /// Tracks whether the panel was shown through ShowAndFixed, so repeated tips don't replay the
    /// show animation.
    /// </summary>
    private bool isShow = false;
    private float m_repeatTime = 15f;
    /// <summary>
    /// Threshold on happiness values; a need below 0.35 triggers its tip.
    /// </summary>
    private float redLine = 0.35f;

    private void OnEnable()
    {
        // Starts hidden each time.
        ReleaseViewTip();
        StartCoroutine(Initialize());
    }

    private IEnumerator Initialize()
    {
        // Polls once per frame until the manager and both animal objects exist, since they may not
        // exist yet when this component is enabled.
        while(SingletonManual<MainManager>.Instance == null || SingletonManual<MainManager>.Instance.PlayerAnimal == null
	        || SingletonManual<MainManager>.Instance.AnimalInfo == null)
        {
            yield return new WaitForEndOfFrame();
        }
        // No tips at all while the animal level is 0 or below.
        if (SingletonManual<MainManager>.Instance.AnimalInfo.AnimalLevel <= 0)
        {
            yield break;
        }

        if(SingletonManual<MainManager>.Instance.AnimalInfo != null)
        {
            SingletonManual<MainManager>.Instance.AnimalInfo.EventHappinessLevelChanged += OnChangedHappinesLevel;
        }

        if (SingletonManual<MainManager>.Instance.PlayerAnimal != null)
        {
            SingletonManual<MainManager>.Instance.PlayerAnimal.EventBehaviourStarted += StartBehavior;
            SingletonManual<MainManager>.Instance.PlayerAnimal.EventBehaviourEnded += EndBehavior;
        }

        m_ToiletButton.onClick.AddListener(ReleaseViewTip);
        m_FeedButton.onClick.AddListener(ReleaseViewTip);
        m_SleepButton.onClick.AddListener(ReleaseViewTip);
        m_PlayButton.onClick.AddListener(ReleaseViewTip);
        
        // First check after 1 second, then every 15 seconds until OnDisable cancels it.
        InvokeRepeating("CheckHappines", 1f, m_repeatTime);
    }

    private void OnDisable()
    {
        CancelInvoke();
        m_ToiletButton.onClick.RemoveListener(ReleaseViewTip);
        m_FeedButton.onClick.RemoveListener(ReleaseViewTip);
        m_SleepButton.onClick.RemoveListener(ReleaseViewTip);
        m_PlayButton.onClick.RemoveListener(ReleaseViewTip);

        if (SingletonManual<MainManager>.Instance == null)
        {
            return;
        }
        // Skips unsubscribing when the level is 0 or below, matching the case where Initialize
        // stopped before subscribing.
        if(SingletonManual<MainManager>.Instance.AnimalInfo.AnimalLevel <= 0)
        {
            return;
        }

        SingletonManual<MainManager>.Instance.AnimalInfo.EventHappinessLevelChanged -= OnChangedHappinesLevel;

        if (SingletonManual<MainManager>.Instance.PlayerAnimal == null)
        {
            return;
        }
        SingletonManual<MainManager>.Instance.PlayerAnimal.EventBehaviourStarted -= StartBehavior;
        SingletonManual<MainManager>.Instance.PlayerAnimal.EventBehaviourEnded -= EndBehavior;
    }

    private void EndBehavior(AnimalBehaviourType behType)
    {
        // Only the end of the sleep behaviour triggers a recheck, so the sleep tip shown at its
        // start can be replaced or hidden.
        if (behType == AnimalBehaviourType.HappinesSleep)
        {
            CheckHappines();
        }
    }

    private void StartBehavior(AnimalBehaviourType behType)
    {
        if (behType == AnimalBehaviourType.HappinesSleep)
        {
            ActivateHappines(HappinessType.Sleep);
        }
    }

    private void OnChangedHappinesLevel(HappinessType hapType, float value)
    {
        CheckHappines();
    }

    /// <summary>
    /// Checks needs in a fixed priority: sleeping while sleep is below 1, then toilet, feed, sleep
    /// and play below redLine. The first matching need ends the check even when its tip is
    /// suppressed, so lower needs are not shown. Example: toilet 0.5, feed 0.2, play 0.1 gives the
    /// Feed tip, and play waits until feed rises.
    /// </summary>
    private void CheckHappines()
    {
        if (SingletonManual<MainManager>.Instance.AnimalInfo.IsSleep() && SingletonManual<MainManager>.Instance.AnimalInfo.GetHappinessValue(HappinessType.Sleep) < 1)
        {
            ActivateHappines(HappinessType.Sleep);
            return;
        }

        float play = SingletonManual<MainManager>.Instance.AnimalInfo.GetHappinessValue(HappinessType.Play);
        float feed = SingletonManual<MainManager>.Instance.AnimalInfo.GetHappinessValue(HappinessType.Feed);
        float sleep = SingletonManual<MainManager>.Instance.AnimalInfo.GetHappinessValue(HappinessType.Sleep);
        float toilet = SingletonManual<MainManager>.Instance.AnimalInfo.GetHappinessValue(HappinessType.Toilet);

        if (toilet < redLine)
        {
            // No toilet tip while the animal is already in the toilet behaviour, but the return
            // still blocks the needs below it.
            if (SingletonManual<MainManager>.Instance.PlayerAnimal.CurrentBehaviour.BehaviourType != AnimalBehaviourType.HappinesToilet)
                ActivateHappines(HappinessType.Toilet);
            return;
        }

        if (feed < redLine)
        {
            if (SingletonManual<MainManager>.Instance.PlayerAnimal.CurrentBehaviour.BehaviourType != AnimalBehaviourType.HappinesFeed)
                ActivateHappines(HappinessType.Feed);
            return;
        } 


        if (sleep < redLine)
        {
            ActivateHappines(HappinessType.Sleep);
            return;
        }

        if (play < redLine)
        {
            if (SingletonManual<MainManager>.Instance.PlayerAnimal.CurrentBehaviour.BehaviourType != AnimalBehaviourType.HappinesPlay)
                ActivateHappines(HappinessType.Play);
            return;
        }
        // Every need is at or above 0.35 and the animal is not sleeping short of full sleep, so
        // the tip is hidden.
        ReleaseViewTip();
    }

    private void ActivateHappines(HappinessType hapType)
    {
        if (!isShow)
        {
            // ShowAndFixed sets no auto-hide timer, so the tip stays until ReleaseViewTip runs.
            m_Animator.ShowAndFixed();
        }
        isShow = true;
        ClearTipInfo(hapType);
    }

    /// <summary>
    /// Despite the parameter name, enables only the button for the given need and disables the
    /// other three.
    /// </summary>
    private void ClearTipInfo(HappinessType ignore)
    {
        m_ToiletButton.gameObject.SetActive(ignore == HappinessType.Toilet);
        m_FeedButton.gameObject.SetActive(ignore == HappinessType.Feed);
        m_SleepButton.gameObject.SetActive(ignore == HappinessType.Sleep);
        m_PlayButton.gameObject.SetActive(ignore == HappinessType.Play);
    }

    private void ReleaseViewTip()
    {
        isShow = false;
        m_Animator.Hide();
    }

}
