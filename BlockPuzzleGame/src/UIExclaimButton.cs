/*
 * Wraps a Button with an exclamation mark that callers turn on or off; disabling the object hides
 * the mark, so it must be turned on again after each activation.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIExclaimButton : MonoBehaviour
{
    [SerializeField]
    private Button m_button;
    [SerializeField]
    private GameObject m_exclaimMark;

    public Button Button { get { return m_button; } }
    public Button.ButtonClickedEvent onClick
    {
        get { return m_button.onClick; }
        set { m_button.onClick = value; }
    }

    public void EnableExclaimMark(bool isEnable)
    {
        m_exclaimMark.SetActive(isEnable);
    }

    protected void OnDisable()
    {
        m_exclaimMark.SetActive(false);
    }
}
