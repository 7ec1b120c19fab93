// Stand-in for Unity's social API (UnityEngine.Social, UnityEngine.SocialPlatforms): a local account that
// authenticates on request; Social.Active is never null.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
		string id { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}

	/// <summary>The device's local account: authenticating always succeeds.</summary>
	public class LocalUser : ILocalUser
	{
		public bool authenticated { get; private set; }
		public string id { get { return "local"; } }

		public void Authenticate(Action<bool> callback)
		{
			authenticated = true;
			if (callback != null)
			{
				callback(true);
			}
		}
	}

	public class Local : ISocialPlatform
	{
		private readonly LocalUser m_user = new LocalUser();
		public ILocalUser localUser { get { return m_user; } }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		private static ISocialPlatform s_active;

		public static ISocialPlatform Active
		{
			get { return s_active ?? (s_active = new Local()); }
			set { s_active = value; }
		}

		public static ILocalUser localUser { get { return Active.localUser; } }
	}
}
