// Stand-in for PlayFab's client SDK (PlayFabSettings, PlayFabClientAPI, PlayFabError, PlayFabErrorCode; PlayFab is a game's
// server and is not rebuilt): each client call the game makes is handled at once against the one in-memory title
// (PlayFabTitle) and its answer is delivered on a later frame by a hidden DontDestroyOnLoad component, as the SDK's
// HTTP layer does; failures come back as PlayFabError with PlayFab's error codes. Facebook access tokens have the shape
// "fbtoken-<facebook id>", Google server auth codes "googlecode-<google id>"; a purchase receipt is the billing
// stand-in's JSON {"productId": "...", "paid": true}.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

namespace PlayFab
{
	public static class PlayFabSettings
	{
		public static string TitleId;
	}

	public enum PlayFabErrorCode
	{
		Success = 0,
		InvalidParams = 1000,
		AccountNotFound = 1001,
		AccountBanned = 1002,
		InvalidUsernameOrPassword = 1003,
		InvalidTitleId = 1004,
		InvalidEmailAddress = 1005,
		EmailAddressNotAvailable = 1006,
		InvalidUsername = 1007,
		InvalidPassword = 1008,
		UsernameNotAvailable = 1009,
		AccountAlreadyLinked = 1011,
		LinkedAccountAlreadyClaimed = 1012,
		InvalidFacebookToken = 1013,
		AccountNotLinked = 1014,
		InvalidReceipt = 1021,
		InvalidGoogleToken = 1026,
		NameNotAvailable = 1058,
		NotAuthenticated = 1074,
		InvalidSharedGroupId = 1088,
		JavascriptException = 1099,
		CloudScriptNotFound = 1136,
		UsersAlreadyFriends = 1183,
		// Named by the game; their numbers here are not PlayFab's.
		AccountDeleted,
		TitleDeleted,
		PlayerNotFound,
	}

	public class PlayFabError
	{
		public int HttpCode;
		public string HttpStatus;
		public PlayFabErrorCode Error;
		public string ErrorMessage;
		public object CustomData;

		public override string ToString() => $"PlayFabError({Error}, {ErrorMessage}, {HttpCode} {HttpStatus})";
	}

	/// <summary>A failed call inside the title; answered as a PlayFabError.</summary>
	internal class PlayFabException : Exception
	{
		public readonly PlayFabErrorCode Code;
		public PlayFabException(PlayFabErrorCode code, string message) : base(message) { Code = code; }
	}

	/// <summary>Hidden component that delivers queued answers on a later frame (created when needed, again after an engine reset).</summary>
	internal class PlayFabAnswers : MonoBehaviour
	{
		static PlayFabAnswers instance;
		readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

		internal static void Enqueue(Action answer)
		{
			if (instance == null)
			{
				var host = new GameObject("[PlayFab]");
				DontDestroyOnLoad(host);
				instance = host.AddComponent<PlayFabAnswers>();
			}
			instance.queue.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
		}

		internal static void Clear()
		{
			if (instance != null) instance.queue.Clear();
		}

