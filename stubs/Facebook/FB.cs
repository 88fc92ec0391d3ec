// Stand-in for the Facebook SDK for Unity (Facebook.Unity; a sign-in service, not rebuilt): one local stand-in user.
// Every callback is called directly (synchronously), before the call returns. Graph paths answered: "me?fields=name",
// "me?fields=friends", "me/permissions" (leading '/' optional); others, or any while logged out, answer an OAuthException error.
// The access token for user id X is "fbtoken-X". AppRequest and ShareLink answer as cancelled (Cancelled = true, no Error).
// Host API (FacebookHost): Reset() (not initialized, logged out, default user "1000001" "Facebook User", no friends),
// UserId / UserName, Friends (id, name).
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Facebook.Unity
{
	public static class FacebookHost
	{
		public static string UserId = "1000001", UserName = "Facebook User";
		public static List<(string Id, string Name)> Friends = new List<(string Id, string Name)>();

		public static void Reset()
		{
			UserId = "1000001"; UserName = "Facebook User";
			Friends = new List<(string Id, string Name)>();
			FB.IsInitialized = false;
			FB.LogOut();
		}
	}

	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	/// <summary>
	/// Only GET exists in this stub. The SDK's HttpMethod also has POST and DELETE.
	/// </summary>
	public enum HttpMethod { GET }

	public class AccessToken
	{
		public string TokenString { get; set; }
	}

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
	}
	public interface ILoginResult : IResult { }
	public interface IGraphResult : IResult { }
	public interface IAccessTokenRefreshResult : IResult { AccessToken AccessToken { get; } }
	public interface IAppRequestResult : IResult { }
	public interface IShareResult : IResult { }

	class Result : ILoginResult, IGraphResult, IAccessTokenRefreshResult, IAppRequestResult, IShareResult
	{
		public string Error { get; set; }
		public bool Cancelled { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
		public string RawResult { get { return ResultDictionary == null ? null : JsonConvert.SerializeObject(ResultDictionary); } }
		public AccessToken AccessToken { get; set; }
		public override string ToString() { return $"{GetType().Name}: Error: {Error}, Cancelled: {Cancelled}, RawResult: {RawResult}"; }

		public static Result Fail(string error) { return new Result { Error = error }; }
		public static Result Cancel() { return new Result { Cancelled = true, ResultDictionary = new Dictionary<string, object> { { "cancelled", true } } }; }
	}

	public static class FB
	{
		static List<string> granted = new List<string>();

		public static bool IsInitialized { get; internal set; }
		public static bool IsLoggedIn { get; private set; }
		/// <summary>
		/// The token string is built from the host's user id rather than issued by Facebook, as the
		/// SDK's token is.
		/// </summary>
		static AccessToken Token { get { return IsLoggedIn ? new AccessToken { TokenString = "fbtoken-" + FacebookHost.UserId } : null; } }

		public static void Init(InitDelegate onInitComplete)
		{
			IsInitialized = true;
			onInitComplete?.Invoke();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			if (!IsInitialized) { callback?.Invoke(Result.Fail("Facebook is not initialized")); return; }
			// Logs in at once and grants every requested permission. Unlike the SDK, no dialog is
			// shown, so the user can never cancel or decline.
			IsLoggedIn = true;
			foreach (var p in permissions ?? new string[0])
				if (!granted.Contains(p)) granted.Add(p);
			callback?.Invoke(new Result
			{
				ResultDictionary = new Dictionary<string, object> { { "user_id", FacebookHost.UserId }, { "access_token", Token.TokenString },
					{ "granted_permissions", Utilities.ToCommaSeparateList(granted) } },
			});
		}

		public static void LogOut()
		{
			IsLoggedIn = false;
			granted.Clear();
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			var me = new Dictionary<string, object> { { "id", FacebookHost.UserId } };
			// Only three Graph paths are answered, from FacebookHost data, and the method is
			// ignored. The SDK sends any query to the Graph API.
			switch (IsLoggedIn ? query.TrimStart('/') : null)
			{
				case "me?fields=name":
					me["name"] = FacebookHost.UserName;
					break;
				case "me?fields=friends":
					var data = FacebookHost.Friends.ConvertAll(f => (object)new Dictionary<string, object> { { "id", f.Id }, { "name", f.Name } });
					me["friends"] = new Dictionary<string, object> { { "data", data },
						{ "summary", new Dictionary<string, object> { { "total_count", data.Count } } } };
					break;
				case "me/permissions":
					me = new Dictionary<string, object> { { "data", granted.ConvertAll(p => (object)new Dictionary<string, object> { { "permission", p }, { "status", "granted" } }) } };
					break;
				default:
					callback?.Invoke(Result.Fail(IsLoggedIn ? "OAuthException: unsupported path " + query
						: "OAuthException: An active access token must be used to query information about the current user."));
					return;
			}
			callback?.Invoke(new Result { ResultDictionary = me });
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
			int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			// Shows no request dialog and always reports a cancel, where the SDK lets the user
			// pick recipients and send.
			callback?.Invoke(Result.Cancel());
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null,
			FacebookDelegate<IShareResult> callback = null)
		{
			// Shows no share dialog and always reports a cancel, unlike the SDK.
			callback?.Invoke(Result.Cancel());
		}

		public static class Mobile
		{
			public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback)
			{
				callback?.Invoke(IsLoggedIn ? new Result { AccessToken = Token, ResultDictionary = new Dictionary<string, object> { { "access_token", Token.TokenString } } }
					: Result.Fail("No current access token"));
			}
		}
	}

	public static class Utilities
	{
		public static bool TryGetValue(IDictionary<string, object> dictionary, string key, out string value)
		{
			value = dictionary != null && dictionary.TryGetValue(key, out var v) ? v as string : null;
			return value != null;
		}

		public static string ToCommaSeparateList(IEnumerable<string> list)
		{
			return list == null ? string.Empty : string.Join(",", list);
		}
	}
}
