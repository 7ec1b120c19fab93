/*
 * Base step. Activate stores the manager; StateComplete sets the step's profile flag, raises
 * OnStateComplete so the manager closes, then sends an analytics event. SkipTutorial does the same
 * with the skip flag set.
 */
using System;
using System.Collections.Generic;
using WelmeTix;
using UnityEngine;

/// <summary>
/// Save to WelmeTix.SingletonManual<Profile>.Instance.TutorialSettings state
/// </summary>
public class TutorialState
{
    public  Action<TutorialState> OnStateComplete;
    public TutorialStateType TutorialType;

    protected TutorialManager tutorial;
    private bool isSkeep;

    public virtual void Activate(TutorialManager tutorialManager)
    {
        tutorial = tutorialManager;
    }

    public virtual void StateComplete()
    {
        // Set before the event is raised, so a completion callback that reloads the same group
        // moves on to the next step.
        WelmeTix.SingletonManual<Profile>.Instance.TutorialSettings[TutorialType] = true;
        EndTutorial();
        var analyticsManager = Singleton<AnalyticsManager>.Instance;
        var parameters = new Dictionary<string, object>
        {
            {"tutorial_type", TutorialType.ToString()},
            {"is_skeep", isSkeep}
        };
        analyticsManager.CustomEvent("tutorial_actions", parameters, AnalyticsType.Localytics);
    }

    protected void EndTutorial()
    {
        OnStateComplete.SafeInvoke(this);
        tutorial = null;
    }

    public virtual void SkipTutorial()
    {
        isSkeep = true;
        StateComplete();
    }

    public virtual string GetTutorialTextKey()
    {
        return TutorialType.ToString();
    }
}