		void Update()
		{
			// An answer runs in the first Update of a frame later than the one that queued it, in
			// queue order, so its delay does not vary the way a network reply's would.
			var due = queue.FindAll(q => q.Key < Time.frameCount);
			queue.RemoveAll(q => q.Key < Time.frameCount);
			foreach (var answer in due)
			{
				try { answer.Value(); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}

	public static class PlayFabClientAPI
	{
		static PlayFabAccount Me => PlayFabTitle.Session;

		static void Send<TRequest, TResult>(TRequest request, Action<TResult> resultCallback, Action<PlayFabError> errorCallback, object customData, bool needsLogin, Func<TRequest, TResult> handle)
			where TResult : PlayFabResultCommon
		{
			TResult result = null;
			PlayFabError error = null;
			try
			{
				if (string.IsNullOrEmpty(PlayFabSettings.TitleId)) Fail(PlayFabErrorCode.InvalidTitleId, "PlayFabSettings.TitleId is not set");
				// A call that needs a login made with no Session answers NotAuthenticated (401)
				// through errorCallback on a later frame, whereas the Unity SDK throws at the call
				// itself when the client is not logged in.
				if (needsLogin && Me == null) Fail(PlayFabErrorCode.NotAuthenticated, "This API method requires a logged-in player");
				// The handler's changes to the in-memory title happen before Send returns, so they
				// are already visible while the caller waits for its callback, unlike a real
				// request, which changes nothing until the server handles it.
				result = handle(request);
				result.CustomData = customData;
			}
			catch (PlayFabException e)
			{
				bool unauthorized = e.Code == PlayFabErrorCode.NotAuthenticated;
				error = new PlayFabError { Error = e.Code, ErrorMessage = e.Message, HttpCode = unauthorized ? 401 : 400, HttpStatus = unauthorized ? "Unauthorized" : "BadRequest", CustomData = customData };
			}
			PlayFabAnswers.Enqueue(() =>
			{
				if (error == null) resultCallback?.Invoke(result);
				else if (errorCallback != null) errorCallback(error);
				else Debug.LogError(error.ToString());
			});
		}

		static void Fail(PlayFabErrorCode code, string message) => throw new PlayFabException(code, message);

		static string Required(string value, string name)
		{
			if (string.IsNullOrEmpty(value)) Fail(PlayFabErrorCode.InvalidParams, name + " is required");
			return value;
		}

		/// <summary>The user id a stand-in token carries after its prefix.</summary>
		static string TokenId(string token, string prefix, PlayFabErrorCode invalid, string message)
		{
			if (token == null || !token.StartsWith(prefix) || token.Length == prefix.Length) Fail(invalid, message);
			return token.Substring(prefix.Length);
		}

		static string FacebookId(string accessToken) => TokenId(accessToken, "fbtoken-", PlayFabErrorCode.InvalidFacebookToken, "Invalid Facebook access token");
		static string GoogleId(string serverAuthCode) => TokenId(serverAuthCode, "googlecode-", PlayFabErrorCode.InvalidGoogleToken, "Invalid Google server auth code");

		static void CheckEmail(string email)
		{
			int at = email == null ? -1 : email.IndexOf('@');
			if (at < 1 || email.IndexOf('.', at) < at + 2 || email.EndsWith(".")) Fail(PlayFabErrorCode.InvalidEmailAddress, "Invalid email address");
			if (PlayFabTitle.FindAccountByEmail(email) != null) Fail(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available");
		}

		static void CheckUsername(string username)
		{
			if (username.Length < 3 || username.Length > 20) Fail(PlayFabErrorCode.InvalidUsername, "Username must be 3 to 20 characters");
			if (PlayFabTitle.Accounts.Any(a => string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase))) Fail(PlayFabErrorCode.UsernameNotAvailable, "Username not available");
		}

		static void CheckPassword(string password)
		{
			if (password == null || password.Length < 6 || password.Length > 100) Fail(PlayFabErrorCode.InvalidPassword, "Password must be 6 to 100 characters");
		}

		static LoginResult Login(PlayFabAccount account, bool created, GetPlayerCombinedInfoRequestParams info)
		{
			PlayFabTitle.Session = account;
			// The session ticket is only the PlayFabId with "-session" appended, so every login of
			// one account yields the same ticket rather than a fresh server-issued one.
			return new LoginResult
			{
				PlayFabId = account.PlayFabId, SessionTicket = account.PlayFabId + "-session", NewlyCreated = created,
				InfoResultPayload = info == null ? null : PlayFabTitle.Payload(account, info, true)
			};
		}

		/// <summary>Logs in the account found by a login id, creating it (with link) when asked to.</summary>
		static LoginResult LoginWith(Func<PlayFabAccount, bool> found, Action<PlayFabAccount> link, bool? createAccount, GetPlayerCombinedInfoRequestParams info)
		{
			var account = PlayFabTitle.Accounts.Find(a => found(a));
			if (account == null && createAccount != true) Fail(PlayFabErrorCode.AccountNotFound, "User not found");
			bool created = account == null;
			if (created) link(account = PlayFabTitle.CreateAccount());
			return Login(account, created, info);
		}

		/// <summary>Links a login id to the player (ForceLink takes it from another player or replaces the player's own).</summary>
		static void Link(string value, Func<PlayFabAccount, string> get, Action<PlayFabAccount, string> set, bool? forceLink)
		{
			var owner = PlayFabTitle.Accounts.Find(a => get(a) == value);
			if (owner == Me) return;
			if (owner != null && forceLink != true) Fail(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "Already linked to another player");
			if (get(Me) != null && forceLink != true) Fail(PlayFabErrorCode.AccountAlreadyLinked, "This player is already linked to another account of this kind");
			if (owner != null) set(owner, null);
			set(Me, value);
		}

		static void Unlink(Func<PlayFabAccount, string> get, Action<PlayFabAccount, string> set)
		{
			if (get(Me) == null) Fail(PlayFabErrorCode.AccountNotLinked, "No such account is linked to this player");
			set(Me, null);
		}

		static PlayFabAccount Account(string playFabId)
		{
			var account = playFabId == null ? Me : PlayFabTitle.FindAccount(playFabId);
			if (account == null) Fail(PlayFabErrorCode.AccountNotFound, "User not found");
			return account;
		}

		// Login and registration

		public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, false, r =>
			{
				Required(r.CustomId, "CustomId");
				return LoginWith(a => a.CustomId == r.CustomId, a => a.CustomId = r.CustomId, r.CreateAccount, r.InfoRequestParameters);
			});

		public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, false, r =>
			{
				string id = FacebookId(r.AccessToken);
				return LoginWith(a => a.FacebookId == id, a => a.FacebookId = id, r.CreateAccount, r.InfoRequestParameters);
			});

		public static void LoginWithGoogleAccount(LoginWithGoogleAccountRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, false, r =>
			{
				string id = GoogleId(r.ServerAuthCode);
				return LoginWith(a => a.GoogleId == id, a => a.GoogleId = id, r.CreateAccount, r.InfoRequestParameters);
			});

		public static void LoginWithEmailAddress(LoginWithEmailAddressRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, false, r =>
			{
				Required(r.Email, "Email");
				var account = PlayFabTitle.FindAccountByEmail(r.Email);
				if (account == null) Fail(PlayFabErrorCode.AccountNotFound, "User not found");
				if (account.Password != r.Password) Fail(PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid email address or password");
				return Login(account, false, r.InfoRequestParameters);
			});

		public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, false, r =>
			{
				// Registration works only with RequireBothUsernameAndEmail set to false and an
				// email given, and no Username is read, so a request left at the default null
				// fails with InvalidParams, whereas PlayFab accepts and stores a username.
				if (r.RequireBothUsernameAndEmail != false) Fail(PlayFabErrorCode.InvalidParams, "Username is required");
				if (r.Email == null) Fail(PlayFabErrorCode.InvalidParams, "Email or Username is required");
				CheckEmail(r.Email);
				CheckPassword(r.Password);
				var account = PlayFabTitle.CreateAccount();
				account.Email = r.Email; account.Password = r.Password;
				Login(account, true, null);
				return new RegisterPlayFabUserResult { PlayFabId = account.PlayFabId, SessionTicket = account.PlayFabId + "-session" };
			});

		// Accounts

		public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r =>
			{
				var account = Account(r.PlayFabId);
				return new GetPlayerCombinedInfoResult { PlayFabId = account.PlayFabId, InfoResultPayload = PlayFabTitle.Payload(account, r.InfoRequestParameters ?? new GetPlayerCombinedInfoRequestParams(), account == Me) };
			});

