/*
 * Wraps the Facebook Unity SDK in a component that starts SDK initialization on Awake, then
 * handles login, logout, friend lists, permission checks, token refresh, app requests and link
 * sharing. Login, Logout, GetFriends and RefreshCurrentToken go through CheckInitialized, which
 * runs the work now, waits on the init events, or reports an init failure. GetFriends checks the
 * user_friends permission and falls back to a login asking for it. GetBackendFriends then maps the
 * friends' Facebook IDs to backend player IDs and merges backend user data into the cached friend
 * objects. Failed results in Login, GetFriends and CheckPermissions pass through
 * HandleDefaultErrors, which logs the SDK out on token-related messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace LetrzBackend
{
	public class BackendFacebook : MonoBehaviour
	{
		#region DELEGATES

		public delegate void BackendFacebookFriendsDelegate(BackendFacebookUserData[] friends);
		public delegate void FacebookLoginDelegate(FacebookLoginResult result);

		#endregion

		#region TYPES

		/// <summary>
		/// Filled by Login from the login result dictionary and a separate name query; Fullname is
		/// null when that name query fails.
		/// </summary>
		public struct FacebookLoginResult
		{
			public string AccessToken;
			public string FacebookID;
			public string Fullname;
		}

		#endregion

		#region EVENTS

		public event Action OnFacebookInitialized;
		public event Action OnFacebookInitializationFailed;

		#endregion

		#region PROPERTIES

		/// <summary>
		/// True only between FB.Init being called and its callback running; CheckInitialized reads
		/// it to decide whether to wait on the init events.
		/// </summary>
		public bool IsInitializing { get; protected set; }
		public bool IsInitialized { get { return Facebook.Unity.FB.IsInitialized; } }
		public bool IsLoggedIn { get { return Facebook.Unity.FB.IsLoggedIn; } }

		public BackendFacebookUserData[] FacebookFriends { get; protected set; }
		/// <summary>
		/// UTC time of the last successful GetFriends; null before that and after ResetPlayerData.
		/// </summary>
		public DateTime? FacebookFriendsLastUpdated;

		#endregion

		#region MONOBEHAVIOUR METHODS

		private void Awake()
		{
			Initialize();
		}

		#endregion

		#region PUBLIC METHODS

		public void Initialize()
		{
			// A second call during or after init neither calls FB.Init again nor raises the events
			// a second time.
			if (IsInitialized || IsInitializing)
				return;

			IsInitializing = true;
			Facebook.Unity.FB.Init(() =>
			{
				// The callback reads FB.IsInitialized to pick which event to raise, and clears
				// IsInitializing first so handlers that call CheckInitialized see the settled
				// state.
				if (IsInitialized == false)
				{
					if (Debug.isDebugBuild)
						Debug.LogWarning("FB INIT FAIL");
					IsInitializing = false;
					if (OnFacebookInitializationFailed != null)
						OnFacebookInitializationFailed();
				}
				else
				{
					if (Debug.isDebugBuild)
						Debug.LogWarning("FB INIT");
					IsInitializing = false;
					if (OnFacebookInitialized != null)
						OnFacebookInitialized();
				}
			});
		}

		public void ResetPlayerData()
		{
			// These are the same instances handed out by GetFriends and GetBackendFriends, so
			// callers still holding them get disposed objects.
			if (FacebookFriends != null)
			{
				for (int i = 0; i < FacebookFriends.Length; i++)
				{
					FacebookFriends[i].Dispose();
				}
			}
			FacebookFriends = null;
			FacebookFriendsLastUpdated = null;
		}

		public void Login(FacebookLoginDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
		{
			// Default read permissions; the string-array overload does the work.
			Login(new string[] { "public_profile", "user_friends" }, successHandler, errorHandler);
		}
		public void Login(string[] permissions, FacebookLoginDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
		{
			// Wrapped in an action so CheckInitialized can defer the login until init finishes.
			Action login = new Action(() =>
			{
				Facebook.Unity.FB.LogInWithReadPermissions(permissions, (result) =>
				{
					if (Debug.isDebugBuild)
						Debug.LogWarning("FB HandleLogin: " + (result != null ? result.ToString() : "null"));
					if (string.IsNullOrEmpty(result.Error))
					{
						string accessToken = null;
						string facebookUserId = null;

						// The user id and access token come from the login result dictionary; a
						// missing key leaves the variable null, and it is passed on that way.
						Facebook.Unity.Utilities.TryGetValue(result.ResultDictionary, "user_id", out facebookUserId);
						Facebook.Unity.Utilities.TryGetValue(result.ResultDictionary, "access_token", out accessToken);

						//
						// FULL NAME
						//

						Action<string> onSuccess = new Action<string>((name) =>
						{
							if (successHandler != null)
							{
								successHandler(new FacebookLoginResult()
								{
									AccessToken = accessToken,
									FacebookID = facebookUserId,
									Fullname = name,
								});
							}
						});

						// A second Graph call fetches the display name; success is reported either
						// way, with a null Fullname if this call fails, so a name failure never
						// reaches errorHandler.
						Facebook.Unity.FB.API("me?fields=name", Facebook.Unity.HttpMethod.GET, (nameResult) =>
						{
							if (string.IsNullOrEmpty(nameResult.Error))
							{
								onSuccess(nameResult.ResultDictionary["name"].ToString());
							}
							else
							{
								onSuccess(null);
							}
						});
					}
					else
					{
						if (Debug.isDebugBuild)
							Debug.LogError(result.ToString());
						// Token-related messages also log the SDK out before errorHandler receives
						// FacebookLoginFailed.
						HandleDefaultErrors(result.Error);

						if (errorHandler != null)
						{
							errorHandler(new BackendError(BackendError.CustomErrors.FacebookLoginFailed, result.Error));
						}
					}
				});
			});

			CheckInitialized(login, errorHandler);
		}
		public void Logout(Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
		{
			CheckInitialized(new Action(() =>
			{
				StartCoroutine(LogoutAsync(successHandler));
			}), errorHandler);
		}
		/// <summary>
		/// Polls IsLoggedIn once per frame after FB.LogOut, so successHandler runs only once the
		/// SDK reports logged out; errorHandler is never used on this path.
		/// </summary>
		private IEnumerator LogoutAsync(Backend.BackendDelegate successHandler)
		{
			Facebook.Unity.FB.LogOut();

			while (Facebook.Unity.FB.IsLoggedIn)
				yield return null;

			if (successHandler != null)
				successHandler();
		}

		public void GetFriends(BackendFacebookFriendsDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
		{
			Action getFriends = new Action(() =>
			{
				Facebook.Unity.FB.API("/me?fields=friends", Facebook.Unity.HttpMethod.GET, (result) =>
				{
					if (Debug.isDebugBuild)
						Debug.Log(result.ToString());

					if (string.IsNullOrEmpty(result.Error))
					{
						// The casts assume the response holds friends.data as a list of
						// dictionaries with id and name keys.
						List<object> friendList = (List<object>)((Dictionary<string, object>)result.ResultDictionary["friends"])["data"];

						List<BackendFacebookUserData> facebookFriends = new List<BackendFacebookUserData>();
						for (int i = 0; i < friendList.Count; i++)
						{
							Dictionary<string, object> friend = (Dictionary<string, object>)friendList[i];
							facebookFriends.Add(new BackendFacebookUserData(friend["id"].ToString(), friend["name"].ToString()));
						}
						// The cache and timestamp change only on success; a failed call leaves the
						// previous list in place.
						FacebookFriends = facebookFriends.ToArray();
						FacebookFriendsLastUpdated = DateTime.UtcNow;

						if (successHandler != null)
							successHandler(FacebookFriends);
					}
					else
					{
						if (Debug.isDebugBuild)
							Debug.LogError(result.ToString());
						HandleDefaultErrors(result.Error);

						if (errorHandler != null)
							errorHandler(new BackendError(BackendError.CustomErrors.FacebookGetFriendsFailed, result.Error));
					}
				});
			});

			// Waits for init, then checks user_friends; any failure of that check, including a
			// Graph error, leads to a Login asking only for user_friends. A successful login runs
			// getFriends, a failed one reaches errorHandler, and the permission error itself is
			// never reported.
			CheckInitialized(new Action(() =>
			{
				string[] permissions = new string[] { "user_friends" };
				CheckPermissions(permissions, () =>
				{
					getFriends();
				}, (BackendError e) =>
				{
					Login(permissions, (b) =>
					{
						getFriends();
					}, errorHandler);
				});
			}), errorHandler);
		}

		public void GetBackendFriends(Backend.BackendUsersDataDelegate successHandler, Backend.ErrorDelegate errorHandler = null)
		{
			GetFriends((BackendFacebookUserData[] facebookFriends) =>
			{
				List<string> facebookFriendIds = new List<string>();
				for (int i = 0; i < facebookFriends.Length; i++)
				{
					facebookFriendIds.Add(facebookFriends[i].FacebookID);
				}

				Backend.Instance.GetPlayerIDsFromFacebookIDs(facebookFriendIds, (facebookIds, playFabIds) =>
				{
					List<string> playFabIdsList = new List<string>(playFabIds);

					Backend.Instance.GetUsersData(playFabIds, (users) =>
					{
						for (int i = 0; i < users.Length; i++)
						{
							// Each backend user is traced back through parallel lists. Example:
							// friends [A,B,C], facebookIds [C], playFabIds [P9]; user P9 gives
							// playFabIndex 0, facebookIds[0] is C, facebookIndex is 2, so
							// facebookFriends[2] is chosen.
							int playFabIndex = playFabIdsList.IndexOf(users[i].ID);
							int facebookIndex = facebookFriendIds.IndexOf(facebookIds[playFabIndex]);
							BackendFacebookUserData facebookFriend = facebookFriends[facebookIndex];

							// Backend fields are copied into the Facebook friend, which then
							// replaces the entry in users, so the handler receives objects shared
							// with FacebookFriends, each with a picture URL set.
							users[i].CopyTo(facebookFriend);
							users[i] = facebookFriend;

							facebookFriend.FacebookPictureURL = FacebookIDToPictureURL(facebookFriend.FacebookID);
						}

						if (successHandler != null)
							successHandler(users);
					}, errorHandler, false);
				}, errorHandler);
			}, errorHandler);
		}

		public void CheckPermissions(string[] permissions, Backend.BackendDelegate successHandler, Backend.ErrorDelegate errorHandler = null)
		{
			Facebook.Unity.FB.API("/me/permissions", Facebook.Unity.HttpMethod.GET, (result) =>
			{
				if (Debug.isDebugBuild)
					Debug.LogError(result);
				if (string.IsNullOrEmpty(result.Error))
				{
					// Starts from every requested permission and removes each one the response
					// marks granted. Example: request [user_friends] while the response lists
					// user_friends as declined, and the error reads "Missing permissions:
					// user_friends". An empty request always succeeds. This method does not wait
					// for init.
					List<string> missingPermissions = new List<string>(permissions);

					List<object> dataList = (List<object>)result.ResultDictionary["data"];
					for (int i = 0; i < dataList.Count; i++)
					{
						var entry = (Dictionary<string, object>)dataList[i];
						var permission = entry["permission"].ToString();
						var granted = entry["status"].ToString() == "granted";

						if (granted)
							missingPermissions.Remove(permission);
					}

					if (missingPermissions.Count <= 0)
					{
						if (successHandler != null)
							successHandler();
					}
					else
					{
						if (errorHandler != null)
							errorHandler(new BackendError(BackendError.CustomErrors.FacebookMissingPermissions, "Missing permissions: " + Facebook.Unity.Utilities.ToCommaSeparateList(missingPermissions)));
					}
				}
				else
				{
					// Graph errors reuse the FacebookMissingPermissions code, so callers cannot
					// tell a failed query from a missing grant.
					HandleDefaultErrors(result.Error);

					if (errorHandler != null)
						errorHandler(new BackendError(BackendError.CustomErrors.FacebookMissingPermissions, result.Error));
				}
			});
		}
		public void RefreshCurrentToken(Action<string> successHandler, Backend.ErrorDelegate errorHandler)
		{
			// One error object serves every failure here: not logged in, a refresh error, or a
			// null or empty token string. Init failure instead gets CheckInitialized's own error.
			var cachedErr = new BackendError(BackendError.CustomErrors.FacebookMissingAccessToken, "Missing access token");
			CheckInitialized(new Action(() =>
			{
				if (IsLoggedIn)
				{
					Facebook.Unity.FB.Mobile.RefreshCurrentAccessToken((Facebook.Unity.IAccessTokenRefreshResult refreshResult) =>
					{
						if (Debug.isDebugBuild)
							Debug.Log("Facebook Access Token Refreshed: " + refreshResult.ToString());

						if (string.IsNullOrEmpty(refreshResult.Error))
						{
							if (refreshResult.AccessToken != null && !string.IsNullOrEmpty(refreshResult.AccessToken.TokenString))
							{
								if (successHandler != null)
									successHandler(refreshResult.AccessToken.TokenString);
							}
							else
							{
								if (errorHandler != null)
									errorHandler(cachedErr);
							}
						}
						else
						{
							if (errorHandler != null)
								errorHandler(cachedErr);
						}
					});
				}
				else if (errorHandler != null)
					errorHandler(cachedErr);
			}), errorHandler);
		}

		public void CheckInitialized(Action onInitialized, Backend.ErrorDelegate onInitializationFailed)
		{
			var cachedErr = new BackendError(BackendError.CustomErrors.FacebookInitializationFailed, "Facebook init failed");
			if (IsInitializing)
			{
				// Both handlers are declared null first so each lambda can unsubscribe the other.
				// Whichever fires removes both, so the waiting action runs at most once and is not
				// repeated on a later init.
				Action onInitSuccess = null;
				Action onInitFail = null;
				onInitSuccess = new Action(() =>
				{
					OnFacebookInitialized -= onInitSuccess;
					OnFacebookInitializationFailed -= onInitFail;
					if (onInitialized != null)
						onInitialized();
				});
				onInitFail = new Action(() =>
				{
					OnFacebookInitialized -= onInitSuccess;
					OnFacebookInitializationFailed -= onInitFail;
					if (onInitializationFailed != null)
						onInitializationFailed(cachedErr);
				});

				OnFacebookInitialized += onInitSuccess;
				OnFacebookInitializationFailed += onInitFail;
			}
			else if (IsInitialized)
			{
				if (onInitialized != null)
					onInitialized();
			}
			else
			{
				if (onInitializationFailed != null)
					onInitializationFailed(cachedErr);
			}
		}

		public void SendAppRequests(Action finishedHandler = null)
		{
			var nameKey = "{[PLAYERNAME]}";
			// A null display name makes Replace remove the placeholder from the body.
			var playerName = BackendPlayer.Instance.DisplayName;

			// Limits the request dialog to friends who do not use the app.
			var participants = new List<object>()
			{
				"app_non_users",
			};

			var body = I2.Loc.LocalizationManager.GetTranslation("Facebook/AppRequest/Default-Body").Replace(nameKey, playerName);
			var title = I2.Loc.LocalizationManager.GetTranslation("Facebook/AppRequest/Default-Title");
			var data = I2.Loc.LocalizationManager.GetTranslation("Facebook/AppRequest/Default-Data");
			if (Debug.isDebugBuild)
				Debug.Log(body + " : " + title + " : " + data);
			Facebook.Unity.FacebookDelegate<Facebook.Unity.IAppRequestResult> callback = (result) =>
			{
				if (Debug.isDebugBuild)
					Debug.LogWarning(result.ToString());

				if (finishedHandler != null)
					finishedHandler();
			};
			Facebook.Unity.FB.AppRequest(message: body,
										 to: null,
										 filters: participants,
										 excludeIds: null,
										 maxRecipients: 0,
										 data: data,
										 title: title,
										 callback: callback);
		}

		public void Share(Action finishedHandler = null)
		{
			var nameKey = "{[PLAYERNAME]}";
			var playerName = BackendPlayer.Instance.DisplayName ?? string.Empty;

			var link = I2.Loc.LocalizationManager.GetTranslation("Facebook/Share/Default-Link");
			var title = I2.Loc.LocalizationManager.GetTranslation("Facebook/Share/Default-Title");
			var description = I2.Loc.LocalizationManager.GetTranslation("Facebook/Share/Default-Description").Replace(nameKey, playerName);
			// Without a display name, the substituted description is replaced by the localized
			// fallback text.
			if (string.IsNullOrEmpty(playerName))
				description = I2.Loc.LocalizationManager.GetTranslation("Facebook/Share/NoDisplayName-Description");
			var picture = I2.Loc.LocalizationManager.GetTranslation("Facebook/Share/Default-Image");

			if (Debug.isDebugBuild)
				Debug.Log(link + " : " + title + " : " + description + " : " + picture);
			// The link and picture translations must be absolute URIs; new Uri throws before the
			// dialog opens otherwise.
			Facebook.Unity.FB.ShareLink(contentURL: new Uri(link),
										contentTitle: title,
										contentDescription: description,
										photoURL: new Uri(picture),
										callback: (result) =>
										{
											if (Debug.isDebugBuild)
												Debug.LogWarning(result.ToString());

											if (finishedHandler != null)
												finishedHandler();
										});
		}

		#endregion

		#region PRIVATE METHODS

		private void HandleDefaultErrors(string error)
		{
			if (Debug.isDebugBuild)
				Debug.LogError("FACEBOOK UNITY : " + error);
			// Matches substrings of the SDK error text. Any match calls FB.LogOut, so IsLoggedIn
			// turns false and a later RefreshCurrentToken reports a missing token. Callers only
			// pass non-empty errors.
			if (error.Contains("OAuthException")
				|| error.Contains("errorCode: 190")			// Access token may be wrong or is expired
				|| error.Contains("400: Bad Request")
				|| error.Contains("Error validating access token"))		// Login may be invalid
			{
				Facebook.Unity.FB.LogOut();
			}
		}

		public static string FacebookIDToPictureURL(string facebookID)
		{
			// The Facebook ID becomes the path segment and the picture size is fixed to normal.
			return string.Format("http://graph.facebook.com/{0}/picture?type={1}", facebookID, "normal");
		}

		#endregion
	}
}
