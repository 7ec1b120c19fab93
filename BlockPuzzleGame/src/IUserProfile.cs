/// <summary>
/// Read-only user identity that exposes an ID, a display name and an avatar URL.
/// </summary>
public interface IUserProfile
{
	string UserID { get; }
	string Name { get; }
	string AvatarUrl { get;  }
}
