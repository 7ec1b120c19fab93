/*
 * First UseDogAR step, ended by any press while the main UI's GraphicRaycaster is disabled so the
 * game UI ignores clicks. Completion waits for tracking when an ARKitController is not tracking
 * yet; otherwise it re-enables the raycaster and completes at once. Skipping marks UseDogAR
 * complete, then still goes through this wait.
 */
using WelmeTix;
using UnityEngine;
using UnityEngine.UI;

public class TutorialState1 : TutorialState
{
    private GraphicRaycaster hideObject;
    private ARKitController arkit;

    public TutorialState1()
    {
    }

    public override void Activate(TutorialManager tutorialManager)
    {
        base.Activate(tutorialManager);
        TutorialType = TutorialStateType.T_1;
        tutorial.SetActiveBackground(false);
        tutorial.SetActiveButton(false);
        tutorial.SetTouchAction(true, TutorialManager.FingerType.Touch);
        tutorial.ShowFinger(new Vector2(0f, -500f), TutorialManager.FingerType.Touch);
        hideObject = GameObject.Find("/MainGameUI").GetComponent<GraphicRaycaster>();
        hideObject.enabled = false;
    }

    public override void StateComplete()
    {
        arkit = SingletonManual<MainManager>.Instance.ARController as ARKitController;
        if (arkit != null && !SingletonManual<MainManager>.Instance.ARController.IsTrackingNow)
        {
            tutorial.HideFinger();
            arkit.EventTrackingFinished += OnTrackingFinished;
        }
        else
        {
            hideObject.enabled = true;
            base.StateComplete();
        }
    }

    /// <summary>
    /// Fires when tracking ends. Unsubscribing first keeps a later tracking event from completing
    /// the step again.
    /// </summary>
    private void OnTrackingFinished()
    {

        if (arkit != null)
        {
            arkit.EventTrackingFinished -= OnTrackingFinished;
        }
        hideObject.enabled = true;
        base.StateComplete();
    }

    public override void SkipTutorial()
    {
        tutorial.SetTutorialComplete(TutorialGroupType.UseDogAR);
        base.SkipTutorial();
    }
}
