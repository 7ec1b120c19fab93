/*
 * Defines the abstract login contract every social network controller implements, with login
 * success and failure events. Subclasses raise those events through OnLogined and OnLoginFailed.
 * SoomlaUserProfile wraps a Soomla UserProfile as the game's IUserProfile.
 */
using System;
using Soomla.Profile;
using UnityEngine;

public abstract class SocialNetworkController
{
    public event Action EventLogined;
    public event Action EventLoginFailed;

    public abstract bool IsLoggedIn { get; }
    public abstract bool IsLoggingIn { get; protected set; }

    public abstract void Login();
    public abstract void Logout();

    public virtual void Init() { }
    public virtual void DeInit() { }

    protected void OnLogined()
    {
        // SafeInvoke is used so raising with no subscribers does nothing.
        EventLogined.SafeInvoke();
    }
    protected void OnLoginFailed()
    {
        EventLoginFailed.SafeInvoke();
    }
}

public class SoomlaUserProfile : IUserProfile
{
    private readonly UserProfile m_userProfile;

    public SoomlaUserProfile(UserProfile userProfile)
    {
        m_userProfile = userProfile;
    }

    public string UserID { get { return m_userProfile.ProfileId; } }
    /// <summary>
    /// Last name and first name are joined with no separator.
    /// </summary>
    public string Name { get { return m_userProfile.LastName + m_userProfile.FirstName; } }
    public string AvatarUrl { get { return m_userProfile.AvatarLink; } }
}