		public static void GetPlayFabIDsFromFacebookIDs(GetPlayFabIDsFromFacebookIDsRequest request, Action<GetPlayFabIDsFromFacebookIDsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r => new GetPlayFabIDsFromFacebookIDsResult
			{
				Data = (r.FacebookIDs ?? new List<string>()).Select(id => PlayFabTitle.Accounts.Find(a => a.FacebookId == id)).Where(a => a != null)
					.Select(a => new FacebookPlayFabIdPair { FacebookId = a.FacebookId, PlayFabId = a.PlayFabId }).ToList()
			});

		public static void GetPlayFabIDsFromGoogleIDs(GetPlayFabIDsFromGoogleIDsRequest request, Action<GetPlayFabIDsFromGoogleIDsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r => new GetPlayFabIDsFromGoogleIDsResult
			{
				Data = (r.GoogleIDs ?? new List<string>()).Select(id => PlayFabTitle.Accounts.Find(a => a.GoogleId == id)).Where(a => a != null)
					.Select(a => new GooglePlayFabIdPair { GoogleId = a.GoogleId, PlayFabId = a.PlayFabId }).ToList()
			});

		public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r =>
			{
				if (r.DisplayName == null || r.DisplayName.Length < 3 || r.DisplayName.Length > 25) Fail(PlayFabErrorCode.InvalidParams, "DisplayName must be 3 to 25 characters");
				if (PlayFabTitle.Accounts.Any(a => a != Me && string.Equals(a.DisplayName, r.DisplayName, StringComparison.OrdinalIgnoreCase))) Fail(PlayFabErrorCode.NameNotAvailable, "Name not available");
				Me.DisplayName = r.DisplayName;
				return new UpdateUserTitleDisplayNameResult { DisplayName = r.DisplayName };
			});

