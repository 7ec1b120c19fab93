// Stand-in for Soomla Profile's SoomlaProfile API: story posts are not sent anywhere, they are recorded in
// SoomlaProfile.Stories (provider and message).
using System.Collections.Generic;

namespace Soomla.Profile
{
	public static class SoomlaProfile
	{
		public static readonly List<KeyValuePair<Provider, string>> Stories = new List<KeyValuePair<Provider, string>>();

		public static void UpdateStory(Provider provider, string message, string name, string caption, string description, string link, string pictureUrl)
		{
			Stories.Add(new KeyValuePair<Provider, string>(provider, message));
		}
	}
}
