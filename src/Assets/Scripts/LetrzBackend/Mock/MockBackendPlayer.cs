/*
 * Mock player whose match, queue and friend data, plus the outcome of each account call, are
 * edited in the Inspector. MockBackend.Awake installs it as the backend's player and calls
 * InitializeMock, which copies the mock arrays into the base properties the rest of the game
 * reads. Each call then runs synchronously and ignores its arguments: a per-call flag picks the
 * success or error handler, and the error handler gets the paired error field. Several calls share
 * one pair of flags, so toggling it changes them all together.
 */
using System;
using UnityEngine;
using PlayFab.ClientModels;
using LetrzBackend;
using static LetrzBackend.Backend;

namespace LetrzBackend.Mock
{
	[Serializable]
	public class MockBackendPlayer : BackendPlayer
	{
		/// <summary>
		/// Source for Matches; it is only read by InitializeMock.
		/// </summary>
		public MockBackendMatch[] MockMatches;
        public BackendQueuedMatch[] MockRandomMatchesQueue;
		public MockBackendPlayerFriends MockFriends;

		[Header("Methods")]
		public bool updateUserDataSuccessful;
		public BackendError updateUserDataError;
		[Space(8f)] public bool getMatchesSuccessful;
		public BackendError getMatchesError;

		[Space(8f)] public bool createMatchSuccessful;
		/// <summary>
		/// When on, CreateMatch hands back a fresh empty BackendMatch; when off, success comes with
		/// null.
		/// </summary>
		public bool createMatchNewMatch;
		public BackendError createMatchError;

        [Space(8f)] public bool createRandomMatchSuccessful;
        /// <summary>
        /// Same choice for CreateRandomMatch; BackendGUI reads a null match as having been put in
        /// the queue.
        /// </summary>
        public bool createRandomMatchNewMatch;
        public BackendError createRandomMatchError;

        /// <summary>
        /// Shared by AddUsernamePassword and all three Link methods.
        /// </summary>
        [Space(8f)] public bool linkAccountSuccessful;
		public BackendError linkAccountError;

		/// <summary>
		/// Shared by all three Unlink methods.
		/// </summary>
		[Space(8f)] public bool unlinkAccountSuccessful;
		public BackendError unlinkAccountError;

        [Space(8f)] public bool registerPushSuccessful;
        public BackendError registerPushError;

        public MockBackendPlayer()
		{
		}

		/// <summary>
		/// loginResult is ignored; mock state comes only from the serialized fields.
		/// </summary>
		public MockBackendPlayer(LoginResult loginResult)
		{
		}

		// -------------------------------------------------------------------------------------
		public void InitializeMock()
		{
			// Must run before the player is used, or Matches, RandomMatchesQueue and Friends keep
			// whatever the base class holds; MockBackend.Awake calls it right after assigning the
			// player.
			this.Matches = this.MockMatches;
            this.RandomMatchesQueue = this.MockRandomMatchesQueue;
			this.Friends = this.MockFriends;
		}

		// The mock data is the Inspector's: switching Player (BackendMatchTester) must not dispose the shared match
		public override void Dispose() { }

