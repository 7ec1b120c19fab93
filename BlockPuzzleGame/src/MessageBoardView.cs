using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base board. The OK and Cancel buttons must be assigned, because Awake and OnDestroy use them
/// without null checks.
/// </summary>
public class MessageBoardView : MonoBehaviour
{
	#region Fields
	[Header("Refs")]
	[SerializeField]
	private Text m_messageText;

    [SerializeField]
    protected Button m_okButton;

	[SerializeField]
	protected Text m_okText;

    [SerializeField]
    protected Button m_cancelButton;

	[SerializeField]
	protected Text m_cancelText;
	#endregion
	#region Events
	public event Action EventOkButtonPressed;
	public event Action EventCancelButtonPressed;
	public event Action EventCloseButtonPressed;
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

	public string CancelButtonText
	{
		set { m_cancelText.text = value; }
	}

	/// <summary>
	/// The mode is read back from the Cancel button's own active flag, so turning that button on
	/// elsewhere makes this report TwoButton.
	/// </summary>
	public MessageBoardMode Mode
	{
		get
		{
			return m_cancelButton.gameObject.activeSelf ? MessageBoardMode.TwoButton : MessageBoardMode.OneButton;
		}
		set
		{
			// Values other than these two leave both buttons as they are.
			switch(value)
			{
				case MessageBoardMode.OneButton:
					m_okButton.gameObject.SetActive(true);
					m_cancelButton.gameObject.SetActive(false);
					break;
				case MessageBoardMode.TwoButton:
					m_okButton.gameObject.SetActive(true);
					m_cancelButton.gameObject.SetActive(true);
					break;
			}
		}
	}
	#endregion

	#region Methods
	protected virtual void Awake()
	{
		m_okButton.onClick.AddListener(OnOkButtonPressed);
		m_cancelButton.onClick.AddListener(OnCancelButtonPressed);
	}

	protected virtual void OnDestroy()
	{
		m_cancelButton.onClick.RemoveListener(OnCancelButtonPressed);
		m_okButton.onClick.RemoveListener(OnOkButtonPressed);
	}

	protected virtual void Reset()
	{
		m_messageText = null;
		m_okButton = null;
	    m_okText = null;
		m_cancelButton = null;
	    m_cancelText = null;
	}

	protected virtual void OnOkButtonPressed()
	{
		EventOkButtonPressed.SafeInvoke();
	}

	protected virtual void OnCancelButtonPressed()
	{
		EventCancelButtonPressed.SafeInvoke();
	}

	/// <summary>
	/// No button here calls this. Subclasses wire their own close button to it.
	/// </summary>
	protected virtual void OnCloseButtonPressed()
	{
		EventCloseButtonPressed.SafeInvoke();
	}
	#endregion
}
