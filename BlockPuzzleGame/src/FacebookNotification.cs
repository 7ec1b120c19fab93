/*
 * Shows a Facebook badge that leads the player through two rewarded steps, logging in and then
 * joining a community page, once the animal reaches a configured level. SetState stores the State
 * both in the field and, as an int, in Profile's account settings, and UpdateVisibility redraws
 * the badge from it. Presses go through message boards whose callbacks start the login or open the
 * page. Login results arrive through FacebookController events that are subscribed for each
 * attempt. EventLoginChanged fires after each login result or rejected message.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using WelmeTix;

public class FacebookNotification : MonoBehaviour 
{
    /// <summary>
    /// Stored as ints through FacebookNotifyState, so reordering members changes how saved profiles
    /// are read; Disabled is 0, the field's default.
    /// </summary>
    private enum State
    {
        Disabled,
        NeedLogin,
        NeedLoginPressed,
        NeedJoin,
        NeedJoinPressed,
        Hide,
    }

	[SerializeField]
	private GameObject m_root;

	[SerializeField]
	private Button m_button;

	[SerializeField]
	private Animator m_animator;

	[SerializeField]
	private Image m_facebookImage;

	[SerializeField]
	private Image m_coinImage;

	[SerializeField]
	private Sprite m_oneCoinSprite;

	[SerializeField]
	private Sprite m_threeCoinsSprite;

	[SerializeField]
	private Text m_text;

	private State m_state;

	/// <summary>
	/// Set false only by Login outside the login stages, so the next successful login skips the
	/// join message; UnsubscribeFacebook sets it back to true.
	/// </summary>
	private bool m_applyActions = true;

	private const string AnimationPlayName = "Play";

    private const string FacebookUrl = "https://facebook.com/{0}";

    private const string ComunityName = "ExamplePetCommunity";

	private const string TextTemplate = "+{0}";

	public event Action EventLoginChanged;

	public bool IsEnable
	{
		get { return !IsShouldBeDisabled; }
	}

	public bool IsLogined
	{
		get { return MainManager.Instance.FacebookController.IsLoggedIn; }
	}

	private bool IsShouldBeDisabled
	{
		get { return MainManager.Instance.AnimalInfo.AnimalLevel < BalanceManager.Instance.StartShowFacebookLevel; }
	}

	/// <summary>
	/// In a login stage this acts like a badge press; otherwise it starts the login at once,
	/// without a message board.
	/// </summary>
	public void Login()
	{
		if ( IsLoginState() )
		{
			OnButtonPressed();
		}
		else
		{
			m_applyActions = false;
			OnFacebookLoginPressed();
		}
	}

	public void Logout()
	{
		MainManager.Instance.FacebookController.Logout();
	}

	/// <summary>
	/// Awake runs before OnEnable, so m_state still holds its default Disabled here and the level
	/// listener is added.
	/// </summary>
	protected void Awake()
	{
		m_button.onClick.AddListener(OnButtonPressed);

		if ( IsShouldBeDisabled || m_state == State.Disabled )
		{
			ExperienceManager.Instance.EventLevelChanged += OnLevelChanged;
		}
	}

	protected void OnEnable()
	{
		UpdateState();
		UpdateVisibility();
	}

	protected void OnDestroy()
	{
		UnsubscribeFacebook();

		m_button.onClick.RemoveListener(OnButtonPressed);
		ExperienceManager.Instance.EventLevelChanged -= OnLevelChanged;
	}

	protected void Reset()
	{
		m_root = null;
		m_button = null;
		m_animator = null;
		m_facebookImage = null;
		m_coinImage = null;
		m_oneCoinSprite = null;
		m_threeCoinsSprite = null;
		m_text = null;
	}

	/// <summary>
	/// A saved Disabled while the level is still below the threshold leaves m_state unchanged.
	/// </summary>
	private void UpdateState()
	{
		int state = Profile.Instance.AccountSettings.FacebookNotifyState;
		if ( state == (int) State.Disabled && IsShouldBeDisabled )
		{
			return;
		}
		m_state = (State) state;
	}

	/// <summary>
	/// Disabled and Hide switch every piece off. Login stages show the three-coin sprite with the
	/// login reward, and join stages show the one-coin sprite with the join reward, e.g. "+5" for a
	/// reward of 5. Play is true only in the unpressed stages.
	/// </summary>
	private void UpdateVisibility()
	{
		switch ( m_state )
		{
		case State.Disabled:
			m_facebookImage.gameObject.SetActive(false);
			m_coinImage.gameObject.SetActive(false);
			m_text.gameObject.SetActive(false);

			m_root.SetActive(false);
			break;

		case State.NeedLogin:
		case State.NeedLoginPressed:
			m_root.SetActive(true);
			m_facebookImage.gameObject.SetActive(true);

			m_coinImage.overrideSprite = m_threeCoinsSprite;
			m_coinImage.SetNativeSize();
			m_coinImage.gameObject.SetActive(true);
			
			m_animator.SetBool(AnimationPlayName, m_state == State.NeedLogin);

			m_text.text = string.Format(TextTemplate, BalanceManager.Instance.FacebookLoginReward);
			m_text.gameObject.SetActive(true);
			break;

		case State.NeedJoin:
		case State.NeedJoinPressed:
			m_root.SetActive(true);
			m_facebookImage.gameObject.SetActive(true);

			m_coinImage.overrideSprite = m_oneCoinSprite;
			m_coinImage.SetNativeSize();
			m_coinImage.gameObject.SetActive(true);

			m_animator.SetBool(AnimationPlayName, m_state == State.NeedJoin);

			m_text.text = string.Format(TextTemplate, BalanceManager.Instance.FacebookJoinCommunityReward);
			m_text.gameObject.SetActive(true);
			break;

		case State.Hide:
			m_facebookImage.gameObject.SetActive(false);
			m_coinImage.gameObject.SetActive(false);
			m_text.gameObject.SetActive(false);
			
			m_root.SetActive(false);
			break;
		}
	}

	/// <summary>
	/// Saving here is what lets UpdateState restore the stage on the next OnEnable.
	/// </summary>
	private void SetState(State state)
	{
		m_state = state;
		Profile.Instance.AccountSettings.FacebookNotifyState = (int) state;
		UpdateVisibility();
	}

    private void OpenComunityPage()
    {
        string url = string.Format(FacebookUrl, ComunityName);
        Application.OpenURL(url);
    }

    private void ShowJoinComunityMessage()
    {
		// Marked pressed first, so the badge stops pulsing even if the message is rejected.
		SetState(State.NeedJoinPressed);
		MessageBoardManager.Instance.Show(MessageBoardType.FacebookJoinComunity, OnJoinCommunityPressed, OnMessageRejected);
    }

    private void LoginFacebook()
    {
		MainManager.Instance.FacebookController.EventLogined += OnFacebookLogined;
		MainManager.Instance.FacebookController.EventLoginFailed += OnFacebookLoginFailed;
		MainManager.Instance.FacebookController.Login();
    }

	private void UnsubscribeFacebook()
	{
		MainManager.Instance.FacebookController.EventLoginFailed -= OnFacebookLoginFailed;
		MainManager.Instance.FacebookController.EventLogined -= OnFacebookLogined;

		m_applyActions = true;
	}

	private bool IsLoginState()
	{
		return m_state == State.NeedLogin || m_state == State.NeedLoginPressed;
	}

	private bool IsJoinState()
	{
		return m_state == State.NeedJoin || m_state == State.NeedJoinPressed;
	}

	private void OnLevelChanged()
	{
		if ( MainManager.Instance.AnimalInfo.AnimalLevel >= BalanceManager.Instance.StartShowFacebookLevel && 
			m_state == State.Disabled  )
		{
			ExperienceManager.Instance.EventLevelChanged -= OnLevelChanged;

			// Unlocking starts at NeedLogin, so the login stages come before the join stages.
			SetState(State.NeedLogin);
			UpdateVisibility();
		}
	}
    
	/// <summary>
	/// Stages other than the login and join ones open the page directly.
	/// </summary>
	private void OnButtonPressed()
	{
		if ( IsLoginState() )
		{
			SetState(State.NeedLoginPressed);
			MessageBoardManager.Instance.Show(MessageBoardType.FacebookLogin, OnFacebookLoginPressed, OnMessageRejected);
		}
		else if ( IsJoinState() )
		{
			ShowJoinComunityMessage();
		}
		else
		{
			OpenComunityPage();
		}
	}

	private void OnFacebookLoginPressed()
	{
		LoginFacebook();
		m_animator.SetBool(AnimationPlayName, false);
	}

	/// <summary>
	/// Hide is saved, so the badge stays off after the join reward is paid.
	/// </summary>
	private void OnJoinCommunityPressed()
	{
		OpenComunityPage();
		SetState(State.Hide);
		MainManager.Instance.AccountInfo.AddCoins(BalanceManager.Instance.FacebookJoinCommunityReward, CoinSourceType.FacebookJoinCommunityReward);
	}
	
	private void OnMessageRejected()
	{
		m_animator.SetBool(AnimationPlayName, false);
		EventLoginChanged.SafeInvoke();
	}

	/// <summary>
	/// From a login stage this moves to NeedJoin and pays the login reward; from a join stage it
	/// opens the join message unless Login cleared m_applyActions. The handlers are then removed,
	/// on success as on failure.
	/// </summary>
	private void OnFacebookLogined()
	{
		if ( IsLoginState() )
		{
			SetState(State.NeedJoin);
			MainManager.Instance.AccountInfo.AddCoins(BalanceManager.Instance.FacebookLoginReward, CoinSourceType.FacebookLoginReward);
		}
		else if ( m_applyActions && IsJoinState() )
		{
			ShowJoinComunityMessage();
		}

		UnsubscribeFacebook();

		EventLoginChanged.SafeInvoke();
	}

	private void OnFacebookLoginFailed()
	{
		UnsubscribeFacebook();

		EventLoginChanged.SafeInvoke();
	}
}
