using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Star rating board. The "later" button shows only after a 5 second wait.
/// </summary>
public class MessageBoardRateUsView : MessageBoardView
{	
	[SerializeField]
	private Sprite m_UnactiveStar;
	
	[SerializeField]
	private Sprite m_ActiveStar;
	
	[SerializeField] 
	private Image[] m_Stars;
	
	[SerializeField]
	private Button m_LaterButton;

	protected override void Awake()
	{
		base.Awake();

	    for(int i = 0; i < m_Stars.Length; ++i)
	    {
            SetStarActive(i, false);
	    }

		m_LaterButton.gameObject.SetActive(false);
		// Called by method name, so renaming OpenLaterButton breaks this without a compile error.
		Invoke("OpenLaterButton", 5f);
	}
	
	/// <summary>
	/// The index is zero-based. Index 3 is the fourth star, so four or more stars open the store
	/// after one second and fewer stars close the board at once.
	/// </summary>
	public void SetActiveStars(int index)
	{
		for(int i = 0; i <= index; ++i)
		{
            SetStarActive(i, true);
		}

		for(int i = index + 1; i < m_Stars.Length; ++i)
		{
            SetStarActive(i, false);
		}
		
		// This also stops the pending "later" button reveal once a star is chosen.
		CancelInvoke();

		if(index >= 3)
		{
			Invoke("GoToStore", 1f);
		}
		else
		{
			Close();
		}
	}

    private void SetStarActive(int index, bool active)
    {
        m_Stars[index].sprite = active ? m_ActiveStar : m_UnactiveStar;
    }
	
	private void OpenLaterButton()
	{
		m_LaterButton.gameObject.SetActive(true);
	}
	
	private void GoToStore()
	{
	    OnOkButtonPressed();
	}

	public void Close()
	{
		OnCancelButtonPressed();
	}
}
