/*
 * Login marks the attempt and hands it to the subclass's LoginInner. The subclass ends the attempt
 * through OnLoginFinished, OnLoginCanceled or OnLoginFailed(error), and each of these clears
 * IsLoggingIn before the base notification. Contacts arrive as OnStartGettingContacts, then one
 * AddContact per contact, then OnContactsGot. Unless overridden, GetFriendList reports failure at
 * once.
 */
using System;
using System.Collections.Generic;
using Soomla.Profile;
using UnityEngine;

/// <summary>
/// Social network reached through Soomla Profile: login state, the contact list gathered page by
/// page, and posting on the user's own page. Subclasses do the provider's own login.
/// </summary>
public abstract class SoomlaSocialNetworkController : SocialNetworkController
{
	/// <summary>
	/// Contact paging stops once this many contacts are gathered.
	/// </summary>
	private const int MaxContacts = 100;

	public event Action<List<IUserProfile>> EventContactsGot;
	public event Action EventGetContactsFailed;

	private readonly List<IUserProfile> m_contacts = new List<IUserProfile>();
	private bool m_isLoggedIn;
	private bool m_isLogEnabled = true;

	public override bool IsLoggedIn
	{
		get { return m_isLoggedIn; }
	}

	public override bool IsLoggingIn { get; protected set; }

	protected abstract Provider Provider { get; }

	protected abstract string ControllerName { get; }

	protected bool CanAddContacts
	{
		get { return m_contacts.Count < MaxContacts; }
	}

	public override void Init()
	{
		base.Init();

		OnSoomlaProfileInited();
	}

	public override void Login()
	{
		// A call while logged in or mid-attempt is dropped, so LoginInner runs once per attempt.
		if (IsLoggedIn || IsLoggingIn)
		{
			return;
		}

		IsLoggingIn = true;
		LoginInner();
	}

	public override void Logout()
	{
		// Only local state is cleared; the provider is not told, and a later Login goes through
		// LoginInner again.
		m_isLoggedIn = false;
		IsLoggingIn = false;
	}

	public void DisableLogging()
	{
		m_isLogEnabled = false;
	}

	public virtual void GetFriendList()
	{
		OnGetContactsFailed();
	}

	protected virtual void OnSoomlaProfileInited()
	{
	}

	protected abstract void LoginInner();

	protected void OnLoginFinished()
	{
		IsLoggingIn = false;
		m_isLoggedIn = true;
		OnLogined();
	}

	protected void OnLoginCanceled()
	{
		IsLoggingIn = false;
		OnLoginFailed();
	}

	protected void OnLoginFailed(string error)
	{
		if (m_isLogEnabled)
		{
			Debug.LogWarning(ControllerName + ": login failed: " + error);
		}

		IsLoggingIn = false;
		OnLoginFailed();
	}

	protected void OnStartGettingContacts()
	{
		m_contacts.Clear();
	}

	protected void AddContact(IUserProfile contact)
	{
		// Contacts past MaxContacts are dropped: with 100 gathered, the 101st is ignored.
		if (CanAddContacts)
		{
			m_contacts.Add(contact);
		}
	}

	protected void OnContactsGot()
	{
		// Listeners get a copy, so a kept list isn't emptied by the next OnStartGettingContacts.
		EventContactsGot.SafeInvoke(new List<IUserProfile>(m_contacts));
	}

	protected void OnGetContactsFailed()
	{
		EventGetContactsFailed.SafeInvoke();
	}

	protected void SharePostOnOwnPage(string message, string name, string caption, string description, string link, string pictureUrl)
	{
		SoomlaProfile.UpdateStory(Provider, message, name, caption, description, link, pictureUrl);
	}
}
