/*
 * Forwards OnClick to the linked button's click listeners, and hides that button's game object
 * while this component is enabled, showing it again on disable.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClickButton : MonoBehaviour
{
    public Button TargetButton;

    public void OnClick()
    {
        if (TargetButton)
        {
            TargetButton.onClick.Invoke();
        }
    }

    void OnEnable()
    {
        if (TargetButton)
        {
            TargetButton.gameObject.SetActive(false);
        }
    }

    void OnDisable()
    {
        if (TargetButton)
        {
            TargetButton.gameObject.SetActive(true);
        }
    }
}