		// -------------------------------------------------------------------------------------
		public override void UpdateUserData(UpdateUserDataParameters parameters, BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
		{
			if (this.updateUserDataSuccessful)
			{
				if (successHandler != null)
					successHandler();
			}
			else
			{
				if (errorHandler != null)
					errorHandler(this.updateUserDataError);
			}
		}

		// -------------------------------------------------------------------------------------
		public override void CreateMatch(CreateMatchParameters parameters, BackendMatchDelegate successHandler = null, ErrorDelegate errorHandler = null)
		{
			if (this.createMatchSuccessful)
			{
				if (successHandler != null)
					successHandler(createMatchNewMatch ? new BackendMatch() : null);
			}
			else
			{
				if (errorHandler != null)
					errorHandler(this.createMatchError);
			}
		}

        // -------------------------------------------------------------------------------------
        public override void CreateRandomMatch(CreateRandomMatchParameters parameters, BackendMatchDelegate successHandler = null, ErrorDelegate errorHandler = null)
        {
            if (this.createRandomMatchSuccessful)
            {
                if (successHandler != null)
                    successHandler(createRandomMatchNewMatch ? new BackendMatch() : null);
            }
            else
            {
                if (errorHandler != null)
                    errorHandler(this.createRandomMatchError);
            }
        }

        // -------------------------------------------------------------------------------------
        public override void AddUsernamePassword(string username, string email, string password, BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
		{
			if (this.linkAccountSuccessful)
			{
				if (successHandler != null)
					successHandler();
			}
			else
			{
				if (errorHandler != null)
					errorHandler(this.linkAccountError);
			}
		}

		/// <summary>
		/// customId and forceLink are ignored, like every other argument of the link calls.
		/// </summary>
		public override void LinkCustomID(string customId, bool forceLink = false, BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
		{
			if (this.linkAccountSuccessful)
			{
				if (successHandler != null)
					successHandler();
			}
			else
			{
				if (errorHandler != null)
					errorHandler(this.linkAccountError);
			}
		}
		public override void LinkFacebookAccount(string facebookAccessToken, string facebookId, string facebookName, bool forceLink = false, BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
		{
			if (this.linkAccountSuccessful)
			{
				if (successHandler != null)
					successHandler();
			}
			else
			{
				if (errorHandler != null)
					errorHandler(this.linkAccountError);
			}
		}

		public override void LinkGoogleAccount(string googleAccessToken, bool forceLink = false, BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
		{
			if (this.linkAccountSuccessful)
			{
				if (successHandler != null)
					successHandler();
			}
			else
			{
				if (errorHandler != null)
					errorHandler(this.linkAccountError);
			}
		}

		public override void UnlinkCustomID(string customId, BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
		{
			if (this.unlinkAccountSuccessful)
			{
				if (successHandler != null)
					successHandler();
			}
			else
			{
				if (errorHandler != null)
					errorHandler(this.unlinkAccountError);
			}
		}
		public override void UnlinkFacebookAccount(BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
		{
			if (this.unlinkAccountSuccessful)
			{
				if (successHandler != null)
					successHandler();
			}
			else
			{
				if (errorHandler != null)
					errorHandler(this.unlinkAccountError);
			}
		}

		public override void UnlinkGoogleAccount(BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
		{
			if (this.unlinkAccountSuccessful)
			{
				if (successHandler != null)
					successHandler();
			}
			else
			{
				if (errorHandler != null)
					errorHandler(this.unlinkAccountError);
			}
		}
        
		// -------------------------------------------------------------------------------------
		public override void GetMatches(BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
		{
			// The timestamp is set before the flag is checked, so a simulated failure still counts
			// as a refresh.
			this.MatchesLastUpdated = DateTime.UtcNow;
			// Matches is not reloaded; success just leaves the Inspector list in place.
			if (this.getMatchesSuccessful)
			{
				if (successHandler != null)
					successHandler();
			}
			else
			{
				if (errorHandler != null)
					errorHandler(this.getMatchesError);
			}
		}

        /// <summary>
        /// deviceToken and platform are ignored.
        /// </summary>
        public override void RegisterPushNotificationToken(string deviceToken, BackendDelegate successHandler = null, ErrorDelegate errorHandler = null, RuntimePlatform? platform = null)
        {
            if(this.registerPushSuccessful)
            {
                if(successHandler != null)
                    successHandler();
            }
            else
            {
                if(errorHandler != null)
                    errorHandler(this.registerPushError);
            }
        }

		/// <summary>
		/// Always succeeds and leaves Coins unchanged; errorHandler is never called.
		/// </summary>
		public override void GetCurrentCoins(BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
		{
			if (successHandler != null)
				successHandler();
		}
	}
}
