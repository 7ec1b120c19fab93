using UnityEngine;

/// <summary>
/// level up behaviour
/// </summary>
public class AnimalBehaviourLevelUp : AnimalBehaviourBase
{
    
    protected override void Reset()
    {
        base.Reset();
        m_behaviourName = AnimalBehaviourType.LevelUp;
        m_behaviourIndex = 22;
    }

    protected override void StartBehaviourInner()
    {
        base.StartBehaviourInner();

        MainManager.Instance.AnimalInfo.SetSleep(false);

        // Until the tutorial step is complete, losing tracking during level-up loads that tutorial
        // step.
        if (!TutorialManager.CheckStateComplete(TutorialStateType.T_21))
        {
            MainManager.Instance.ARController.EventTrackingObjectLost += OnTackingEnded;
        }
    }

    /// <summary>
    /// get playable audio clip
    /// </summary>
    /// <param name="animStateHash">animation
    /// state hash</param>
    /// <returns>audio clip</returns>
    protected override AudioClip GetCurrentAudioClip(int animStateHash)
    {
        return m_animalController.Sounds.LevelUp;
    }

    /// <summary>
    /// when animal has lost
    /// </summary>
    private void OnTackingEnded()
    {
        // Unsubscribes first so the tutorial step is loaded only once per level-up.
        MainManager.Instance.ARController.EventTrackingObjectLost -= OnTackingEnded;

        TutorialManager.LoadTutorialState(TutorialStateType.T_21, null);
    }

    /// <summary>
    /// call when animal behaviour is finished
    /// </summary>
    protected override void OnFinishBehaviourInner()
    {
        base.OnFinishBehaviourInner();

        // Finishing without losing tracking still loads the tutorial step and drops the
        // subscription.
        if (!TutorialManager.CheckStateComplete(TutorialStateType.T_21))
        {
            OnTackingEnded();
        }
    }
}
