using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Image notice that also shows a coin reward.
/// </summary>
public class MessageBoardFacebookView : MessageBoardImageView
{
	#region Fields
	[SerializeField]
	private Text m_coinText;
	#endregion

	#region Properties
	public int CoinCount
	{
		set
		{
			// The count appears with no digit grouping, e.g. 1500 shows as 1500.
			m_coinText.text = value.ToString();
		}
	}
	#endregion

	#region Unity methods
	protected override void Awake()
	{
		base.Awake();
	}

	protected override void Reset()
	{
		base.Reset();

		m_coinText = null;
	}
	#endregion
}
