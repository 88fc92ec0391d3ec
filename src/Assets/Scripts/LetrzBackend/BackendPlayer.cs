/*
 * Wraps the signed-in player's PlayFab account. The login constructor reads coins, linked email
 * and Facebook IDs, and reward and claim flags from the login payload. The instance methods then
 * make client API calls or run cloud script functions, and copy the returned values into the
 * player's fields before calling the caller's success delegate. Every network method is
 * asynchronous, reports through optional success and error delegates, and wraps PlayFab errors as
 * BackendError. GetMatches runs an app-version check, a server time fetch, the random match queue
 * lookup and the match list load, in that order. Matches, RandomMatchesQueue, Coins and IsPremium
 * are shared state changed by match creation, rewards, claims and Dispose.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace LetrzBackend
{
    /// <summary>
    /// Serializable, so the public fields can be carried by serialization. The static Instance
    /// property simply reads Backend.Instance.Player, so it reflects whichever player object the
    /// backend currently holds.
    /// </summary>
    [Serializable]
    public class BackendPlayer : BackendUserData
    {

        #region Subclasses
        /// <summary>
        /// Callback shapes used by the match, player, claim and singleplayer methods below.
        /// BackendMatchDelegate can receive null when a match was only queued or its data failed to
        /// load.
        /// </summary>
        public delegate void BackendMatchDelegate(BackendMatch match);
        public delegate void BackendPlayerDelegate(BackendPlayer player);
        /// <summary>
        /// claimed is false when the claim cloud script answered with error code 2041 or 2042, and
        /// true when the claim went through and coins and premium were written.
        /// </summary>
        public delegate void ClaimLetrz1InventoryDelegate(bool claimed);
        public delegate void BackendSingleplayerGameDelegate(BackendSingleplayerGame game);

        /// <summary>
        /// Passed as the first argument to Backend.Instance.SaveLoginCredentials, to say which kind
        /// of login the stored credentials belong to. Each member has an explicit int value.
        /// </summary>
        public enum LoginTypes : int
        {
            Unknown = 0,
            Anonymous = 1,
            EmailAddress = 2,
            Facebook = 3,
            Google = 4,
        }
        /// <summary>
        /// The member name is formatted into the cloud script function name in
        /// AddLinkAccountRewards. Facebook calls collectLinkedFacebookRewards and Email calls
        /// collectLinkedEmailRewards, so renaming a member changes which function runs.
        /// </summary>
        public enum LinkAccountRewardsTypes : int
        {
            Facebook = 0,
            Email
        }
        /// <summary>
        /// Each field starts at a "leave unchanged" marker: null, or -1 for Avatar. UpdateUserData
        /// therefore sends only the fields a caller actually sets.
        /// </summary>
        public class UpdateUserDataParameters
        {
            public string DisplayName;
            public int Avatar;
            public string AppLanguage;
            public string FacebookPictureURL;
            public string GooglePictureURL;
            /// <summary>
            /// Nullable so that null means "do not change". When set, the value is sent to PlayFab
            /// as "1" or "0".
            /// </summary>
            public bool? AndroidPushEnabled;
            public bool? iOSPushEnabled;

            public UpdateUserDataParameters()
            {
                DisplayName = null;
                // -1 is the "no change" marker checked by UpdateUserData. Any other value is
                // compared against the current Avatar.
                Avatar = -1;
                AppLanguage = null;
                FacebookPictureURL = null;
                GooglePictureURL = null;
                AndroidPushEnabled = null;
                iOSPushEnabled = null;
            }
        }
        /// <summary>
        /// Defaults to Dutch and ClassicMultiplayer when a caller passes no arguments. Both values
        /// are turned into short strings for the createRandomMatch cloud script.
        /// </summary>
        public class CreateRandomMatchParameters
        {
            public BackendDictionaryLanguages DictionaryLanguage;
            public BackendGameModes GameMode;

            public CreateRandomMatchParameters(BackendDictionaryLanguages dictionaryLanguage = BackendDictionaryLanguages.Dutch, BackendGameModes gameMode = BackendGameModes.ClassicMultiplayer)
            {
                this.DictionaryLanguage = dictionaryLanguage;
                this.GameMode = gameMode;
            }
        }
        /// <summary>
        /// Only the opponent is required by the constructor. GameMode and DictionaryLanguage keep
        /// their enum default (underlying value 0) unless assigned.
        /// </summary>
        public class CreateMatchParameters
        {
            public string OtherPlayerID;
            public BackendDictionaryLanguages DictionaryLanguage;
            public BackendGameModes GameMode;
            public string MatchCreationID;

            public CreateMatchParameters(string otherPlayerId)
            {
                this.OtherPlayerID = otherPlayerId;
                // CreateMatch calls Trim on this value, so it must not be set to null. "?" is what
                // reaches the cloud script as matchCreationId when the caller assigns nothing
                // else.
                this.MatchCreationID = "?";
            }
        }
        /// <summary>
        /// No constructor, so both fields hold their enum default (value 0) until the caller sets
        /// them.
        /// </summary>
        public class CreateSingleplayerGameParameters
        {
            public BackendDictionaryLanguages DictionaryLanguage;
            public BackendGameModes GameMode;
        }
        #endregion

        #region Instance
        /// <summary>
        /// Forwards to Backend.Instance.Player on every read. A reference kept from here can
        /// therefore differ from a later read once the backend swaps players.
        /// </summary>
        public static BackendPlayer Instance
        {
            get
            {
                return Backend.Instance.Player;
            }
        }
        #endregion

        #region Login Type
        /// <summary>
        /// Raw login result kept from the constructor. Dispose sets it back to null.
        /// </summary>
        protected LoginResult loginResult;

        /// <summary>
        /// Copied from loginResult.NewlyCreated, which PlayFab sets when that login created the
        /// account.
        /// </summary>
        public bool NewlyCreated;

        public LoginTypes LoginType { get; protected set; }
        #endregion

        #region Email
        /// <summary>
        /// Derived only from LinkedEmail. That value is set from PrivateInfo.Email at login or by
        /// AddUsernamePassword.
        /// </summary>
        public bool IsLinkedToEmail { get { return !string.IsNullOrEmpty(LinkedEmail); } }
        public string LinkedEmail { get; protected set; }

        /// <summary>
        /// Read at login from the read-only user data key linkedEmailRewardsCollected, and set true
        /// by AddLinkAccountRewards. While it is true, AddLinkAccountRewards for Email skips the
        /// cloud script.
        /// </summary>
        public bool LinkedEmailRewardsCollected;
        #endregion

        #region Facebook
        /// <summary>
        /// True when LinkedFacebookID is non-empty. The ID is set at login, by LinkFacebookAccount,
        /// and set back to null by UnlinkFacebookAccount.
        /// </summary>
        public bool IsLinkedToFacebook
        {
            get { return !string.IsNullOrEmpty(LinkedFacebookID); }
        }
        public string LinkedFacebookID { get; set; }

        /// <summary>
        /// Read at login from linkedFacebookRewardsCollected and set by AddLinkAccountRewards for
        /// Facebook. While it is true, a repeated Facebook reward request returns success without
        /// calling the server.
        /// </summary>
        public bool LinkedFacebookRewardsCollected;
        #endregion

        #region Google
        /// <summary>
        /// True when LinkedGoogleID holds a non-empty string. Within these methods, that value only
        /// arrives through the public setter.
        /// </summary>
        public bool IsLinkedToGoogle
        {
            get { return !string.IsNullOrEmpty(LinkedGoogleID); }
        }
        public string LinkedGoogleID { get; set; }
        #endregion

        #region LETRZ 1 Inventory
        /// <summary>
        /// Read at login from the read-only key inventoryLetrz1ClaimedEmail. It defaults to false
        /// when the key is absent.
        /// </summary>
        public bool Letrz1InventoryClaimedEmail;

        /// <summary>
        /// Read at login from the read-only key inventoryLetrz1ClaimedFacebook. It defaults to
        /// false when the key is absent.
        /// </summary>
        public bool Letrz1InventoryClaimedFacebook;

        /// <summary>
        /// True when either claim route has been recorded, so one claimed flag is enough.
        /// </summary>
        public bool Letrz1InventoryClaimed
        {
            get { return Letrz1InventoryClaimedEmail || Letrz1InventoryClaimedFacebook; }
        }
        #endregion

        #region CreatedFromAnonymous
        /// <summary>
        /// Only email and Facebook links count here. A player whose only link is Google still
        /// reports true.
        /// </summary>
        public bool IsAnonymous
        {
            get { return !IsLinkedToEmail && !IsLinkedToFacebook; }
        }
        #endregion

        #region Friends
        public BackendPlayerFriends Friends { get; protected set; }
        #endregion

        #region Matches
        /// <summary>2013-01-10 23:22:22, DateTime of server</summary>
        public DateTime? MatchesLastUpdated;

        private DateTime? matchesLastServerTime;

        /// <summary>
        /// Value of Time.realtimeSinceStartup at the moment the server time was stored.
        /// MatchesCurrentServerTime measures elapsed seconds from it.
        /// </summary>
        private float realtimeSinceMatchesUpdate;

        /// <summary>2013-01-10 23:22:22, DateTime of server</summary>
        public DateTime? MatchesLastServerTime
        {
            get { return matchesLastServerTime; }
            // Storing a server time also stamps the local realtime clock. MatchesCurrentServerTime
            // depends on the two being recorded together.
            set
            {
                matchesLastServerTime = value;
                realtimeSinceMatchesUpdate = Time.realtimeSinceStartup;
            }
        }

        /// <summary>
        /// Extrapolates the server clock. If 12:00:00 was stored when realtimeSinceStartup was
        /// 100.0 and it is now 130.5, this returns 12:00:30.5. It stays null until GetMatches has
        /// fetched a server time, and it is unaffected by Time.timeScale.
        /// </summary>
        public DateTime? MatchesCurrentServerTime
        {
            get
            {
                return (MatchesLastServerTime == null) ? null : ((DateTime?)MatchesLastServerTime.Value.AddSeconds(Time.realtimeSinceStartup - realtimeSinceMatchesUpdate));
            }
        }
        /// <summary>
        /// An empty array after login and null after Dispose. Every update replaces the whole array
        /// with a new sorted copy, so a caller's earlier reference is never edited in place.
        /// </summary>
        public BackendMatch[] Matches { get; protected set; }
        /// <summary>
        /// Stays null until GetMatches fills it. AddRandomMatchToArray does nothing while it is
        /// null.
        /// </summary>
        public BackendQueuedMatch[] RandomMatchesQueue { get; protected set; }
        #endregion

        /// <summary>
        /// Set from the login payload, GetCurrentCoins, AddLinkAccountRewards and
        /// ClaimLetrz1Inventory. Dispose disposes it and sets it to null.
        /// </summary>
        public ManagedInt Coins = new ManagedInt();

        /// <summary>
        /// Within these methods it is written only by ClaimLetrz1Inventory. Dispose disposes it and
        /// sets it to null.
        /// </summary>
        public ManagedBool IsPremium = new ManagedBool();

        /// <summary>
        /// Leaves Matches, Friends, Coins' value and the link fields at their defaults, unlike the
        /// login constructor. Matches is null here, so AddMatchToArray ignores new matches until
        /// GetMatches runs.
        /// </summary>
        public BackendPlayer() : base()
        {

        }

        /// <summary>
        /// Expects InfoResultPayload to carry virtual currency, account info and read-only user
        /// data. A null payload, or a currency dictionary without the coins key, throws during
        /// construction.
        /// </summary>
        public BackendPlayer(LoginResult loginResult, LoginTypes loginType) : base(loginResult.InfoResultPayload)
        {
            this.loginResult = loginResult;

            this.LoginType = loginType;

            this.NewlyCreated = loginResult.NewlyCreated;

            // A dictionary indexer, so it throws KeyNotFoundException when the payload has no
            // entry for Backend.CURRENCY_COINS.
            this.Coins.Value = loginResult.InfoResultPayload.UserVirtualCurrency[Backend.CURRENCY_COINS];

            // With no PrivateInfo, LinkedEmail stays null and the player counts as not linked to
            // email.
            if (loginResult.InfoResultPayload.AccountInfo.PrivateInfo != null)
            {
                LinkedEmail = loginResult.InfoResultPayload.AccountInfo.PrivateInfo.Email;
            }

            if (loginResult.InfoResultPayload.AccountInfo.FacebookInfo != null)
            {
                LinkedFacebookID = loginResult.InfoResultPayload.AccountInfo.FacebookInfo.FacebookId;
            }






            // Each reward and claim flag is first set to false. It is then passed by ref to
            // base.UpdateField only when its read-only data key exists, so an absent key always
            // means false.
            LinkedEmailRewardsCollected = false;
            if (loginResult.InfoResultPayload.UserReadOnlyData.ContainsKey("linkedEmailRewardsCollected"))
            {
                base.UpdateField(ref LinkedEmailRewardsCollected, loginResult.InfoResultPayload.UserReadOnlyData["linkedEmailRewardsCollected"]);
            }

            LinkedFacebookRewardsCollected = false;
            if (loginResult.InfoResultPayload.UserReadOnlyData.ContainsKey("linkedFacebookRewardsCollected"))
            {
                base.UpdateField(ref LinkedFacebookRewardsCollected, loginResult.InfoResultPayload.UserReadOnlyData["linkedFacebookRewardsCollected"]);
            }

            Letrz1InventoryClaimedEmail = false;
            if (loginResult.InfoResultPayload.UserReadOnlyData.ContainsKey("inventoryLetrz1ClaimedEmail"))
            {
                base.UpdateField(ref Letrz1InventoryClaimedEmail, loginResult.InfoResultPayload.UserReadOnlyData["inventoryLetrz1ClaimedEmail"]);
            }

            Letrz1InventoryClaimedFacebook = false;
            if (loginResult.InfoResultPayload.UserReadOnlyData.ContainsKey("inventoryLetrz1ClaimedFacebook"))
            {
                base.UpdateField(ref Letrz1InventoryClaimedFacebook, loginResult.InfoResultPayload.UserReadOnlyData["inventoryLetrz1ClaimedFacebook"]);
            }






            // Starts empty rather than null, so AddMatchToArray can store newly created matches
            // before GetMatches has run. RandomMatchesQueue is left null here.
            this.Matches = new BackendMatch[0];
            this.MatchesLastUpdated = null;

            


            // A fresh friends object per login. Dispose disposes it with the player.
            this.Friends = new BackendPlayerFriends();

            // Logs the player ID only in debug builds.
            if (Debug.isDebugBuild)
            {
                Debug.Log("LoggedIn: " + this.ID);
            }
        }

        /// <summary>
        /// Disposes the base first, then Coins, IsPremium, every match and Friends, setting each
        /// reference to null. Callers must not keep using BackendMatch objects taken from Matches
        /// after this. RandomMatchesQueue is not touched.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            if (this.Coins != null)
            {
                Coins.Dispose();
            }
            this.Coins = null;

            if (this.IsPremium != null)
            {
                IsPremium.Dispose();
            }
            this.IsPremium = null;

            loginResult = null;

            // The length check avoids an empty loop. A null Matches, as from the parameterless
            // constructor, is skipped.
            if (this.Matches != null && this.Matches.Length > 0)
            {
                foreach (BackendMatch backendMatch in this.Matches)
                {
                    backendMatch.Dispose();
                }
            }
            this.Matches = null;

            if (this.Friends != null)
                this.Friends.Dispose();

            this.Friends = null;
        }

        public void Update()
        {
        }

        #region UpdateFromLoginOrRegister
        /// <summary>
        /// Sends the display name first through UpdateUserTitleDisplayName, and only after that
        /// succeeds sends the other changed fields as one Public UpdateUserData call. A failed name
        /// update goes to errorHandler and the other fields are never sent. When nothing differs
        /// from the current values, successHandler runs without any request.
        /// </summary>
        public virtual void UpdateUserData(UpdateUserDataParameters parameters, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            // Shared by both PlayFab calls, so either failure is wrapped in a BackendError and
            // passed to errorHandler once.
            System.Action<PlayFabError> onUpdateError = delegate (PlayFabError error)
            {
                if (errorHandler != null)
                {
                    errorHandler(new BackendError(error));
                }
            };

            // Collects only fields that differ from the player's current values. Strings are
            // compared and sent after Trim.
            System.Action updateOtherUserData = delegate ()
            {
                Dictionary<string, string> data = new Dictionary<string, string>();

                if (parameters.Avatar != -1)
                {
                    if (!((int)this.Avatar).Equals(parameters.Avatar))
                    {
                        data.Add("avatar", parameters.Avatar.ToString());
                    }
                }

                // Example: a current AppLanguage of "nl" and a parameter of " nl " trim to equal
                // values, so nothing is added.
                if (parameters.AppLanguage != null && this.AppLanguage != parameters.AppLanguage.Trim())
                {
                    data.Add("appLanguage", parameters.AppLanguage.Trim());
                }

                // An empty string passes the null check. UnlinkFacebookAccount relies on this to
                // clear the stored picture URL with string.Empty.
                if (parameters.FacebookPictureURL != null && this.FacebookPictureURL != parameters.FacebookPictureURL.Trim())
                {
                    data.Add("facebookPictureURL", parameters.FacebookPictureURL.Trim());
                }

                if (parameters.GooglePictureURL != null && this.GooglePictureURL != parameters.GooglePictureURL.Trim())
                {
                    data.Add("googlePictureURL", parameters.GooglePictureURL.Trim());
                }

                // PlayFab user data values are strings, so booleans are sent as "1" or "0".
                if (parameters.AndroidPushEnabled != null && this.AndroidPushEnabled != parameters.AndroidPushEnabled.Value)
                {
                    data.Add("androidPushEnabled", (parameters.AndroidPushEnabled.Value ? "1" : "0"));
                }

                if (parameters.iOSPushEnabled != null && this.iOSPushEnabled != parameters.iOSPushEnabled.Value)
                {
                    data.Add("iOSPushEnabled", (parameters.iOSPushEnabled.Value ? "1" : "0"));
                }



                // Local properties are only copied from data inside the success callback. A failed
                // request leaves the player's fields as they were.
                if (data.Count > 0)
                {
                    PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest() { Data = data, Permission = UserDataPermission.Public },
                    delegate (UpdateUserDataResult result)
                    {
                        if (Debug.isDebugBuild)
                        {
                            Debug.Log(PlayFabSimpleJson.SerializeObject(result));
                        }

                        // The avatar was stored as the int's string form, so parsing it and
                        // casting restores the enum value.
                        if (data.ContainsKey("avatar"))
                        {
                            this.Avatar = (BackendUserAvatars)int.Parse(data["avatar"]);
                        }

                        if (data.ContainsKey("appLanguage"))
                        {
                            this.AppLanguage = data["appLanguage"];
                        }

                        if (data.ContainsKey("facebookPictureURL"))
                        {
                            this.FacebookPictureURL = data["facebookPictureURL"];
                        }

                        if (data.ContainsKey("googlePictureURL"))
                        {
                            this.GooglePictureURL = data["googlePictureURL"];
                        }

                        if (data.ContainsKey("linkedFacebookRewardsCollected"))
                        {
                            this.LinkedFacebookRewardsCollected = true;
                        }

                        if (data.ContainsKey("linkedEmailRewardsCollected"))
                        {
                            this.LinkedFacebookRewardsCollected = true;
                        }

                        // The push flags are copied from parameters rather than parsed back from
                        // the "1"/"0" strings in data.
                        if (data.ContainsKey("androidPushEnabled"))
                        {
                            this.AndroidPushEnabled = parameters.AndroidPushEnabled.Value;
                        }

                        if (data.ContainsKey("iOSPushEnabled"))
                        {
                            this.iOSPushEnabled = parameters.iOSPushEnabled.Value;
                        }


                        // successHandler runs after all local fields have been updated, so it sees
                        // the new values.
                        if (successHandler != null)
                        {
                            successHandler();
                        }
                    },
                    onUpdateError);
                }
                else
                {
                    if (successHandler != null)
                    {
                        successHandler();
                    }
                }
            };

            // An empty or null name counts as no change. The name is compared without trimming.
            if (!string.IsNullOrEmpty(parameters.DisplayName) && this.DisplayName != parameters.DisplayName)
            {
                PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest() { DisplayName = parameters.DisplayName },
                delegate (UpdateUserTitleDisplayNameResult a)
                {
                    // Set only after the server accepted the name. Then the remaining fields are
                    // sent.
                    this.DisplayName = parameters.DisplayName;

                    updateOtherUserData();
                },
                onUpdateError);
            }
            else
            {
                updateOtherUserData();
            }
        }

        
        
        
        /// <summary>
        /// Returns success without a request when the reward flag for that type is already set.
        /// Otherwise it runs the matching collect cloud script. On success, a coins value in the
        /// result replaces Coins and the flag is set before successHandler runs.
        /// </summary>
        public virtual void AddLinkAccountRewards(LinkAccountRewardsTypes linkAccountType, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            if ((linkAccountType == LinkAccountRewardsTypes.Facebook && this.LinkedFacebookRewardsCollected) || (linkAccountType == LinkAccountRewardsTypes.Email && this.LinkedEmailRewardsCollected))
            {
                if (successHandler != null)
                {
                    successHandler();
                }
                return;
            }

            // Example: Email formats to collectLinkedEmailRewards. No function parameters are
            // sent.
            PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest() { FunctionName = string.Format("collectLinked{0}Rewards", linkAccountType.ToString()) },
            delegate (ExecuteCloudScriptResult res)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log(PlayFabSimpleJson.SerializeObject(res));
                }

                // A successful ExecuteCloudScript response is checked with
                // Backend.GetErrorFromCloudScriptExecution. A non-null result goes to errorHandler
                // and changes no local state.
                BackendError cloudScriptExecuteError = Backend.GetErrorFromCloudScriptExecution(res);

                if (cloudScriptExecuteError != null)
                {
                    if (errorHandler != null)
                    {
                        errorHandler(cloudScriptExecuteError);
                    }
                }
                else
                {
                    // When the result is null or has no coins key, Coins keeps its value.
                    // Convert.ToInt32 accepts whichever numeric type the JSON parser produced.
                    JsonObject jsonResult = (JsonObject)res.FunctionResult;
                    if (jsonResult != null && jsonResult.ContainsKey("coins"))
                    {
                        Coins.Value = System.Convert.ToInt32(jsonResult["coins"]);
                    }

                    switch (linkAccountType)
                    {
                        case LinkAccountRewardsTypes.Facebook:
                            this.LinkedFacebookRewardsCollected = true;
                            break;
                        case LinkAccountRewardsTypes.Email:
                            this.LinkedEmailRewardsCollected = true;
                            break;
                    }

                    if (successHandler != null)
                    {
                        successHandler();
                    }
                }
            },
            delegate (PlayFabError err)
            {
                if (errorHandler != null)
                {
                    errorHandler(new BackendError(err));
                }
            });
        }

        /// <summary>
        /// On success, records the email as LinkedEmail and saves {"email": email} as JSON under
        /// the EmailAddress login type. The password is not part of the saved credentials.
        /// </summary>
        public virtual void AddUsernamePassword(string username, string email, string password, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            PlayFabClientAPI.AddUsernamePassword(new AddUsernamePasswordRequest() { Username = username, Email = email, Password = password },
            delegate (AddUsernamePasswordResult result)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log(PlayFabSimpleJson.SerializeObject(result));
                }

                this.LinkedEmail = email;

                Dictionary<string, string> credentials = new Dictionary<string, string>();
                credentials.Add("email", email);

                Backend.Instance.SaveLoginCredentials(LoginTypes.EmailAddress, PlayFabSimpleJson.SerializeObject(credentials));

                if (successHandler != null)
                {
                    successHandler();
                }
            },
            delegate (PlayFabError error)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.LogError(PlayFabSimpleJson.SerializeObject(error));
                }

                if (errorHandler != null)
                {
                    errorHandler(new BackendError(error));
                }
            });
        }

        /// <summary>
        /// Backend.Instance.GetCustomID receives customId, null included, and returns the ID that
        /// is linked. Success changes no field of this player.
        /// </summary>
        public virtual void LinkCustomID(string customId = null, bool forceLink = false, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            PlayFabClientAPI.LinkCustomID(new LinkCustomIDRequest() { CustomId = Backend.Instance.GetCustomID(customId), ForceLink = forceLink },
            delegate (LinkCustomIDResult result)
            {
                if (successHandler != null)
                {
                    successHandler();
                }
            },
            delegate (PlayFabError error)
            {
                if (errorHandler != null)
                {
                    errorHandler(new BackendError(error));
                }
            });
        }

        /// <summary>
        /// Unpacks the Facebook login result and forwards to the string overload with the same
        /// forceLink and handlers.
        /// </summary>
        public void LinkFacebookAccount(BackendFacebook.FacebookLoginResult loginResult, bool forceLink = false, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            LinkFacebookAccount(loginResult.AccessToken, loginResult.FacebookID, loginResult.Fullname, forceLink, successHandler, errorHandler);
        }
        /// <summary>
        /// After PlayFab accepts the link, this player's account info is fetched again to confirm
        /// the Facebook ID. onSuccess then stores the ID, saves the access token as Facebook
        /// credentials, and pushes picture URL, display name and avatar through UpdateUserData.
        /// </summary>
        public virtual void LinkFacebookAccount(string facebookAccessToken, string facebookId, string facebookName, bool forceLink = false, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            // The error delegate given to UpdateUserData also calls successHandler. The account
            // link has already succeeded by the time profile fields are updated, so their failure
            // is not reported as a failed link.
            Action onSuccess = delegate
            {
                this.LinkedFacebookID = facebookId;

                Backend.Instance.SaveLoginCredentials(LoginTypes.Facebook, facebookAccessToken);

                UpdateUserDataParameters parameters = new UpdateUserDataParameters();
                parameters.FacebookPictureURL = BackendFacebook.FacebookIDToPictureURL(this.LinkedFacebookID);
                if (!string.IsNullOrEmpty(facebookName))
                {
                    // Truncates the name to at most 25 characters. A 30-character name keeps its
                    // first 25, and a 10-character name is kept whole.
                    parameters.DisplayName = facebookName.Substring(0, Mathf.Min(facebookName.Length, 25));
                }
                // Setting the Facebook avatar makes UpdateUserData send it only if the player's
                // avatar was something else.
                parameters.Avatar = (int)BackendUserAvatars.Facebook;

                this.UpdateUserData(parameters, successHandler, delegate (BackendError a)
                {
                    if (successHandler != null)
                    {
                        successHandler();
                    }
                });
            };

            PlayFabClientAPI.LinkFacebookAccount(new LinkFacebookAccountRequest() { AccessToken = facebookAccessToken, ForceLink = forceLink },
            delegate (LinkFacebookAccountResult result)
            {
                /*
                 * Apparantly, LinkFacebookAccount doesn't return an error when it's already linked to an other account?? (when forcelinking)
                 * So, check if it actually got linked.
                 */
                Backend.Instance.GetUserData(this.ID, delegate (BackendUserData userData)
                {
                    // Only a matching FacebookId on the fetched account counts as linked.
                    // Otherwise errorHandler gets FacebookLinkFailed with an empty message.
                    if (userData.PlayFabAccountInfo.FacebookInfo != null && userData.PlayFabAccountInfo.FacebookInfo.FacebookId == facebookId)
                    {
                        onSuccess();
                    }
                    else
                    {
                        if(errorHandler != null)
                            errorHandler(new BackendError(BackendError.CustomErrors.FacebookLinkFailed, string.Empty));
                    }
                },
                delegate (BackendError err)
                {
                    // If the confirmation fetch itself fails, the link is taken as done and
                    // onSuccess still runs.
                    onSuccess();
                }, false);
            },
            delegate (PlayFabError error)
            {
                // AccountAlreadyLinked runs the same onSuccess steps as a fresh link. Other errors
                // are logged and sent to errorHandler.
                if (error.Error == PlayFabErrorCode.AccountAlreadyLinked)
                {
                    onSuccess();
                }
                else
                {
                    Debug.LogError("[BACKEND] Player.LinkFacebookAccount: " + PlayFabSimpleJson.SerializeObject(error));

                    if (errorHandler != null)
                    {
                        errorHandler(new BackendError(error));
                    }
                }
            });
        }

        /// <summary>
        /// The token is passed as ServerAuthCode. Success changes no local fields, LinkedGoogleID
        /// included.
        /// </summary>
        public virtual void LinkGoogleAccount(string googleAccessToken, bool forceLink = false, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            PlayFabClientAPI.LinkGoogleAccount(new LinkGoogleAccountRequest() { ServerAuthCode = googleAccessToken, ForceLink = forceLink },
            delegate (LinkGoogleAccountResult result)
            {
                if (successHandler != null)
                {
                    successHandler();
                }
            },
            delegate (PlayFabError error)
            {
                if (errorHandler != null)
                {
                    errorHandler(new BackendError(error));
                }
            });
        }




        /// <summary>
        /// Sends the Facebook ID with an empty email. The cloud script receives both keys on every
        /// call.
        /// </summary>
        public virtual void ClaimLetrz1InventoryWithFacebook(string facebookId, ClaimLetrz1InventoryDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            ClaimLetrz1Inventory(facebookId, string.Empty, successHandler, errorHandler);
        }
        /// <summary>
        /// Sends the email with an empty Facebook ID, the mirror of the Facebook variant.
        /// </summary>
        public virtual void ClaimLetrz1InventoryWithEmail(string emailAddress, ClaimLetrz1InventoryDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            ClaimLetrz1Inventory(string.Empty, emailAddress, successHandler, errorHandler);
        }
        /// <summary>
        /// Runs the claimLetrz1Inventory cloud script with facebookId and email parameters. On
        /// success, coins and premium from the result overwrite Coins and IsPremium, and
        /// successHandler gets true.
        /// </summary>
        private void ClaimLetrz1Inventory(string facebookId, string emailAddress, ClaimLetrz1InventoryDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest();
            request.FunctionName = "claimLetrz1Inventory";
            request.FunctionParameter = new Dictionary<string, string>()
            {
                {"facebookId", facebookId},
                {"email", emailAddress},
            };

            PlayFabClientAPI.ExecuteCloudScript(request,
            delegate (ExecuteCloudScriptResult res)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log(PlayFabSimpleJson.SerializeObject(res));
                }

                BackendError cloudScriptExecuteError = Backend.GetErrorFromCloudScriptExecution(res);

                if (cloudScriptExecuteError != null)
                {
                    // Error codes 2041 and 2042 are reported as successHandler(false) instead of
                    // errorHandler. Every other script error goes to errorHandler, and none of
                    // them changes Coins or IsPremium.
                    switch (cloudScriptExecuteError.ErrorCode)
                    {
                        case 2041:
                        case 2042:
                            if (successHandler != null)
                                successHandler(false);
                            break;
                        default:
                            if (errorHandler != null)
                                errorHandler(cloudScriptExecuteError);
                            break;
                    }
                }
                else
                {
                    JsonObject jsonResult = (JsonObject)res.FunctionResult;

                    // A missing coins key gives 0 and a missing premium key gives false. Both are
                    // written unconditionally, so a result without coins sets Coins to 0.
                    int coins = 0;
                    if (jsonResult.ContainsKey("coins"))
                    {
                        coins = int.Parse(jsonResult["coins"].ToString());
                    }
                    bool premium = false;
                    if (jsonResult.ContainsKey("premium"))
                    {
                        // Premium is true only when the value's string form is exactly "1".
                        premium = (jsonResult["premium"].ToString() == "1");
                    }

                    
                    this.Coins.Value = coins;
                    this.IsPremium.Value = premium;
                    
                    
                    if (successHandler != null)
                        successHandler(true);
                }
            },
            delegate (PlayFabError err)
            {
                if (errorHandler != null)
                    errorHandler(new BackendError(err));
            });
        }
        #endregion










        #region Change Login Method
        /// <summary>
        /// Resolves the ID through Backend.Instance.GetCustomID, as LinkCustomID does. Success
        /// changes no local state.
        /// </summary>
        public virtual void UnlinkCustomID(string customId = null, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            PlayFabClientAPI.UnlinkCustomID(new UnlinkCustomIDRequest() { CustomId = Backend.Instance.GetCustomID(customId) },
            delegate (UnlinkCustomIDResult a)
            {
                if (successHandler != null)
                {
                    successHandler();
                }
            },
            delegate (PlayFabError error)
            {
                if (errorHandler != null)
                {
                    errorHandler(new BackendError(error));
                }
            });
        }

        /// <summary>
        /// On success, clears LinkedFacebookID and the saved Facebook credentials, then sends an
        /// empty FacebookPictureURL. An error from that UpdateUserData still reports success, as in
        /// linking.
        /// </summary>
        public virtual void UnlinkFacebookAccount(Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            UnlinkFacebookAccountRequest request = new UnlinkFacebookAccountRequest();

            PlayFabClientAPI.UnlinkFacebookAccount(request,
            delegate (UnlinkFacebookAccountResult a)
            {
                this.LinkedFacebookID = null;

                Backend.Instance.SaveLoginCredentials(LoginTypes.Facebook, string.Empty);

                this.UpdateUserData(new UpdateUserDataParameters() { FacebookPictureURL = string.Empty }, successHandler, delegate (BackendError c)
                {
                    if (successHandler != null)
                    {
                        successHandler();
                    }
                });
            },
            delegate (PlayFabError error)
            {
                if (errorHandler != null)
                {
                    errorHandler(new BackendError(error));
                }
            });
        }

        /// <summary>
        /// Success only calls successHandler. LinkedGoogleID and saved credentials are left as they
        /// were.
        /// </summary>
        public virtual void UnlinkGoogleAccount(Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            UnlinkGoogleAccountRequest request = new UnlinkGoogleAccountRequest();
            PlayFabClientAPI.UnlinkGoogleAccount(request,
            delegate (UnlinkGoogleAccountResult a)
            {
                if (successHandler != null)
                {
                    successHandler();
                }
            },
            delegate (PlayFabError error)
            {
                if (errorHandler != null)
                {
                    errorHandler(new BackendError(error));
                }
            });
        }
        #endregion






        #region PushNotifications
        /// <summary>
        /// platform defaults to Application.platform. Passing it explicitly chooses which
        /// registration branch runs.
        /// </summary>
        public virtual void RegisterPushNotificationToken(string deviceToken, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null, RuntimePlatform? platform = null)
        {
            if (platform == null)
            {
                platform = Application.platform;
            }

            if (Debug.isDebugBuild)
            {
                Debug.Log("RegisterPushNotificationToken for " + platform.ToString() + ", token:" + deviceToken);
            }

            // Shared by the Android and iOS requests. It logs the error in debug builds and wraps
            // it for errorHandler.
            System.Action<PlayFabError> onPushNotificationError = delegate (PlayFabError error)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log(PlayFabSimpleJson.SerializeObject(error));
                }

                if (errorHandler != null)
                {
                    errorHandler(new BackendError(error));
                }
            };

            if (platform == RuntimePlatform.Android)
            {
                // Read from android.os.Build$VERSION.SDK_INT. The using block disposes the Java
                // class handle afterwards.
                int androidVersion = int.MaxValue;
                using (AndroidJavaClass version = new AndroidJavaClass("android.os.Build$VERSION"))
                {
                    androidVersion = version.GetStatic<int>("SDK_INT");
                }

                // Example: SDK_INT 19 registers any token, while SDK_INT 18 registers only when
                // the token is "-". Otherwise the else branch reports success without any request.
                if (androidVersion > 18 || deviceToken == "-")
                {
                    PlayFabClientAPI.AndroidDevicePushNotificationRegistration(new AndroidDevicePushNotificationRegistrationRequest() { DeviceToken = deviceToken },
                    delegate (AndroidDevicePushNotificationRegistrationResult result)
                    {
                        if (Debug.isDebugBuild)
                        {
                            Debug.Log(PlayFabSimpleJson.SerializeObject(result));
                        }

                        if (successHandler != null)
                        {
                            successHandler();
                        }
                    },
                    onPushNotificationError);
                }
                else
                {
                    if (successHandler != null)
                    {
                        successHandler();
                    }
                }
            }
            else if (platform == RuntimePlatform.IPhonePlayer)
            {
                PlayFabClientAPI.RegisterForIOSPushNotification(new RegisterForIOSPushNotificationRequest() { DeviceToken = deviceToken },
                delegate (RegisterForIOSPushNotificationResult result)
                {
                    if (Debug.isDebugBuild)
                    {
                        Debug.Log(PlayFabSimpleJson.SerializeObject(result));
                    }

                    if (successHandler != null)
                    {
                        successHandler();
                    }
                },
                onPushNotificationError);
            }
            else
            {
                if (successHandler != null)
                {
                    successHandler();
                }
            }
        }
        #endregion

        #region Matches: CreateRandomMatch / CreateMatch

        /// <summary>
        /// Runs createRandomMatch with the language and game mode short strings. A result with a
        /// match key means a match was made. Otherwise the player was queued, a local
        /// BackendQueuedMatch is added, and successHandler gets null.
        /// </summary>
        public virtual void CreateRandomMatch(CreateRandomMatchParameters parameters, BackendMatchDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest();
            request.FunctionName = "createRandomMatch";
            request.FunctionParameter = new Dictionary<string, string>()
            {
                {"languageId", BackendDictionaryLanguagesUtils.ToShortString(parameters.DictionaryLanguage).Trim()},
                {"gameModeId", BackendGameModesUtils.ToShortString(parameters.GameMode).Trim()},
            };

            PlayFabClientAPI.ExecuteCloudScript(request,
            delegate (ExecuteCloudScriptResult res)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log(PlayFabSimpleJson.SerializeObject(res));
                }

                BackendError cloudScriptExecuteError = Backend.GetErrorFromCloudScriptExecution(res);

                if (cloudScriptExecuteError != null)
                {
                    if (errorHandler != null)
                    {
                        errorHandler(cloudScriptExecuteError);
                    }
                }
                else
                {
                    /* Random match was created */
                    BackendMatch newMatch = null;

                    JsonObject jsonResult = (JsonObject)res.FunctionResult;

                    if (jsonResult.ContainsKey("match"))
                    {
                        // The match is built from the returned matchId and match JSON. Its data is
                        // then loaded before it is stored.
                        newMatch = new BackendMatch(jsonResult["matchId"].ToString(), jsonResult["match"].ToString());

                        // Only after GetData succeeds is the match added to Matches and handed to
                        // successHandler. If loading fails, successHandler gets null and Matches
                        // is unchanged.
                        newMatch.GetData(delegate ()
                        {
                            AddMatchToArray(newMatch);

                            if (successHandler != null)
                            {
                                successHandler(newMatch);
                            }
                        },
                        delegate (BackendError newMatchGetDataErr)
                        {
                            if (successHandler != null)
                            {
                                successHandler(null);
                            }
                        });
                    }
                    else
                    {
                        /* PlayerID was added to the random match queue, because there is no one in the queue */
                        BackendQueuedMatch queuedMatch = new BackendQueuedMatch();
                        queuedMatch.PlayerID = this.ID;
                        queuedMatch.DictionaryLanguage = parameters.DictionaryLanguage;
                        queuedMatch.GameMode = parameters.GameMode;
                        // Queued time comes from the device's UTC clock. RandomMatchesQueue is
                        // sorted by it.
                        queuedMatch.QueuedDate = DateTime.UtcNow;
                        // Does nothing while RandomMatchesQueue is null, that is, before
                        // GetMatches has run once.
                        AddRandomMatchToArray(queuedMatch);

                        if (successHandler != null)
                        {
                            successHandler(null);
                        }
                    }

                    // The opponent is notified immediately, without waiting for GetData to finish.
                    // The custom data carries the match ID as JSON such as {"matchId":"<id>"}.
                    if (newMatch != null)
                    {
                        Dictionary<string, string> customData = new Dictionary<string, string>();
                        customData.Add("matchId", newMatch.ID);

                        BackendPushNotificationBuildData buildData = new BackendPushNotificationBuildData();
                        buildData.Match = newMatch;

                        Backend.Instance.GetUserData(newMatch.OtherPlayer.ID, otherPlayer => BackendPushNotifications.SendNotification(BackendPushNotificationTypes.MatchCreatedRandomly, buildData, otherPlayer, PlayFabSimpleJson.SerializeObject(customData)));
                    }

                }
            },
            delegate (PlayFabError err)
            {
                if (errorHandler != null)
                {
                    errorHandler(new BackendError(err));
                }
            });
        }

        /// <summary>
        /// Runs createMatch with otherId, gameModeId, matchLanguageId and matchCreationId, each
        /// trimmed, so OtherPlayerID and MatchCreationID must be non-null. A returned match is
        /// loaded and added the same way as in CreateRandomMatch.
        /// </summary>
        public virtual void CreateMatch(CreateMatchParameters parameters, BackendMatchDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest();
            request.FunctionName = "createMatch";
            request.FunctionParameter = new Dictionary<string, string>()
            {
                {"otherId", parameters.OtherPlayerID.Trim()},
                {"gameModeId", BackendGameModesUtils.ToShortString(parameters.GameMode).Trim()},
                {"matchLanguageId", BackendDictionaryLanguagesUtils.ToShortString(parameters.DictionaryLanguage).Trim()},
                {"matchCreationId", parameters.MatchCreationID.Trim()},
            };

            PlayFabClientAPI.ExecuteCloudScript(request,
            delegate (ExecuteCloudScriptResult res)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log(PlayFabSimpleJson.SerializeObject(res));
                }

                BackendError cloudScriptExecuteError = Backend.GetErrorFromCloudScriptExecution(res);

                if (cloudScriptExecuteError != null)
                {
                    if (errorHandler != null)
                    {
                        errorHandler(cloudScriptExecuteError);
                    }
                }
                else
                {
                    BackendMatch newMatch = null;
                    JsonObject jsonResult = (JsonObject)res.FunctionResult;

                    if (jsonResult.ContainsKey("match"))
                    {
                        newMatch = new BackendMatch(jsonResult["matchId"].ToString(), jsonResult["match"].ToString());
                        newMatch.GetData(delegate ()
                        {
                            /* Match created */
                            AddMatchToArray(newMatch);

                            if (successHandler != null)
                            {
                                successHandler(newMatch);
                            }
                        },
                        delegate (BackendError newMatchGetDataErr)
                        {
                            if (successHandler != null)
                            {
                                successHandler(null);
                            }
                        });
                    }
                    else
                    {
                        // Without a match key, the caller gets null but the notification below is
                        // still sent.
                        if (successHandler != null)
                        {
                            successHandler(null);
                        }
                    }

                    /* Send push notifications */
                    Dictionary<string, string> customData = new Dictionary<string, string>();
                    // When no match came back, customData stays empty. The notification then
                    // carries {} and buildData.Match is null.
                    if (newMatch != null)
                    {
                        customData.Add("matchId", newMatch.ID);
                    }

                    BackendPushNotificationBuildData buildData = new BackendPushNotificationBuildData();
                    buildData.Match = newMatch;

                    // The opponent is looked up by parameters.OtherPlayerID rather than from the
                    // match. Lookup errors are ignored because no error delegate is given.
                    Backend.Instance.GetUserData(parameters.OtherPlayerID, delegate (BackendUserData otherPlayer)
                    {
                        BackendPushNotifications.SendNotification(BackendPushNotificationTypes.MatchCreated, buildData, otherPlayer, PlayFabSimpleJson.SerializeObject(customData));
                    },
                    null, true);
                }
            },
            delegate (PlayFabError err)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.LogError(PlayFabSimpleJson.SerializeObject(err));
                }

                if (errorHandler != null)
                {
                    errorHandler(new BackendError(err));
                }
            });
        }
        #endregion

        #region Matches: GetMatches
        /// <summary>
        /// Gets all the user's <see cref="BackendMatch"/>es.
        /// </summary>
        public virtual void GetMatches(Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            /* Makes sure that the app version is correct. */
            Backend.Instance.CheckAppVersion(delegate (Backend.CheckAppVersionResult result)
            {
                // A disallowed version ends the chain with AppVersionCheckFailed. Errors from the
                // version check itself go straight to errorHandler.
                if (result.allowed)
                {
                    // The later steps use Action<PlayFabError>. This adapter wraps any error from
                    // them into a BackendError once, in debug builds after logging it.
                    GetMatches_GetServerTime(successHandler, delegate (PlayFabError error)
                    {
                        if (Debug.isDebugBuild)
                        {
                            Debug.Log(error.ToString());
                        }

                        if (errorHandler != null)
                        {
                            errorHandler(new BackendError(error));
                        }
                    });
                }
                else
                {
                    BackendError appVersionError = new BackendError(BackendError.CustomErrors.AppVersionCheckFailed, string.Empty);
                    if (errorHandler != null)
                        errorHandler(appVersionError);
                }
            }, errorHandler);

        }

        /// <summary>
        /// Stores the server time, which also stamps the local realtime clock. Then it moves to the
        /// random queue step. A GetTime failure ends the chain.
        /// </summary>
        private void GetMatches_GetServerTime(Backend.BackendDelegate successHandler = null, Action<PlayFabError> errorHandler = null)
        {
            PlayFabClientAPI.GetTime(new GetTimeRequest() { },
            delegate (GetTimeResult result)
            {
                this.MatchesLastServerTime = result.Time;

                GetMatches_GetRandomMatches(successHandler, errorHandler);
            },
            errorHandler);
        }

        /// <summary>
        /// Requests one title data key per language and multiplayer game mode. For example, two
        /// languages with three multiplayer modes give six
        /// RandomMatchQueue_&lt;language&gt;_&lt;mode&gt; keys. Keys absent from the result are
        /// skipped.
        /// </summary>
        private void GetMatches_GetRandomMatches(Backend.BackendDelegate successHandler = null, Action<PlayFabError> errorHandler = null)
        {
            GetTitleDataRequest req = new GetTitleDataRequest();
            req.Keys = new List<string>();
            foreach (BackendDictionaryLanguages language in Enum.GetValues(typeof(BackendDictionaryLanguages)))
            {
                foreach (BackendGameModes gamemode in Enum.GetValues(typeof(BackendGameModes)))
                {
                    if (BackendGameModesUtils.IsMultiplayer(gamemode))
                    {
                        req.Keys.Add(string.Format("RandomMatchQueue_{0}_{1}", BackendDictionaryLanguagesUtils.ToShortString(language), BackendGameModesUtils.ToShortString(gamemode)));
                    }
                }
            }

            PlayFabClientAPI.GetTitleData(req,
            delegate (GetTitleDataResult result)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log(PlayFabSimpleJson.SerializeObject(result));
                }

                List<BackendQueuedMatch> randomMatches = new List<BackendQueuedMatch>();

                // Visiting the keys in reverse has no effect on the outcome, because the collected
                // list is sorted by QueuedDate afterwards.
                for (int i = req.Keys.Count - 1; i >= 0; i--)
                {
                    if (result.Data.ContainsKey(req.Keys[i]))
                    {
                        // Each key's value is a JSON array of queue entries. Only entries whose
                        // PlayerID equals this player's ID are kept.
                        JsonArray queuedMatches = (JsonArray)PlayFabSimpleJson.DeserializeObject(result.Data[req.Keys[i]]);

                        for (int j = 0; j < queuedMatches.Count; j++)
                        {
                            BackendQueuedMatch match = new BackendQueuedMatch(req.Keys[i], (JsonObject)queuedMatches[j]);

                            if (match.PlayerID == this.ID)
                            {
                                randomMatches.Add(match);
                            }
                        }
                    }
                }

                SortMatchesList(randomMatches);
                // Replaced as a whole, even with an empty array. After this, AddRandomMatchToArray
                // is able to append.
                this.RandomMatchesQueue = randomMatches.ToArray();

                GetMatches_GetMatches(successHandler, errorHandler);
            }, errorHandler);
        }

        /// <summary>
        /// Reads the read-only key "matches", a JSON array of match IDs, builds a BackendMatch per
        /// ID, and loads each one. Once every load has reported, Matches is replaced by the sorted
        /// successful ones and successHandler runs once.
        /// </summary>
        private void GetMatches_GetMatches(Backend.BackendDelegate successHandler = null, Action<PlayFabError> errorHandler = null)
        {
            PlayFabClientAPI.GetUserReadOnlyData(new GetUserDataRequest() { PlayFabId = this.ID, Keys = new List<string>() { "matches" } },
            delegate (GetUserDataResult result)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log(PlayFabSimpleJson.SerializeObject(result));
                }

                if (result.Data.ContainsKey("matches"))
                {
                    UserDataRecord matchesRecord = result.Data["matches"];
                    List<BackendMatch> matches = new List<BackendMatch>();

                    JsonArray matchesResult = (JsonArray)PlayFabSimpleJson.DeserializeObject(matchesRecord.Value);

                    System.Action checkFinished = delegate
                    {
                        // Each load callback adds one entry, the match or null, so the counts meet
                        // only after the last callback. Example: three IDs with one failed load
                        // give two matches after the nulls are removed.
                        if (matches.Count == matchesResult.Count)
                        {
                            matches.RemoveAll(x => x == null);

                            SortMatchesList(matches);
                            this.Matches = matches.ToArray();

                            if (successHandler != null)
                                successHandler();
                        }
                    };

                    // An empty ID array calls checkFinished directly. 0 equals 0, so Matches
                    // becomes empty and successHandler runs.
                    if (matchesResult.Count > 0)
                    {
                        foreach (object matchId in matchesResult)
                        {
                            BackendMatch match = new BackendMatch(matchId.ToString());
                            match.GetData(delegate ()
                            {
                                matches.Add(match);
                                checkFinished();
                            }, delegate (BackendError error)
                            {
                                matches.Add(null);
                                checkFinished();
                            });
                        }
                    }
                    else
                    {
                        checkFinished();
                    }

                    // Taken from the record's LastUpdated as soon as the request returns, before
                    // the individual match loads have finished.
                    MatchesLastUpdated = matchesRecord.LastUpdated;
                }
                else if (successHandler != null)
                {
                    successHandler();
                }
            },
            errorHandler);
            
            
            
            
            // Starts in parallel with the matches request, without waiting for it. It has no
            // handlers, so its failure is not reported anywhere.
            GetCurrentCoins(null, null);
        }

        /// <summary>
        /// Copies the array, appends, sorts and replaces it. There is no duplicate check. It does
        /// nothing when Matches or match is null.
        /// </summary>
        public void AddMatchToArray(BackendMatch match)
        {
            if (this.Matches != null)
            {
                if (match != null)
                {
                    List<BackendMatch> objects = new List<BackendMatch>(this.Matches);

                    objects.Add(match);

                    SortMatchesList(objects);

                    this.Matches = objects.ToArray();
                }
            }
        }

        /// <summary>
        /// List.Remove drops the first element equal to match. The array is only replaced when
        /// something was removed.
        /// </summary>
        public void RemoveMatchFromArray(BackendMatch match)
        {
            if (this.Matches != null)
            {
                if (match != null)
                {
                    List<BackendMatch> objects = new List<BackendMatch>(this.Matches);

                    if (objects.Remove(match))
                    {
                        this.Matches = objects.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Same copy-append-sort-replace pattern as AddMatchToArray, ordered by QueuedDate. It does
        /// nothing while RandomMatchesQueue or match is null.
        /// </summary>
        public void AddRandomMatchToArray(BackendQueuedMatch match)
        {
            if (RandomMatchesQueue != null)
            {
                if (match != null)
                {
                    List<BackendQueuedMatch> objects = new List<BackendQueuedMatch>(RandomMatchesQueue);

                    objects.Add(match);

                    SortMatchesList(objects);

                    this.RandomMatchesQueue = objects.ToArray();
                }
            }
        
        }

        /// <summary>Gets the GameMatch with the specified user</summary>
        public BackendMatch GetMatchAgainst(BackendUserData other, BackendGameModes? gameMode = null, BackendDictionaryLanguages? language = null)
        {
            // Walks Matches in their sorted order and returns the first match whose opponent ID
            // equals other.ID and that passes the optional filters. A null gameMode or language
            // accepts any value, and null is returned when nothing matches.
            if (this.Matches != null)
            {
                for (int i = 0; i < this.Matches.Length; i++)
                {
                    if (this.Matches[i].OtherPlayer.ID == other.ID)
                    {
                        bool gameModeCheck = true;
                        bool languageCheck = true;

                        if (gameMode != null && this.Matches[i].GameMode != gameMode.Value)
                        {
                            gameModeCheck = false;
                        }

                        if (language != null && this.Matches[i].DictionaryLanguage != language.Value)
                        {
                            languageCheck = false;
                        }

                        if (gameModeCheck && languageCheck)
                        {
                            return this.Matches[i];
                        }
                    }
                }
            }

            return null;
        }

        public void HandleBackendMatchDataUpdated(BackendMatch match)
        {
        }

        /// <summary>
        /// Sorts ascending by an effective time. On my turn that is the opponent's last play, on
        /// the opponent's turn it is my last play, each falling back to the other player's time and
        /// then LastUpdated. Example: a my-turn match with OtherPlayerLastPlayed 10:00 sorts after
        /// an opponent's-turn match with MyPlayerLastPlayed 09:00.
        /// </summary>
        private void SortMatchesList(List<BackendMatch> matches)
        {
            matches.Sort(delegate (BackendMatch a, BackendMatch b)
            {
                DateTime aLastUpdated = a.LastUpdated;
                DateTime bLastUpdated = b.LastUpdated;

                if (a.MyTurn)
                {
                    aLastUpdated = a.OtherPlayerLastPlayed ?? a.MyPlayerLastPlayed ?? aLastUpdated;
                }
                else if (a.OthersTurn)
                {
                    aLastUpdated = a.MyPlayerLastPlayed ?? a.OtherPlayerLastPlayed ?? aLastUpdated;
                }

                if (b.MyTurn)
                {
                    bLastUpdated = b.OtherPlayerLastPlayed ?? b.MyPlayerLastPlayed ?? bLastUpdated;
                }
                else if (b.OthersTurn)
                {
                    bLastUpdated = b.MyPlayerLastPlayed ?? b.OtherPlayerLastPlayed ?? bLastUpdated;
                }

                return aLastUpdated.CompareTo(bLastUpdated);
            });
        }

        /// <summary>
        /// Oldest queue entry first, by QueuedDate.
        /// </summary>
        private void SortMatchesList(List<BackendQueuedMatch> matches)
        {
            matches.Sort(delegate (BackendQueuedMatch a, BackendQueuedMatch b)
            {
                return a.QueuedDate.CompareTo(b.QueuedDate);
            });
        }
        #endregion

        #region Singleplayer games
        /// <summary>
        /// Runs createSingleplayerGame and builds a BackendSingleplayerGame from the returned game
        /// JSON. The game is handed to successHandler and not stored on the player. A result
        /// without a game key becomes SingleplayerGameCreateFailed.
        /// </summary>
        public void CreateSingleplayerGame(CreateSingleplayerGameParameters parameters, BackendSingleplayerGameDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest();
            request.FunctionName = "createSingleplayerGame";
            request.FunctionParameter = new Dictionary<string, string>()
            {
                {"gameModeId", BackendGameModesUtils.ToShortString(parameters.GameMode).Trim()},
                {"languageId", BackendDictionaryLanguagesUtils.ToShortString(parameters.DictionaryLanguage).Trim()},
            };

            PlayFabClientAPI.ExecuteCloudScript(request,
            delegate (ExecuteCloudScriptResult res)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log(PlayFabSimpleJson.SerializeObject(res));
                }

                BackendError cloudScriptExecuteError = Backend.GetErrorFromCloudScriptExecution(res);

                if (cloudScriptExecuteError != null)
                {
                    if (errorHandler != null)
                    {
                        errorHandler(cloudScriptExecuteError);
                    }
                }
                else
                {
                    JsonObject jsonResult = (JsonObject)res.FunctionResult;

                    if (jsonResult.ContainsKey("game"))
                    {
                        BackendSingleplayerGame newGame = new BackendSingleplayerGame(jsonResult["game"].ToString());

                        if (successHandler != null)
                        {
                            successHandler(newGame);
                        }
                    }
                    else
                    {
                        BackendError createGameError = new BackendError(BackendError.CustomErrors.SingleplayerGameCreateFailed, string.Empty);
                        if (errorHandler != null)
                            errorHandler(createGameError);
                    }
                }
            },
            delegate (PlayFabError err)
            {
                if (Debug.isDebugBuild)
                {
                    Debug.LogError(PlayFabSimpleJson.SerializeObject(err));
                }

                if (errorHandler != null)
                {
                    errorHandler(new BackendError(err));
                }
            });
        }

        #endregion







        #region Coins
        /// <summary>
        /// Refreshes Coins from the inventory's virtual currency. The indexer throws when the
        /// result has no entry for Backend.CURRENCY_COINS, and the value is written before
        /// successHandler runs.
        /// </summary>
        public virtual void GetCurrentCoins(Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
        {
            GetUserInventoryRequest request = new GetUserInventoryRequest();
            PlayFabClientAPI.GetUserInventory(request,
            delegate (GetUserInventoryResult result)
            {
                this.Coins.Value = result.VirtualCurrency[Backend.CURRENCY_COINS];

                if (successHandler != null)
                {
                    successHandler();
                }
            },
            delegate (PlayFabError error)
            {
                if (errorHandler != null)
                {
                    errorHandler(new BackendError(error));
                }
            });
        }
        #endregion
    }
}
