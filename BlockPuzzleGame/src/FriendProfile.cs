/// <summary>
/// Wraps an IUserProfile and passes its id, name and avatar URL through. It adds a settable Level,
/// which starts at 0 and is filled in from the friend-level results.
/// </summary>
public class FriendProfile : IUserProfile
{
    private readonly IUserProfile m_profile;

    public FriendProfile(IUserProfile profile)
    {
        m_profile = profile;
    }
    
    #region IUserProfile

    public string UserID
    {
        get { return m_profile.UserID; }
    }
    
    public string Name
    {
        get { return m_profile.Name; }
    }
    
    public string AvatarUrl
    {
        get { return m_profile.AvatarUrl; }
    }

    public int Level { get; set; }

    #endregion
}
