/*
 * Plays show and hide animations for a panel and tracks whether it is shown. Show toggles the
 * panel and, when HideTime is positive, hides it again after HideTime seconds; ShowAndFixed shows
 * it without a timer. While the panel is shown, the ButtonCheck object and its child images are
 * tinted gray, and they turn white again on hide. OnShowPanel and OnHidePanel fire on each actual
 * change.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PanelAnimationUI :MonoBehaviour
{
    [SerializeField]
    private GameObject ButtonCheck;
    [SerializeField]
    private Animator UiAnimator;
    [SerializeField]
    private UnityEvent OnShowPanel;
    [SerializeField]
    private UnityEvent OnHidePanel;

    [SerializeField]
    private float HideTime = 4f;

    private bool isShow = false;
    /// <summary>
    /// Cleared in Start when HideTime is 0 or less, which turns off the auto-hide timers in Show
    /// and ActivateHideDuration.
    /// </summary>
    private bool isNotHide = true;
    private void Start()
    {
        if(HideTime <= 0)
        {
            isNotHide = false;
        }
    }

    public void Show()
    {
        if (isNotHide)
        {
            CancelInvoke("Hide");
        }
        if (!isShow)
        {
            SetButtonView(false);        
            isShow = true; 
            OnShowPanel.Invoke();
            UiAnimator.Play("Show"); 
            if (isNotHide)
            {
                Invoke("Hide", HideTime);
            }
        }
        else
        {
            // A second Show on an already shown panel hides it.
            Hide();
        }
    }
    public void ShowAndFixed()
    {
        // Cancels any pending auto-hide so the panel stays until Hide is called.
        CancelInvoke("Hide");
        if (isShow)
        {
            return;
        }
        SetButtonView(false);        
        isShow = true; 
        OnShowPanel.Invoke();
        UiAnimator.Play("Show");
    }

    private void OnEnable()
    {
        if (isShow)
        {
            // Replays the Show state after re-enable so the animator's pose matches isShow.
            UiAnimator.Play("Show");
        }
    }

    private void SetButtonView(bool  isActive)
    {  
        if (ButtonCheck)
        {
            ImageActivate(ButtonCheck, isActive);
        }
    }

    private void ImageActivate(GameObject button, bool isActive)
    {
        var color = !isActive ? Color.gray : Color.white;
        Image image = button.GetComponent<Image>();
        if(image)
        {
            image.color = color;
        }

        foreach (Image img in button.GetComponentsInChildren<Image>())
        {
            img.color = color;
        }
    }

    /// <summary>
    /// Restarts the auto-hide countdown and un-grays the button; does nothing when auto-hide is
    /// off.
    /// </summary>
    public void ActivateHideDuration()
    {
        if (!isNotHide)
        {
            return;
        }

        SetButtonView(true);
        CancelInvoke("Hide");
        Invoke("Hide", HideTime);
    }

    public void Hide()
    {
        if (!isShow)
        {
            return;
        }

        SetButtonView(true);  
        UiAnimator.Play("Hide");
        OnHidePanel.Invoke();      
        isShow = false;

    }


    public void ActivateTutorial()
    {
        if (TutorialManager.GetFirstStateNotComplete(TutorialGroupType.MainButtons) !=
            TutorialStateType.None)
        {
            // Loads the MainButtons tutorial after 0.3 seconds, only while that group still has an
            // incomplete state.
            Invoke("TutorialActive", 0.3f);
        }
    }


    private void TutorialActive()
    {
        TutorialManager.LoadTutorialState(TutorialGroupType.MainButtons, null);
    }
}
