/*
 * Describes a player profile built from PlayFab's combined player info and keeps two process-wide
 * caches: user data by player ID and downloaded avatar textures by URL. The payload constructor
 * copies account fields, builds BackendUserStats from the statistics, and reads optional user-data
 * keys through the UpdateField overloads, keeping defaults when a key is absent or unparseable.
 * GetPicture picks the Facebook or Google URL for an avatar, answers from the texture cache when
 * it can, and otherwise downloads on a coroutine hosted by Backend.Instance, because this class is
 * not a MonoBehaviour.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using LetrzBackend;
using PlayFab;
using PlayFab.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace LetrzBackend {
	[Serializable]
	public class BackendUserData : IDisposable {
		public string ID;
		public string Username;
		public string DisplayName;

		public BackendUserAvatars Avatar;
		public BackendUserStats Stats;

		public string FacebookPictureURL;
		public string GooglePictureURL;

		public bool iOSPushEnabled;
		public bool AndroidPushEnabled;

		public string AppLanguage;

		public DateTime LoadedDate;
		public UserAccountInfo PlayFabAccountInfo;

		public BackendUserData()
			: this((string)null) { }

		/// <summary>
		/// LoadedDate is stamped with the current UTC time at creation; CopyTo carries it across to
		/// the target.
		/// </summary>
		public BackendUserData(string id) {
			this.ID = id;
			this.LoadedDate = DateTime.UtcNow;
		}

		/// <summary>
		/// Constructor based on the return from GetPlayerCombinedInfo. This should always request ProfileConstraints:
		/// - AccountInfo
		/// - UserData
		/// - Statistics
		/// </summary>
		public BackendUserData(GetPlayerCombinedInfoResultPayload payload) {
			this.PlayFabAccountInfo = payload.AccountInfo;
			this.ID = payload.AccountInfo.PlayFabId;
			this.Username = payload.AccountInfo.Username;
			this.DisplayName = payload.AccountInfo.TitleInfo.DisplayName;
			this.Stats = new BackendUserStats(payload.PlayerStatistics);

			this.Avatar = BackendUserAvatars.None;
			int avatarInt;
			// The avatar is stored as an integer string; a missing key or text like "abc" leaves
			// Avatar at None, while any parsed number, even one outside the enum, is cast as is.
			if(payload.UserData.ContainsKey("avatar") && Int32.TryParse(payload.UserData["avatar"].Value, out avatarInt)) {
				this.Avatar = (BackendUserAvatars)avatarInt;
			}

			this.AppLanguage = null;
			if(payload.UserData.ContainsKey("appLanguage")) {
				this.UpdateField(ref this.AppLanguage, payload.UserData["appLanguage"]);
			}

			this.FacebookPictureURL = null;
			if(payload.UserData.ContainsKey("facebookPictureURL")) {
				this.UpdateField(ref this.FacebookPictureURL, payload.UserData["facebookPictureURL"]);
			}

			this.GooglePictureURL = null;
			if(payload.UserData.ContainsKey("googlePictureURL")) {
				this.UpdateField(ref this.GooglePictureURL, payload.UserData["googlePictureURL"]);
			}

			this.iOSPushEnabled = false;
			if(payload.UserData.ContainsKey("iOSPushEnabled")) {
				this.UpdateField(ref this.iOSPushEnabled, payload.UserData["iOSPushEnabled"]);
			}

			this.AndroidPushEnabled = false;
			if(payload.UserData.ContainsKey("androidPushEnabled")) {
				this.UpdateField(ref this.AndroidPushEnabled, payload.UserData["androidPushEnabled"]);
			}

			this.LoadedDate = DateTime.UtcNow;
		}

		public static void AddToCache(BackendUserData userData) {
			if(userData == null) {
				return;
			}

			// The first object stored for an ID stays; adding another with the same ID is ignored
			// rather than replacing it.
			if(!userDataCache.ContainsKey(userData.ID)) {
				userDataCache.Add(userData.ID, userData);
			}
		}

		public static BackendUserData RetrieveFromCache(string id) {
			// Null, empty or unknown IDs all yield null instead of throwing.
			if(String.IsNullOrEmpty(id) || !userDataCache.ContainsKey(id)) {
				return null;
			} else {
				return userDataCache[id];
			}
		}

		public bool HasPictureForAvatar(BackendUserAvatars avatar) {
			switch(avatar) {
				case BackendUserAvatars.Facebook:
					return this.HasFacebookPicture;

				case BackendUserAvatars.Google:
					return this.HasGooglePicture;

				// Only Facebook and Google avatars have external pictures; every other avatar
				// reports false.
				default: return false;
			}
		}

		public bool HasPicture {
			get { return this.HasPictureForAvatar(Avatar); }
		}

		public bool HasFacebookPicture {
			get { return String.IsNullOrEmpty(this.FacebookPictureURL) == false; }
		}

		public bool HasGooglePicture {
			get { return String.IsNullOrEmpty(this.GooglePictureURL) == false; }
		}

		/// <summary>
		/// Copies every field except Stats, so the target keeps its own statistics object;
		/// PlayFabAccountInfo is shared by reference.
		/// </summary>
		public void CopyTo(BackendUserData other) {
			other.ID = this.ID;
			other.Username = this.Username;
			other.DisplayName = this.DisplayName;
			other.AppLanguage = this.AppLanguage;
			other.Avatar = this.Avatar;
			other.FacebookPictureURL = this.FacebookPictureURL;
			other.GooglePictureURL = this.GooglePictureURL;
			other.iOSPushEnabled = this.iOSPushEnabled;
			other.AndroidPushEnabled = this.AndroidPushEnabled;
			other.LoadedDate = this.LoadedDate;
			other.PlayFabAccountInfo = this.PlayFabAccountInfo;
		}

		protected void UpdateField(ref int field, UserDataRecord data) {
			int value;
			// Leaves the field untouched when the record is null or its value is not an integer.
			if(data != null && Int32.TryParse(data.Value, out value)) {
				field = value;
			}
		}

		protected void UpdateField(ref string field, UserDataRecord data) {
			if(data != null) {
				field = data.Value;
			}
		}

		protected void UpdateField(ref bool field, UserDataRecord data) {
			if(data != null) {
				// Only "1" or "true" in any letter case yields true, so "TRUE" gives true while
				// "0" or "yes" give false.
				field = data.Value == "1" || data.Value.ToLower() == "true";
			}
		}


		#region Pictures
		public delegate void BackendUserPictureDelegate(BackendUserData userData, Texture picture);


		/// <summary>
		/// Shared by every user instance and keyed by URL, so two users with the same picture URL
		/// reuse one texture.
		/// </summary>
		private static Dictionary<string, Texture> picturesCache = new Dictionary<string, Texture>();

		public void GetPicture(
			bool cachePicture = true,
			BackendUserPictureDelegate successHandler = null,
			Backend.ErrorDelegate errorHandler = null) {

			this.GetPicture(this.Avatar, cachePicture, successHandler, errorHandler);
		}

		public void GetPicture(
			BackendUserAvatars avatar,
			bool cachePicture = true,
			BackendUserPictureDelegate successHandler = null,
			Backend.ErrorDelegate errorHandler = null) {

			// Get the URL for the appropriate picture. This will be a copy at the *time* of method invocation.
			string url = null;
			if(avatar == BackendUserAvatars.Facebook) {
				url = this.FacebookPictureURL;
			} else if(avatar == BackendUserAvatars.Google) {
				url = this.GooglePictureURL;
			} else {
				// Logging does not stop the method: url stays null, so the missing-URL error below
				// is what the caller receives.
				Debug.LogError(String.Format("Avatar ({0}:{1}) is not set to one with an external picture (URL)", avatar.ToString(), (int)avatar));
			}

			if(String.IsNullOrEmpty(url)) {
				if(errorHandler != null) {
					errorHandler(new BackendError(BackendError.CustomErrors.UserMissingPictureURL, String.Empty));
				}

				return;
			}

			Texture picture;
			// A cache hit calls successHandler synchronously, before GetPicture returns, while a
			// miss calls back later from the coroutine.
			if(picturesCache.TryGetValue(url, out picture)) {
				if(successHandler != null) {
					successHandler(this, picture);
				}

				return;
			}

			Backend.Instance.StartCoroutine(this.DownloadPicture(url, cachePicture, successHandler, errorHandler));
		}

		private IEnumerator DownloadPicture(
			string pictureUrl,
			bool cachePicture,
			BackendUserPictureDelegate successHandler,
			Backend.ErrorDelegate errorHandler
			) {

			using(WWW www = new WWW(pictureUrl)) {
				yield return www;

				if(String.IsNullOrEmpty(www.error)) {
					Texture picture = www.texture;

					// Overwrites an existing entry because another download of the same URL may
					// have finished first; a texture is cached only when cachePicture is set and
					// it is non-null, yet successHandler still runs with a null texture.
					if(picture != null && cachePicture) {
						if(picturesCache.ContainsKey(pictureUrl)) {
							picturesCache[pictureUrl] = picture;
						} else {
							picturesCache.Add(pictureUrl, picture);
						}
					}

					if(successHandler != null) {
						successHandler(this, picture);
					}
				} else {
					if(errorHandler != null) {
						errorHandler(new BackendError(BackendError.CustomErrors.UserGetPictureFailed, String.Empty));
					}
				}
			}
		}
		#endregion

		private static Dictionary<string, BackendUserData> userDataCache = new Dictionary<string, BackendUserData>();


		/// <summary>
		/// Only Stats is released here; subclasses can override to release more.
		/// </summary>
		public virtual void Dispose() {
			if(this.Stats != null) {
				this.Stats.Dispose();
				this.Stats = null;
			}
		}
	}
}
