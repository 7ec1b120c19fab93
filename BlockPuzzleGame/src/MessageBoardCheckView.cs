using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Board with a checkbox. Both buttons report the box's state at the moment of the click.
/// </summary>
public class MessageBoardCheckView : MonoBehaviour
{
    #region Events
    public event Action<bool> EventOkButtonPressed;
    public event Action<bool> EventAdditionalButtonPressed;
    #endregion

    #region Fields
    [Header("Refs")]
    [SerializeField]
    private Text m_messageText;

    [SerializeField]
    private Button m_okButton;

    [SerializeField]
    private Button m_additionalButton;

    [SerializeField]
    private Text m_okText;

    [SerializeField]
    private Text m_additionalText;

    [SerializeField]
    private Toggle m_checkMark;

    [SerializeField]
    private Text m_checkMarkText;
    #endregion

    #region Properties
    public string Message
    {
        set { m_messageText.text = value; }
    }

    public string OkButtonText
    {
        set { m_okText.text = value; }
    }

    public string AdditionalButtonText
    {
        set { m_additionalText.text = value; }
    }

    public string CheckMarkText
    {
        set { m_checkMarkText.text = value; }
    }

    /// <summary>
    /// Setting this changes the toggle's state, so the value sent by the next click follows it.
    /// </summary>
    public bool IsCheckMarkChecked
    {
        get { return m_checkMark.isOn; }
        set { m_checkMark.isOn = value; }
    }

    /// <summary>
    /// This can only be set. Values other than OneButton and TwoButton change nothing.
    /// </summary>
    public MessageBoardMode Mode
    {
        set
        {
            switch(value)
            {
                case MessageBoardMode.OneButton:
                    m_okButton.gameObject.SetActive(true);
                    m_additionalButton.gameObject.SetActive(false);
                    break;
                case MessageBoardMode.TwoButton:
                    m_okButton.gameObject.SetActive(true);
                    m_additionalButton.gameObject.SetActive(true);
                    break;
            }
        }
    }
    #endregion

    #region Unity methods
    /// <summary>
    /// All buttons must be assigned, because they are wired without null checks.
    /// </summary>
    protected void Awake()
    {
        m_okButton.onClick.AddListener(OnOkButtonPressed);
        m_additionalButton.onClick.AddListener(OnAdditionalButtonPressed);
    }

    protected void OnDestroy()
    {
        m_additionalButton.onClick.RemoveListener(OnAdditionalButtonPressed);
        m_okButton.onClick.RemoveListener(OnOkButtonPressed);
    }

    protected void Reset()
    {
        m_messageText = null;
        m_okButton = null;
        m_additionalButton = null;
        m_okText = null;
        m_additionalText = null;
        m_checkMark = null;
        m_checkMarkText = null;
    }
    #endregion

    #region Callbacks
    private void OnOkButtonPressed()
    {
        // The checkbox state is read when the button is clicked, not when the board opens.
        EventOkButtonPressed.SafeInvoke(IsCheckMarkChecked);
    }

    private void OnAdditionalButtonPressed()
    {
        EventAdditionalButtonPressed.SafeInvoke(IsCheckMarkChecked);
    }
    #endregion
}
