/*
 * Stands in for the live backend while running in the Unity editor: each login and user lookup
 * call ignores its arguments and answers with outcomes set in the Inspector. Awake makes the first
 * instance the singleton, wires in the Inspector-configured mock player and settings, and disables
 * any other copy and any copy outside the editor. Every call runs its handler synchronously before
 * returning. A per-method bool picks success or failure, and the matching configured error or
 * result is passed on. A null handler for the chosen branch means the call does nothing.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;

namespace LetrzBackend.Mock
{
	// -------------------------------------------------------------------------------------
	public class MockBackend : Backend
	{
		// public
		// -------------------------------------------------------------------------------------
		public MockBackendPlayer _Player;
		public GameSettings _Settings;

		/// <summary>
		/// Each Successful flag picks which handler a method calls; the Error field beside it is
		/// what the error handler receives when the flag is off.
		/// </summary>
		[Header("Methods")]
		public bool LoginAnonymousSuccessful;
		public BackendError LoginAnonymousError;
		[Space(8f)] public bool LoginEmailAddressSuccessful;
		public BackendError LoginEmailAddressError;
		[Space(8f)] public bool LoginWithFacebookSuccessful;
		public BackendError LoginWithFacebookError;
		[Space(8f)] public bool LoginWithGoogleSuccessful;
		public BackendError LoginWithGoogleError;

		[Space(8f)] public bool GetUserDataSuccessful;
		/// <summary>
		/// Handed back unchanged whatever id is asked for, so every lookup sees the same user.
		/// </summary>
		public BackendUserData GetUserDataResult;
		public BackendError GetUserDataError;

		[Space(8f)] public bool GetUsersDataSuccessful;
		/// <summary>
		/// Returned as-is for any id list, whatever its length or order, and skipUsersWithErrors
		/// has no effect.
		/// </summary>
		public BackendUserData[] GetUsersDataResult;
		public BackendError GetUsersDataError;

		[Space(8f)] public bool GetPlayerIDsFromFacebookIDsSuccessful;
		public BackendError GetPlayerIDsFromFacebookIDsError;

		// protected
		// -------------------------------------------------------------------------------------
		protected override void Awake()
		{
			// Only the first instance in editor play mode survives; a second copy, or any copy in
			// a player build, is switched off before it touches the shared singleton.
			if (_instance != null || !Application.isEditor)
			{
				gameObject.SetActive(false);
			}
			else
			{
				_instance = this;
				DontDestroyOnLoad(gameObject);

				// Player is set and the mock player's arrays filled before base.Awake, so if
				// base.Awake reads Player it already sees the mock data.
				this.Player = _Player;
				_Player.InitializeMock();

				base.Awake();

				// Set after base.Awake, so the Inspector settings replace any value base.Awake may
				// have put in Settings.
				this.Settings = this._Settings;
			}
		}

		// public
		// -------------------------------------------------------------------------------------
		public override void LoginAnonymous(string customId = null, bool createAccount = true, BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
		{
			// customId and createAccount are ignored; only the Inspector flag decides the outcome.
			if (this.LoginAnonymousSuccessful)
			{
				if (successHandler != null)
					successHandler();
			}
			else
			{
				if (errorHandler != null)
					errorHandler(this.LoginAnonymousError);
			}
		}

		// -------------------------------------------------------------------------------------
		public override void LoginWithEmailAddress(string email, string password, BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
		{
			if (this.LoginEmailAddressSuccessful)
			{
				if (successHandler != null)
					successHandler();
			}
			else
			{
				if (errorHandler != null)
					errorHandler(this.LoginEmailAddressError);
			}
		}

		// -------------------------------------------------------------------------------------
		public override void LoginWithFacebook(string facebookAccessToken, bool createAccount = true, BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
		{
			if (this.LoginWithFacebookSuccessful)
			{
				if (successHandler != null)
					successHandler();
			}
			else
			{
				if (errorHandler != null)
					errorHandler(this.LoginWithFacebookError);
			}
		}

		// -------------------------------------------------------------------------------------
		public override void LoginWithGoogle(string googleAccountAccessToken, bool createAccount = true, BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
		{
			if (this.LoginWithGoogleSuccessful)
			{
				if (successHandler != null)
					successHandler();
			}
			else
			{
				if (errorHandler != null)
					errorHandler(this.LoginWithGoogleError);
			}
		}

		// -------------------------------------------------------------------------------------
		public override void GetUserData(string id, BackendUserDataDelegate successHandler, ErrorDelegate errorHandler = null, bool retrieveFromCache = true)
		{
			if (this.GetUserDataSuccessful)
			{
				if (successHandler != null)
					successHandler(this.GetUserDataResult);
			}
			else
			{
				if (errorHandler != null)
					errorHandler(this.GetUserDataError);
			}
		}

		// -------------------------------------------------------------------------------------
		public override void GetUsersData(string[] ids, BackendUsersDataDelegate successHandler, ErrorDelegate errorHandler = null, bool skipUsersWithErrors = false)
		{
			if (this.GetUsersDataSuccessful)
			{
				if (successHandler != null)
					successHandler(this.GetUsersDataResult);
			}
			else
			{
				if (errorHandler != null)
					errorHandler(this.GetUsersDataError);
			}
		}

		// -------------------------------------------------------------------------------------
		public override void GetPlayerIDsFromFacebookIDs(List<string> facebookIds, PlayerIDsFromExternalSourceDelegate successHandler, ErrorDelegate errorHandler = null)
		{
			// Each Facebook id maps to the logged-in player's own ID. With three ids in, both
			// arrays passed to the handler hold three entries: the ids as given, and three copies
			// of Player.ID.
			if (this.GetPlayerIDsFromFacebookIDsSuccessful)
			{
				if (successHandler != null)
				{
					List<string> ids = new List<string>();
					for(int i = 0; i < facebookIds.Count; i++)
					{
						// Reads Player through the singleton, which Awake pointed at _Player.
						ids.Add(Backend.Instance.Player.ID);
					}

					successHandler(facebookIds.ToArray(), ids.ToArray());
				}
			}
			else
			{
				if (errorHandler != null)
					errorHandler(this.GetPlayerIDsFromFacebookIDsError);
			}
		}
	}
}
