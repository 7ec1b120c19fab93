/*
 * Shows the sleep countdown from the linked SleepTimerController. Two seconds after the countdown
 * appears it also shows an animated energy panel, and both hide when the countdown stops.
 */
using UnityEngine;
using UnityEngine.UI;

public class SleepTimerPanel : MonoBehaviour
{
    [SerializeField]
    PanelAnimationUI m_AddEnergyPanel = null;

    [SerializeField]
    SleepTimerController m_SleepController = null;

    [SerializeField]
    GameObject m_TimePanel = null;
    [SerializeField]
    Text m_Timer = null;

    private void OnEnable()
    {
        SetAddPanelActive(false);
        // The controller's current state is applied before subscribing, so a countdown that is
        // already running shows at once.
        OnTimerEnded(m_SleepController.isShowTimer);
        m_SleepController.OnTimerChanged += OnTimerChanged;
        m_SleepController.OnTimerShow += OnTimerEnded;
    }

    private void OnTimerEnded(bool state)
    {
        m_TimePanel.SetActive(state);
        if (state)
        {
            // If the countdown stops before the delay ends, SetAddPanelActive cancels the pending
            // activation.
            Invoke("ActivateAddPanel", 2);
        }
        else
        {
            SetAddPanelActive(false);
        }
    }

    private void SetAddPanelActive(bool isActive)
    {
        // Unity's null check also treats a destroyed panel as missing.
        if (!m_AddEnergyPanel)
            return;
        // CancelInvoke clears any pending ActivateAddPanel call before the new state is applied.
        CancelInvoke();
        m_AddEnergyPanel.gameObject.SetActive(isActive);
        if (isActive)
        {
            m_AddEnergyPanel.ShowAndFixed();
        }
        else
        {
            m_AddEnergyPanel.Hide();
        }
    }

    private void ActivateAddPanel()
    {
        SetAddPanelActive(true);
    }

    void OnTimerChanged(string timer)
    {
        m_Timer.text = timer;
    }

    private void OnDisable()
    {
        SetAddPanelActive(false);
        m_SleepController.OnTimerChanged -= OnTimerChanged;
        m_SleepController.OnTimerShow -= OnTimerEnded;
    }
}
