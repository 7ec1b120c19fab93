/*
 * Shows a target tip that closes itself after TimeClose seconds. Close plays the "Up" animation,
 * and a second later the tip hides, raises OnCloseTargetTip and opens the level-up panel if a
 * level object is set. DeactivateView hides it at once without opening the panel.
 */
using System;
using UnityEngine;

public class TargetTip : MonoBehaviour
{
    public MinigamesLevels MinigamesLevels;
    public Action OnCloseTargetTip;
    public float TimeClose = 3f;

    private Animator Animation;

    public void Awake()
    {
        Animation = gameObject.GetComponent<Animator>();
        Invoke("Close", TimeClose);
        gameObject.SetActive(true);
    }

    public void Close()
    {
        CancelInvoke();
        Animation.Play("Up");
        Invoke("CloseAction", 1f);
    }

    private void CloseAction()
    {
        gameObject.SetActive(false);
        OnCloseTargetTip.SafeInvoke();

        if (MinigamesLevels)
        {
            MinigamesLevels.OpenLevelUpPanel();
        }
    }

    public void DeactivateView()
    {
        CancelInvoke();
        gameObject.SetActive(false);
        OnCloseTargetTip.SafeInvoke();
    }
}