		public static void AddUsernamePassword(AddUsernamePasswordRequest request, Action<AddUsernamePasswordResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r =>
			{
				CheckUsername(Required(r.Username, "Username"));
				CheckEmail(r.Email);
				CheckPassword(r.Password);
				Me.Username = r.Username; Me.Email = r.Email; Me.Password = r.Password;
				return new AddUsernamePasswordResult { Username = r.Username };
			});

		public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r =>
			{
				Link(Required(r.CustomId, "CustomId"), a => a.CustomId, (a, v) => a.CustomId = v, r.ForceLink);
				return new LinkCustomIDResult();
			});

		public static void UnlinkCustomID(UnlinkCustomIDRequest request, Action<UnlinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r =>
			{
				if (r.CustomId != null && r.CustomId != Me.CustomId) Fail(PlayFabErrorCode.AccountNotLinked, "This custom id is not linked to this player");
				Unlink(a => a.CustomId, (a, v) => a.CustomId = v);
				return new UnlinkCustomIDResult();
			});

		public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r =>
			{
				Link(FacebookId(r.AccessToken), a => a.FacebookId, (a, v) => a.FacebookId = v, r.ForceLink);
				return new LinkFacebookAccountResult();
			});

		public static void UnlinkFacebookAccount(UnlinkFacebookAccountRequest request, Action<UnlinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r =>
			{
				Unlink(a => a.FacebookId, (a, v) => a.FacebookId = v);
				return new UnlinkFacebookAccountResult();
			});

		public static void LinkGoogleAccount(LinkGoogleAccountRequest request, Action<LinkGoogleAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r =>
			{
				Link(GoogleId(r.ServerAuthCode), a => a.GoogleId, (a, v) => a.GoogleId = v, r.ForceLink);
				return new LinkGoogleAccountResult();
			});

		public static void UnlinkGoogleAccount(UnlinkGoogleAccountRequest request, Action<UnlinkGoogleAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r =>
			{
				Unlink(a => a.GoogleId, (a, v) => a.GoogleId = v);
				return new UnlinkGoogleAccountResult();
			});

		public static void AndroidDevicePushNotificationRegistration(AndroidDevicePushNotificationRegistrationRequest request, Action<AndroidDevicePushNotificationRegistrationResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r =>
			{
				Me.PushToken = Required(r.DeviceToken, "DeviceToken");
				return new AndroidDevicePushNotificationRegistrationResult();
			});

		public static void RegisterForIOSPushNotification(RegisterForIOSPushNotificationRequest request, Action<RegisterForIOSPushNotificationResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r =>
			{
				Me.PushToken = Required(r.DeviceToken, "DeviceToken");
				return new RegisterForIOSPushNotificationResult();
			});

		// Data

		public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r =>
			{
				foreach (var pair in r.Data ?? new Dictionary<string, string>())
				{
					if (pair.Value == null) Me.Data.Remove(pair.Key);
					else Me.Data[pair.Key] = new UserDataRecord { Value = pair.Value, LastUpdated = PlayFabTitle.Now, Permission = r.Permission ?? UserDataPermission.Private };
				}
				return new UpdateUserDataResult();
			});

		public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r =>
			{
				var account = Account(r.PlayFabId);
				return new GetUserDataResult { Data = PlayFabTitle.Records(account.ReadOnlyData, account == Me, r.Keys) };
			});

		public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r => new GetTitleDataResult
			{
				Data = PlayFabTitle.TitleData.Where(d => r.Keys == null || r.Keys.Contains(d.Key)).ToDictionary(d => d.Key, d => d.Value)
			});

		public static void GetSharedGroupData(GetSharedGroupDataRequest request, Action<GetSharedGroupDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r =>
			{
				Dictionary<string, SharedGroupDataRecord> group;
				if (!PlayFabTitle.SharedGroups.TryGetValue(r.SharedGroupId ?? "", out group)) Fail(PlayFabErrorCode.InvalidSharedGroupId, "Shared group not found");
				return new GetSharedGroupDataResult
				{
					Data = group.Where(d => r.Keys == null || r.Keys.Contains(d.Key))
						.ToDictionary(d => d.Key, d => new SharedGroupDataRecord { Value = d.Value.Value, LastUpdated = d.Value.LastUpdated, LastUpdatedBy = d.Value.LastUpdatedBy })
				};
			});

		public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r => new GetTimeResult { Time = PlayFabTitle.Now });

		public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r => PlayFabCloudScript.Execute(Me, r.FunctionName, r.FunctionParameter));

		// Economy

		public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r => new GetUserInventoryResult
			{
				Inventory = PlayFabTitle.Inventory(Me), VirtualCurrency = new Dictionary<string, int> { { "CN", Me.Coins } }
			});

		public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r => new GetCatalogItemsResult
			{
				Catalog = PlayFabSimpleJson.DeserializeObject<List<CatalogItem>>(PlayFabSimpleJson.SerializeObject(PlayFabTitle.Catalog))
			});

		/// <summary>Accepts only a receipt the billing stand-in marked paid, and grants its catalog item.</summary>
		static void ValidateReceipt(string receipt)
		{
			JsonObject json = null;
			object paid;
			try { json = PlayFabSimpleJson.DeserializeObject(receipt ?? "") as JsonObject; } catch (Newtonsoft.Json.JsonException) { }
			// Only a boolean true counts, so "paid": "true" or 1 fails, as do a non-object,
			// malformed JSON or a null receipt (read as empty text), all with InvalidReceipt; no
			// store is asked, unlike PlayFab, which checks the receipt with Google or Apple.
			if (json == null || !json.TryGetValue("paid", out paid) || !true.Equals(paid)) Fail(PlayFabErrorCode.InvalidReceipt, "Receipt is not a paid purchase");
			// productId must equal a catalog ItemId exactly, and nothing marks a receipt as used,
			// so sending the same receipt again grants the item again, unlike PlayFab, which
			// refuses a receipt already used.
			var item = PlayFabTitle.Catalog.Find(i => json.TryGetValue("productId", out paid) && i.ItemId == paid as string);
			if (item == null) Fail(PlayFabErrorCode.InvalidReceipt, "No catalog item matches the receipt");
			PlayFabTitle.Grant(Me, item);
		}

		public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r =>
			{
				ValidateReceipt(r.ReceiptJson);
				return new ValidateGooglePlayPurchaseResult();
			});

		public static void ValidateIOSReceipt(ValidateIOSReceiptRequest request, Action<ValidateIOSReceiptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r =>
			{
				// The iOS call reads the same JSON shape from ReceiptData instead of an Apple
				// receipt.
				ValidateReceipt(r.ReceiptData);
				return new ValidateIOSReceiptResult();
			});

		// Friends

		public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r => new GetFriendsListResult
			{
				Friends = Me.Friends.Select(PlayFabTitle.FindAccount).Where(a => a != null).Select(a => new FriendInfo
				{
					FriendPlayFabId = a.PlayFabId, Username = a.Username, TitleDisplayName = a.DisplayName,
					FacebookInfo = a.FacebookId == null ? null : new UserFacebookInfo { FacebookId = a.FacebookId }
				}).ToList()
			});

		public static void AddFriend(AddFriendRequest request, Action<AddFriendResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r =>
			{
				var given = new[] { r.FriendPlayFabId, r.FriendEmail, r.FriendTitleDisplayName };
				// Only a PlayFab id, an email or a display name finds a friend here;
				// FriendUsername, which PlayFab also accepts, is not read, so a request giving
				// only it fails with InvalidParams.
				if (given.Count(v => !string.IsNullOrEmpty(v)) != 1) Fail(PlayFabErrorCode.InvalidParams, "Exactly one way to find the friend is required");
				var friend = !string.IsNullOrEmpty(r.FriendPlayFabId) ? PlayFabTitle.FindAccount(r.FriendPlayFabId)
					: !string.IsNullOrEmpty(r.FriendEmail) ? PlayFabTitle.FindAccountByEmail(r.FriendEmail)
					: PlayFabTitle.Accounts.Find(a => string.Equals(a.DisplayName, r.FriendTitleDisplayName, StringComparison.OrdinalIgnoreCase));
				if (friend == null) Fail(PlayFabErrorCode.AccountNotFound, "User not found");
				if (friend == Me) Fail(PlayFabErrorCode.InvalidParams, "A player cannot befriend themselves");
				if (Me.Friends.Contains(friend.PlayFabId)) Fail(PlayFabErrorCode.UsersAlreadyFriends, "Users are already friends");
				Me.Friends.Add(friend.PlayFabId);
				return new AddFriendResult { Created = true };
			});

		public static void RemoveFriend(RemoveFriendRequest request, Action<RemoveFriendResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
			=> Send(request, resultCallback, errorCallback, customData, true, r =>
			{
				Me.Friends.Remove(Required(r.FriendPlayFabId, "FriendPlayFabId"));
				return new RemoveFriendResult();
			});
	}
}
