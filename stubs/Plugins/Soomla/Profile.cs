// Stand-in for Soomla Profile (Soomla.Profile): the social provider ids and the user profile record.
namespace Soomla.Profile
{
	public enum Provider { FACEBOOK, GOOGLE, TWITTER }

	public class UserProfile
	{
		public Provider Provider;
		public string ProfileId;
		public string FirstName;
		public string LastName;
		public string AvatarLink;
	}
}
