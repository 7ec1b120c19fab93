/*
 * Drives the sleep need. While this behaviour is active, the stored sleep value rises with elapsed
 * real time. While the animal is awake it drains, at the full rate for the first two minutes since
 * the last stamp and then at the slower m_inactiveDischargeMinutes rate. CheckHappinesLevel is a
 * coroutine that first resumes a sleep AnimalInfo still records, forcing this behaviour through
 * the controller until a loop animation plays. After that it updates the value about once a
 * minute. Every update measures from the sleep timestamp in AnimalInfo and stamps it again. Once
 * the sleep loop has begun, any request for another behaviour wakes the animal.
 */
using System;
using System.Collections;
using System.Linq;
using WelmeTix;
using UnityEngine;

public class AnimalBehaviourSleep : AnimalBehaviourHappines
{
    /// <summary>
    /// Set when the animator enters one of m_loopAnimStateNames, and cleared when the behaviour
    /// finishes. Only while it is set can another behaviour request wake the animal.
    /// </summary>
    private bool m_isLoopStarted;

    [SerializeField]
    private string[] m_loopAnimStateNames = new string[0];

    [SerializeField]
    private float m_inactiveDischargeMinutes = 480;

    public override void Init(AnimalController animalController)
    {
        base.Init(animalController);

        // Through this subscription, a request for any other behaviour can wake the animal (see
        // OnTryStarteNewBehaviour).
        animalController.EventTryStartNewBehaviour += OnTryStarteNewBehaviour;
    }

    public override bool IsDenied()
    {
        var value = MainManager.Instance.AnimalInfo.GetHappinessValue(HappinessType.Sleep);

        // Sleep is refused while the value is above 0.95, so from idle the controller starts
        // Denied instead.
        return (value > 0.95f);
    }

    public override IEnumerator CheckHappinesLevel()
    {
        // Resumes a sleep that AnimalInfo still records. It enters the animator directly through
        // the break trigger rather than the normal start.
        if (MainManager.Instance.AnimalInfo.IsSleep())
        {
            Animator.SetInteger(IndexParamName, m_behaviourIndex);
            Animator.SetTrigger(BreakParamName);
            m_animalController.ForceBehaviour = this;
            
            m_isActive = true;

            while (true)
            {
                yield return new WaitForEndOfFrame();

                var state = Animator.GetCurrentAnimatorStateInfo(m_animLayer);

                // Polled once per frame until the current state on m_animLayer is one of the loop
                // states.
                bool isCurrentLoop = m_loopAnimStateNames.Any(t => Animator.StringToHash(t) == state.shortNameHash);

                if (isCurrentLoop)
                {
                    var value = MainManager.Instance.AnimalInfo.GetHappinessValue(HappinessType.Sleep);

                    // If sleep is already full when the loop is reached, the animal is woken right
                    // away.
                    if (value == 1)
                    {
                        ResetSleepBehaviour();
                    }

                    break;
                }
            }
        }

        // Each tick credits or drains the time since the last stamp, then waits a little over a
        // minute.
        while (true)
        {
            UpdateHappinessValue();

            yield return new WaitForSeconds(60.1f);
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Left empty, so the base Reset is not run for this component.
    /// </summary>
    protected override void Reset()
    {
    }

    protected override void StartBehaviourInner()
    {
        base.StartBehaviourInner();

        MainManager.Instance.AnimalInfo.SetSleep(true);
    }

    protected override void OnFinishBehaviourInner()
    {
        MainManager.Instance.AnimalInfo.SetSleep(false);

        base.OnFinishBehaviourInner();

        // Passes 1 explicitly, so the time since the last stamp is credited at the gaining rate
        // whatever m_isActive holds now.
        UpdateHappinessValue(1);

        m_isLoopStarted = false;
    }

    protected override void OnHappinessFinished()
    {
        // Sleep only counts as finished once the value has reached 1; earlier calls are ignored.
        if (MainManager.Instance.AnimalInfo.GetHappinessValue(HappinessType.Sleep) >= 1)
        {
            base.OnHappinessFinished();
        }
    }

    protected override void OnStartedCurrentAnimation(int oldNameHash, int newNameHash)
    {
        base.OnStartedCurrentAnimation(oldNameHash, newNameHash);

        foreach (var sName in m_loopAnimStateNames)
        {
            if (newNameHash == Animator.StringToHash(sName))
            {
                m_isLoopStarted = true;

                break;
            }
        }
    }

    protected override void UpdateHappinessValue()
    {
        // Gains while this behaviour is active and drains otherwise.
        UpdateHappinessValue(m_isActive ? 1 : -1);
    }

    private void UpdateHappinessValue(float mult)
    {
        var lastExitTime = MainManager.Instance.AnimalInfo.GetHappinessDateTime(HappinessType.Sleep);

        double minutesPassed;
        var timeDif = DateTime.Now - lastExitTime;
        minutesPassed = timeDif.TotalMinutes;
        // A timestamp in the future gives zero rather than a negative span.
        float diffMinutes = Mathf.Clamp((float)minutesPassed, 0, float.MaxValue);

        if (mult < 0)
        {
            // Example: 10 minutes awake gives 2 minutes drained at the full rate
            // (2/m_fullDischargeMinutes), leaving 8 for the slower rate below.
            float inactiveDaedMinutes = Mathf.Min(diffMinutes, 2);
            var decreaseSleep = inactiveDaedMinutes/m_fullDischargeMinutes;
            AddSleepHappiness(-decreaseSleep);

            diffMinutes -= inactiveDaedMinutes;
        }

        if (diffMinutes > 0)
        {
            var decreaseSleep = diffMinutes/m_fullDischargeMinutes;

            decreaseSleep *= mult;

            if (mult < 0)
            {
                // Scaling by full/inactive turns the amount into
                // diffMinutes/m_inactiveDischargeMinutes. With the default, the 8 remaining
                // minutes drain 8/480.
                decreaseSleep *= m_fullDischargeMinutes/m_inactiveDischargeMinutes;
            }

            AddSleepHappiness(decreaseSleep);
        }

        // Restamps the sleep time, so the next update only counts time after this one.
        MainManager.Instance.AnimalInfo.SetHappinessDateTime(HappinessType.Sleep);
    }

    private void AddSleepHappiness(float value)
    {
        var sleepHappines = MainManager.Instance.AnimalInfo.GetHappinessValue(HappinessType.Sleep);

        // Experience is given only for a gain above 0.5 in one call. That needs more than half of
        // m_fullDischargeMinutes credited at once; drains are negative and never qualify.
        if (value > 0.5f)
        {
            Singleton<ExperienceManager>.Instance.AddExperience(ExperienceType.Action);
        }

        MainManager.Instance.AnimalInfo.ChangeHappiness(HappinessType.Sleep, sleepHappines + value);
    }

    /// <summary>
    /// Wakes the animal: sets animator index 0 and the stop trigger, then reports the behaviour as
    /// updated.
    /// </summary>
    private void ResetSleepBehaviour()
    {
        Animator.SetInteger(IndexParamName, 0);
        Animator.SetTrigger(StopParamName);

        OnBehaviourUpdated();
    }

    private void OnTryStarteNewBehaviour(AnimalBehaviourType behType)
    {
        if (!m_isActive)
        {
            return;
        }

        // Requests that arrive during falling asleep, before any loop state has started, leave the
        // sleep running.
        if (!m_isLoopStarted)
        {
            return;
        }

        ResetSleepBehaviour();
    }
}
