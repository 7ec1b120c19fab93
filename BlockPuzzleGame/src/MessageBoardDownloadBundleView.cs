using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The close button is required here, because it is used without a null check.
/// </summary>
public class MessageBoardDownloadBundleView : MessageBoardView
{
	#region Fields
	[SerializeField]
	private Button m_closeButton;
	#endregion

	#region Unity methods
	protected override void Awake()
	{
		base.Awake();

		m_closeButton.onClick.AddListener(OnCloseButtonPressed);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		m_closeButton.onClick.RemoveListener(OnCloseButtonPressed);
	}

	protected override void Reset()
	{
		base.Reset();

		m_closeButton = null;
	}
	#endregion
}
