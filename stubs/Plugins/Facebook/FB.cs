// Stand-in for the Facebook Unity SDK (Facebook.Unity): initialised, not logged in; a login answers on the next
// frame, as the SDK answers after its dialog: "cancelled" unless a test sets FB.TestUserId (then it logs in with that
// user); app invites and app events are recorded in the static lists FB.Invites and FB.AppEvents. The Graph API
// answers "me/friends" of a logged-in user, on the next frame, with the friends a test puts in FB.TestFriends (none
// unless set); other queries answer with an error (no network).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IAppInviteResult : IResult { }

	internal class Result : ILoginResult, IGraphResult, IAppInviteResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public string RawResult { get; set; }
	}

	public class TestFriend
	{
		public string Id;
		public string Name;
		public string PictureUrl;
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string UserId { get; private set; }
		public string TokenString { get; private set; }

		internal AccessToken(string userId)
		{
			UserId = userId;
			TokenString = Guid.NewGuid().ToString("N");
		}
	}

	public static class FB
	{
		/// <summary>Test-facing: when set, a login succeeds as this user id; when null (default) the login is cancelled.</summary>
		public static string TestUserId;

		/// <summary>Test-facing: the logged-in user's friends (id, name, picture url), as the Graph API lists them.</summary>
		public static readonly List<TestFriend> TestFriends = new List<TestFriend>();

		/// <summary>App events as logged: name, value to sum, parameters (purchases are logged as "fb_mobile_purchase").</summary>
		public static readonly List<KeyValuePair<string, Dictionary<string, object>>> AppEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();

		/// <summary>App links of the invites sent.</summary>
		public static readonly List<Uri> Invites = new List<Uri>();

		public static bool IsInitialized { get { return true; } }

		public static void ActivateApp() { }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			string userId = TestUserId;
			UnityMainThread.CallCoroutine(Answer(() =>
			{
				Result result = new Result();
				if (string.IsNullOrEmpty(userId))
				{
					result.Cancelled = true;
				}
				else
				{
					AccessToken.CurrentAccessToken = new AccessToken(userId);
					result.RawResult = "{\"user_id\":\"" + userId + "\"}";
				}
				if (callback != null)
				{
					callback(result);
				}
			}));
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			Result result = new Result { Error = "No network in the stand-in" };
			if (query.StartsWith("me/friends") && method == HttpMethod.GET && AccessToken.CurrentAccessToken != null)
			{
				var friends = TestFriends.Select(f => new { id = f.Id, name = f.Name, picture = new { data = new { url = f.PictureUrl } } }).ToList();
				result = new Result { RawResult = JsonConvert.SerializeObject(new { data = friends, summary = new { total_count = friends.Count } }) };
			}
			Later(callback, result);
		}

		private static void Later<T>(FacebookDelegate<T> callback, T result) where T : IResult
		{
			if (callback != null)
			{
				UnityMainThread.CallCoroutine(Answer(() => callback(result)));
			}
		}

		private static IEnumerator Answer(Action answer)
		{
			yield return null;
			answer();
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			AppEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(logEvent, parameters));
		}

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
			Dictionary<string, object> values = parameters != null ? new Dictionary<string, object>(parameters) : new Dictionary<string, object>();
			values["price"] = logPurchase;
			values["currency"] = currency;
			AppEvents.Add(new KeyValuePair<string, Dictionary<string, object>>("fb_mobile_purchase", values));
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
			{
				Invites.Add(appLinkUrl);
				if (callback != null)
				{
					callback(new Result { RawResult = "{\"didComplete\":true}" });
				}
			}
		}
	}
}
