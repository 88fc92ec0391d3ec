using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using System;
using System.Collections;
using System.Security.Cryptography;
using I2.Loc;

namespace LetrzBackend
{
    /// <summary>
    /// This is the main class that contains all the functions to interact with playfab backend and services.
    /// </summary>
    public class Backend : MonoBehaviour
    {
        /// <summary>
        /// This is the game main id in PlayFab servers
        /// </summary>
        public const string GAME_ID = "YOUR_PLAYFAB_TITLE_ID";

        /// <summary>
        /// Coins currency key id in Playfab
        /// </summary>
        public const string CURRENCY_COINS = "CN";

        /// <summary>
        /// Google push notification sender id
        /// </summary>
        public const string GCM_SENDER_ID = "YOUR_GCM_SENDER_ID";

        
        /// <summary>
        /// Backing store for the singleton; within this class only the Instance getter assigns it,
        /// creating the object on first access.
        /// </summary>
        protected static Backend _instance;

        /// <summary>
        /// Gets the backend main singleton instance
        /// </summary>
        public static Backend Instance
        {
            get
            {
                // The static _instance is initialized to null once, when the
                // application starts running. After that, the static field - by definition - retains its
                // last value, until the app shuts down.
                if (_instance == null)
                {
                    // AddComponent on the new, active GameObject runs Awake at once, so
                    // PushNotifications, Boosters, Store, Facebook and Settings already exist when
                    // the first Instance call returns.
                    _instance = new GameObject("[Backend]").AddComponent<Backend>();
                    // Keeps the backend object and its helper components alive across scene loads,
                    // so the logged-in Player and the subscribed events survive scene changes.
                    DontDestroyOnLoad(_instance.gameObject);
                    // The PlayFab client API reads TitleId for its requests, so it is set here,
                    // before any caller can reach a login or cloud script method through Instance.
                    PlayFabSettings.TitleId = GAME_ID;
                }

                return _instance;
            }
        }

        /// <summary>
        /// Backing field for Player; going through the setter rather than this field is what
        /// disposes the old player, fires OnLoggedIn and registers for push.
        /// </summary>
        private BackendPlayer player;

        /// <summary>
        /// Gets the current logged in player object
        /// </summary>
        public BackendPlayer Player
        {
            get
            {
                return player;
            }

            protected set
            {
                // Assigning the same instance again is a no-op, so OnLoggedIn and push
                // registration run once per distinct player, and setting null twice does nothing
                // the second time.
                if (player != value)
                {
                    if (player != null)
                    {
                        // The outgoing player is disposed and the Facebook helper's player data
                        // reset before the new value is stored; the four login request methods
                        // assign null first, so this runs before each new login, not only on
                        // Logout.
                        player.Dispose();
                        Facebook.ResetPlayerData();
                    }

                    player = value;

                    if (player != null)
                    {
                        // Sends the current localization language code to the player's user data
                        // on each new login, so the server copy follows the device language.
                        player.UpdateUserData(new BackendPlayer.UpdateUserDataParameters() { AppLanguage = LocalizationManager.CurrentLanguageCode });

                        if (OnLoggedIn != null)
                        {
                            // Runs after HandlePlayerLogin has initialized Boosters, Settings and
                            // Store, so listeners can read them, but before IsPremium is
                            // recomputed and before the matches request completes.
                            OnLoggedIn();
                        }

                        // Register push notification token
                        if (PushNotifications != null)
                        {
                            // Registration happens only for a non-null player; Logout clears the
                            // token registration before it sets Player to null.
                            PushNotifications.RegisterPushNotifications();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets called when the player is logged
        /// </summary>
        public event BackendDelegate OnLoggedIn;

        /// <summary>
        /// Gets called when the player has logged out
        /// </summary>
        public event BackendDelegate OnLoggedOut;

        /// <summary>
        /// Gets wether the player is logged in or not.
        /// </summary>
        public bool LoggedIn
        {
            get
            {
                // True from the moment the Player setter stores a player, which in
                // HandlePlayerLogin happens before the success handler is called.
                return Player != null;
            }
        }

        /// <summary>
        /// Gets the backend push notifications utility instance.
        /// </summary>
        public BackendPushNotifications PushNotifications { get; protected set; }

        /// <summary>
        /// Gets the backend store utility instance.
        /// </summary>
        public BackendStore Store { get; protected set; }

        /// <summary>
        /// Gets the backend boosters utility instance.
        /// </summary>
        public BackendBoosters Boosters { get; protected set; }

        /// <summary>
        /// Gets the backend facebook utility instance.
        /// </summary>
        public BackendFacebook Facebook { get; protected set; }

        /// <summary>
        /// Game settings. This setting must be synchronized in PlayFab.
        /// </summary>
        public GameSettings Settings { get; protected set; }

        /// <summary>
        /// Stored in PlayerPrefs as 1 or 0; the default of 1 means a fresh install with no stored
        /// value counts as enabled, so Login goes on to the clean-install path instead of reporting
        /// AutoLoginDisabled.
        /// </summary>
        public bool AutoLoginEnabled
        {
            get
            {
                return PlayerPrefs.GetInt("autoLoginEnabled", 1) == 1;
            }
            private set
            {
                PlayerPrefs.SetInt("autoLoginEnabled", value ? 1 : 0);
                // Saving immediately also flushes any PlayerPrefs writes made just before, which
                // SaveLoginCredentials and DisableAutoLogin depend on.
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Returns a new array each time; RunAutoLogin walks it in this order, so a stored Facebook
        /// token is tried before email and the anonymous custom id is the last resort. Google has
        /// no entry, so stored Google credentials are never replayed by RunAutoLogin.
        /// </summary>
        public BackendPlayer.LoginTypes[] AutoLoginTypes
        {
            get
            {
                return new BackendPlayer.LoginTypes[] { BackendPlayer.LoginTypes.Facebook, BackendPlayer.LoginTypes.EmailAddress, BackendPlayer.LoginTypes.Anonymous };
            }
        }

        /// <summary>
        /// Gets called when a player anonymous login is requested but the player doesn't have a previous account stored in this device.
        /// In this case a custom id should be returned so the player can create a new account.
        /// </summary>
        public event CustomIDDelegate CustomIDHandler;

        /// <summary>
        /// Reuses helper components already on this GameObject and adds any that are missing, so
        /// each helper exists once; Settings starts from the built-in defaults until
        /// HandlePlayerLogin loads title data.
        /// </summary>
        protected virtual void Awake()
        {
            PushNotifications = this.GetComponent<BackendPushNotifications>() ?? this.gameObject.AddComponent<BackendPushNotifications>();
            Boosters = this.GetComponent<BackendBoosters>() ?? this.gameObject.AddComponent<BackendBoosters>();
            Store = this.GetComponent<BackendStore>() ?? this.gameObject.AddComponent<BackendStore>();
            Facebook = this.GetComponent<BackendFacebook>() ?? this.gameObject.AddComponent<BackendFacebook>();
            Settings = new GameSettings();
        }

        /// <summary>
        /// Checks the application version with the PlayFab server ensure this app is allowed to play on PlayFab servers
        /// </summary>
        /// <param name="successHandler">Success handler.</param>
        /// <param name="errorHandler">Error handler.</param>
        public virtual void CheckAppVersion(BackendAppVersionResultDelegate successHandler, ErrorDelegate errorHandler = null)
        {
            // Asks the checkAppVersion cloud script whether this build may play; the answer
            // reaches successHandler as allowed true or false, while transport errors and script
            // errors other than a missing script go to errorHandler.
            var req = new ExecuteCloudScriptRequest();

            req.FunctionName = "checkAppVersion";
            // The version string is trimmed so stray whitespace in the build's version setting
            // does not reach the server.
            req.FunctionParameter = new Dictionary<string, string>()
            {
                { "appVersion", Application.version.Trim() }
            };

            PlayFabClientAPI.ExecuteCloudScript(req,
                (res) =>
                {
                    if (Debug.isDebugBuild)
                    {
                        Debug.Log(PlayFabSimpleJson.SerializeObject(res));
                    }

                    var backendError = GetErrorFromCloudScriptExecution(res);

                    if (backendError != null)
                    {
                        // A title without a checkAppVersion script yields a CloudScriptNotFound
                        // execution error, which is treated as permission to play rather than as a
                        // failure.
                        if (backendError.PlayFabScriptExecutionError != null &&
                            backendError.PlayFabScriptExecutionError.Error == "CloudScriptNotFound")
                        {
                            // Allowed, script not exists
                            var result = new CheckAppVersionResult() { allowed = true };

                            if (successHandler != null)
                            {
                                successHandler(result);
                            }
                        }
                        else
                        {
                            if (errorHandler != null)
                            {
                                errorHandler(backendError);
                            }
                        }
                    }
                    else
                    {
                        // FunctionResult is cast to JsonObject; a missing allowed key leaves the
                        // answer false, so the build is refused unless the script says otherwise.
                        var result = (JsonObject)res.FunctionResult;

                        bool allowed = false;

                        if (result.ContainsKey("allowed"))
                        {
                            // The value goes through its string form, so a JSON boolean true
                            // becomes "True" and parses, and a string "true" parses too; any other
                            // text makes bool.Parse throw inside this callback.
                            allowed = bool.Parse(result["allowed"].ToString());
                        }

                        var r = new CheckAppVersionResult() { allowed = allowed };

                        if (successHandler != null)
                        {
                            successHandler(r);
                        }
                    }
                },
                (err) =>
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


        public void SaveLoginCredentials(BackendPlayer.LoginTypes loginType, string credentials)
        {
            // One PlayerPrefs key per login type, built from the enum member name; for example
            // LoginTypes.Facebook is stored under Facebook_autoLoginCredentials. The value is an
            // opaque string: a custom id, an access token, or a small JSON object for email.
            PlayerPrefs.SetString(string.Format("{0}_autoLoginCredentials", loginType.ToString()), credentials);
            // Setting AutoLoginEnabled both re-enables Login after a Logout and calls
            // PlayerPrefs.Save, which persists the credential string written on the previous line.
            AutoLoginEnabled = true;

            if (Debug.isDebugBuild)
            {
                Debug.Log("[BACKEND] Saving credentials for : " + loginType.ToString());
            }
        }

        public bool CheckLoginCredentials(BackendPlayer.LoginTypes loginType)
        {
            // An absent key reads back as the empty string, so this is true only when a non-empty
            // value was saved for the type.
            return !string.IsNullOrEmpty(GetLoginCredentials(loginType));
        }

        public string GetLoginCredentials(BackendPlayer.LoginTypes loginType)
        {
            return PlayerPrefs.GetString(string.Format("{0}_autoLoginCredentials", loginType.ToString()), string.Empty);
        }

        /// <summary>
        /// Reads the email credentials JSON written by LoginWithEmailAddress or
        /// RegisterWithEmailAddress; both outputs start empty and stay empty when nothing is
        /// stored.
        /// </summary>
        public void GetLoginCredentialsEmailAddress(out string email, out string password)
        {
            email = string.Empty;
            password = string.Empty;
            string json = GetLoginCredentials(BackendPlayer.LoginTypes.EmailAddress);
            if (!string.IsNullOrEmpty(json))
            {
                try
                {
                    // Any parse or lookup failure is swallowed by the empty catch. Because email
                    // is read before password, a stored object holding only an email key leaves
                    // email filled and password empty, which is the shape the login and register
                    // methods in this class save.
                    var res = (JsonObject)PlayFabSimpleJson.DeserializeObject(json);
                    email = res["email"].ToString();
                    password = res["password"].ToString();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Clears the auto-login state; with deleteCredentials true the stored values for every
        /// LoginTypes member are removed, so no stored token or custom id survives a logout.
        /// </summary>
        private void DisableAutoLogin(bool deleteCredentials = true)
        {
            // Enum.GetValues covers all members of LoginTypes, including Google, which
            // AutoLoginTypes does not list.
            BackendPlayer.LoginTypes[] autoLogins = (BackendPlayer.LoginTypes[])Enum.GetValues(typeof(BackendPlayer.LoginTypes));
            if (deleteCredentials)
            {
                foreach (BackendPlayer.LoginTypes autoLogin in autoLogins)
                {
                    PlayerPrefs.DeleteKey(string.Format("{0}_autoLoginCredentials", autoLogin.ToString()));
                }
            }
            // The setter saves PlayerPrefs, which also commits the key deletions above.
            AutoLoginEnabled = false;
        }

        /// <summary>
        /// The local sign-out steps run inside the success callback of the push token clearing
        /// call, which also receives errorHandler; Facebook logout, disposing the player, deleting
        /// credentials and OnLoggedOut happen in that order.
        /// </summary>
        public virtual void Logout(BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
        {
            PushNotifications.ClearPushNotificationTokenRegistration(
                () =>
                {
                    if (Facebook != null)
                    {
                        Facebook.Logout();
                    }

                    // Setting null disposes the player and resets Facebook player data through the
                    // Player setter.
                    Player = null;

                    // Deletes every stored credential and turns auto login off, so Login
                    // afterwards reports AutoLoginDisabled until a later login saves credentials
                    // again.
                    DisableAutoLogin();

                    if (OnLoggedOut != null)
                    {
                        OnLoggedOut();
                    }

                    if (successHandler != null)
                    {
                        successHandler();
                    }

                }, errorHandler);
        }

        /// <summary>
        /// Returns false for the five account and parameter codes listed first and true for every
        /// other code, including a null error.
        /// </summary>
        public virtual bool CheckLoginErrorForPossibleRetry(BackendError err)
        {
            if (err == null)
            {
                return true;
            }

            switch ((PlayFabErrorCode)err.ErrorCode)
            {
                case PlayFabErrorCode.InvalidParams:
                case PlayFabErrorCode.AccountNotFound:
                case PlayFabErrorCode.AccountBanned:
                case PlayFabErrorCode.InvalidTitleId:
                case PlayFabErrorCode.AccountDeleted:
                    // For example an AccountBanned or AccountDeleted error returns false, so a
                    // caller using this check would stop retrying.
                    return false;
                case PlayFabErrorCode.TitleDeleted:
                case PlayFabErrorCode.InvalidFacebookToken:
                default:
                    // TitleDeleted and InvalidFacebookToken share the default branch, so they
                    // return true exactly like unlisted codes.
                    return true;
            }
        }

        /// <summary>
        /// Signs in with anonymous, FB or Email if this device had already signed in before with any of them.
        /// </summary>
        /// <param name="successHandler">Success handler.</param>
        /// <param name="errorHandler">Error handler.</param>
        public virtual void Login(BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
        {
            // Entry point for automatic sign-in: refuses when auto login is off, creates a fresh
            // anonymous account when nothing is stored, and otherwise replays stored credentials
            // through RunAutoLogin.
            if (!AutoLoginEnabled)
            {
                if (errorHandler != null)
                {
                    errorHandler(new BackendError("AutoLoginDisabled", "Auto login is disabled"));
                }

                return;
            }

            string cachedAnonymous = GetLoginCredentials(BackendPlayer.LoginTypes.Anonymous);
            // Clean install means no stored anonymous custom id, email JSON or Facebook token; a
            // stored Google value alone still counts as clean.
            if (string.IsNullOrEmpty(cachedAnonymous) && !CheckLoginCredentials(BackendPlayer.LoginTypes.EmailAddress) && !CheckLoginCredentials(BackendPlayer.LoginTypes.Facebook))
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("[BACKEND] Clean install");
                }
                // Forces a new anonymous account rather than logging in, since there is no stored
                // id to reuse.
                LoginAnonymousForceCreateAccount(successHandler, errorHandler);
            }
            else
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("[BACKEND] Auto login");
                }
                // Stops every coroutine on this component, including an earlier RunAutoLogin or
                // RunLoginAnonymousForceCreateAccount, so only one sequence drives Player; callers
                // of a stopped sequence receive no callback.
                StopAllCoroutines();
                StartCoroutine(RunAutoLogin(successHandler, errorHandler));
            }
        }

        /// <summary>
        /// Tries each type in AutoLoginTypes one after another, yielding a frame at a time until
        /// each asynchronous attempt calls back before moving on. It stops after the first step
        /// that leaves a player logged in and reports the outcome of the last attempt.
        /// </summary>
        private IEnumerator RunAutoLogin(BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
        {
            // Shared with the two callbacks below through closure capture; each step sets it true
            // and whichever callback fires clears it, which releases the while loop for that step.
            bool waiting = true;
            BackendError lastErr = null;

            BackendDelegate autoLoginSuccess = () =>
            {
                waiting = false;
                lastErr = null;
            };

            ErrorDelegate autoLoginFailed = (err) =>
            {
                waiting = false;
                lastErr = err;
            };

            BackendPlayer.LoginTypes[] autoLogins = AutoLoginTypes;

            // Example: Facebook fails, email fails, then anonymous succeeds; the anonymous success
            // resets lastErr to null, so the final check reports success. If all three fail,
            // lastErr holds the anonymous error.
            for (int i = 0; i < autoLogins.Length; i++)
            {
                // Checked before each step, so once any step logs in the rest are skipped; if a
                // player is already logged in when the coroutine starts, no step runs and success
                // is reported.
                if (LoggedIn)
                {
                    break;
                }
                else
                {
                    switch (autoLogins[i])
                    {
                        case BackendPlayer.LoginTypes.Anonymous:

                            waiting = true;
                            AutoLoginAnonymous(autoLoginSuccess, autoLoginFailed);
                            while (waiting) yield return null;

                            break;
                        case BackendPlayer.LoginTypes.EmailAddress:

                            waiting = true;
                            AutoLoginEmail(autoLoginSuccess, autoLoginFailed);

                            while (waiting) yield return null;

                            break;
                        case BackendPlayer.LoginTypes.Facebook:

                            waiting = true;
                            AutoLoginFacebook(autoLoginSuccess, autoLoginFailed);

                            while (waiting) yield return null;

                            break;
                    }
                }
            }

            // Success needs both a logged-in player and a null last error; any successful step
            // clears the error left by earlier failed steps.
            if (LoggedIn && lastErr == null)
            {
                // Success!
                if (successHandler != null)
                {
                    successHandler();
                }
            }
            else
            {
                // Failed!
                if (errorHandler != null)
                {
                    // Reached when no step left an error yet no player is logged in, for example
                    // when the type list is empty. Nothing is reported when errorHandler is null.
                    if (lastErr == null) lastErr = new BackendError("AutoLoginPlatformNotSupported", "Auto login failed, not platforms found to auto login");
                    errorHandler(lastErr);
                }
            }
        }

        /// <summary>
        /// Logs in with the stored custom id without creating an account; with nothing stored it
        /// fails at once with AutoLoginFailed so RunAutoLogin can move on.
        /// </summary>
        private void AutoLoginAnonymous(BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("[BACKEND] anonymous login");
            }

            string cachedAnonymous = GetLoginCredentials(BackendPlayer.LoginTypes.Anonymous);

            if (!string.IsNullOrEmpty(cachedAnonymous))
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("[BACKEND] Autologgin in: " + BackendPlayer.LoginTypes.Anonymous.ToString());
                }

                // createAccount false means an id unknown to PlayFab yields a login error instead
                // of a new empty account.
                LoginAnonymous(cachedAnonymous, false, successHandler, errorHandler);
            }
            else
            {
                if (errorHandler != null)
                {
                    // The error is raised synchronously, so RunAutoLogin finds waiting already
                    // false and moves to the next type without yielding a frame.
                    errorHandler(new BackendError(BackendError.CustomErrors.AutoLoginFailed, "Auto login failed"));
                }
            }
        }

        /// <summary>
        /// When the SDK already has a session the stored token is replayed; otherwise the player
        /// goes through an interactive Facebook login and the token from that login is used
        /// instead.
        /// </summary>
        private void AutoLoginFacebook(BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("[BACKEND] facebook login");
            }

            string token = GetLoginCredentials(BackendPlayer.LoginTypes.Facebook);

            if (!string.IsNullOrEmpty(token))
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("[BACKEND] Autologgin in: " + BackendPlayer.LoginTypes.Facebook.ToString());
                }

                // The SDK must be initialized before IsLoggedIn or token calls; an initialization
                // failure goes straight to errorHandler.
                Facebook.CheckInitialized(() =>
                {
                    if (Facebook.IsLoggedIn)
                    {
                        // If PlayFab rejects the stored token, the current token is refreshed,
                        // saved, and used for a single retry; a refresh failure goes to
                        // errorHandler.
                        LoginWithFacebook(token, false, () =>
                        {
                            // On success the token is refreshed and the new one saved, but
                            // successHandler runs right after starting the refresh rather than
                            // inside its callback, and the refresh is given no error handler.
                            Facebook.RefreshCurrentToken((newAccessToken) =>
                            {
                                // Save new token
                                SaveLoginCredentials(BackendPlayer.LoginTypes.Facebook, newAccessToken);
                            }, null);

                            if (successHandler != null)
                            {
                                successHandler();
                            }
                        },
                            (err) =>
                            {
                                // Login failed, maybe the token expired? try to refresh it.
                                Facebook.RefreshCurrentToken((newAccessToken) =>
                                {
                                    // Save new token
                                    SaveLoginCredentials(BackendPlayer.LoginTypes.Facebook, newAccessToken);

                                    // Retry login
                                    LoginWithFacebook(newAccessToken, false, successHandler, errorHandler);
                                },
                                errorHandler);
                            });
                    }
                    else
                    {
                        // Without an SDK session, an interactive Facebook login supplies a fresh
                        // token; LoginWithFacebook saves it as the new Facebook credential on
                        // success.
                        Facebook.Login((loginResult) =>
                        {
                            LoginWithFacebook(loginResult.AccessToken, false, successHandler, errorHandler);
                        },
                        (err) =>
                        {
                            if (errorHandler != null)
                            {
                                errorHandler(err);
                            }
                        });
                    }
                }, errorHandler);
            }
            else
            {
                if (errorHandler != null)
                {
                    // The error is raised synchronously, so RunAutoLogin finds waiting already
                    // false and goes on to the next type in the same frame.
                    errorHandler(new BackendError(BackendError.CustomErrors.AutoLoginFailed, "Auto login failed"));
                }
            }
        }

        /// <summary>
        /// Replays the stored email and password through LoginWithEmailAddress; an empty password
        /// ends this step with AutoLoginFailed.
        /// </summary>
        private void AutoLoginEmail(BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("[BACKEND] email login");
            }

            string email, password;

            GetLoginCredentialsEmailAddress(out email, out password);

            // credentials saved without a password log in with this device's custom id instead
            if (!string.IsNullOrEmpty(password))
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("[BACKEND] Autologgin in: " + BackendPlayer.LoginTypes.EmailAddress.ToString());
                }

                LoginWithEmailAddress(email, password, successHandler, errorHandler);
            }
            else
            {
                // The login and register methods in this class store only the email, so
                // credentials saved by them end here; RunAutoLogin then falls through to the
                // anonymous step, which uses the custom id LoginWithEmailAddress linked and saved.
                if (errorHandler != null)
                {
                    errorHandler(new BackendError(BackendError.CustomErrors.AutoLoginFailed, "Auto login failed"));
                }
            }
        }

        /// <summary>
        /// Handler login, this function is called before success or error handlers are called.
        /// </summary>
        /// <param name="successHandler">Success handler.</param>
        /// <param name="errorHandler">Error handler.</param>
        protected virtual void HandlePlayerLogin(BackendPlayer player, LoginResult loginResult, BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
        {
            // TitleData must hold a Boosters entry, since the dictionary indexer throws on a
            // missing key; Boosters, Settings and Store are initialized before Player is assigned
            // so OnLoggedIn listeners see title data already loaded.
            Boosters.Initialize((JsonObject)PlayFabSimpleJson.DeserializeObject(loginResult.InfoResultPayload.TitleData["Boosters"]));
            Settings.Initialize(loginResult.InfoResultPayload.TitleData);
            Store.Initialize();

            // From here LoggedIn is true, even if the matches request below later forwards an
            // error to errorHandler.
            Player = player;
            // IsPremium is reset and then set true only if the inventory holds an item with id
            // l2_inapp_removeads; several copies give the same result as one.
            Player.IsPremium.Value = false;

            foreach (var item in loginResult.InfoResultPayload.UserInventory)
            {
                if (item.ItemId == "l2_inapp_removeads")
                {
                    Player.IsPremium.Value = true;
                }
            }

            // An account with a linked custom id has it saved as the anonymous credential, so a
            // later auto login can fall back to it even after a Facebook or email login.
            if (loginResult.InfoResultPayload.AccountInfo.CustomIdInfo != null)
            {
                SaveLoginCredentials(BackendPlayer.LoginTypes.Anonymous, loginResult.InfoResultPayload.AccountInfo.CustomIdInfo.CustomId);
            }

            // The success handler waits for the matches request; errors other than PlayerNotFound
            // and AppVersionCheckFailed are treated as success so a matches failure does not block
            // login.
            player.GetMatches(() =>
            {
                if (successHandler != null)
                {
                    successHandler();
                }
            },
            (err) =>
            {
                // For example a generic service error here still calls successHandler, whereas
                // AppVersionCheckFailed is forwarded to errorHandler with Player already set.
                if (err.ErrorCode != (int)PlayFabErrorCode.PlayerNotFound && err.ErrorCode != (int)BackendError.CustomErrors.AppVersionCheckFailed)
                {
                    // Allow and continue
                    if (successHandler != null)
                    {
                        successHandler();
                    }
                }
                else
                {
                    // Forward the error
                    if (errorHandler != null)
                    {
                        errorHandler(err);
                    }
                }
            });
        }

        /// <summary>
        /// Logins to the backend with anonymous id.
        /// </summary>
        /// <param name="customId">Pass in null to get this device's custom id generated by CustomIDDelegate.</param>
        /// <param name="createAccount">If set to <c>true</c> create account.</param>
        /// <param name="successHandler">Success handler.</param>
        /// <param name="errorHandler">Error handler.</param>
        public virtual void LoginAnonymous(string customId = null, bool createAccount = true, BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
        {
            // Clears the current player before the request, disposing it through the setter.
            Player = null;

            Action<LoginResult> success = (result) =>
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("[BACKEND] LoginAnonymous: " + PlayFabSimpleJson.SerializeObject(result));
                }
                BackendPlayer player = new BackendPlayer(result, BackendPlayer.LoginTypes.Anonymous);
                HandlePlayerLogin(player, result, successHandler, errorHandler);
                // customId is the captured local, which the request initializer below overwrote
                // with the resolved id, so a null argument still saves the generated id rather
                // than null. HandlePlayerLogin may already have saved the same value from
                // CustomIdInfo.
                SaveLoginCredentials(player.LoginType, customId);
            };

            Action<PlayFabError> error = (err) =>
            {
                Player = null;

                if (errorHandler != null)
                {
                    errorHandler(new BackendError(err));
                }
            };


            // The assignment inside the initializer resolves a null or empty id through
            // GetCustomID and writes it back into the captured customId before the request is
            // sent; the success callback reads that resolved value.
            PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest()
            {
                CustomId = customId = GetCustomID(customId),
                CreateAccount = createAccount,
                InfoRequestParameters = GetLoginInfoRequestParams()
            }, success, error, null);

        }

        /// <summary>
        /// Forces the creation a new anonymous player account or retry logging in if one is already registered in this device.
        /// </summary>
        /// <param name="successHandler">Success handler.</param>
        /// <param name="errorHandler">Error handler.</param>
        public virtual void LoginAnonymousForceCreateAccount(BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
        {
            // Runs as a coroutine on this component, so Login's StopAllCoroutines can cut it
            // short.
            StartCoroutine(RunLoginAnonymousForceCreateAccount(successHandler, errorHandler));
        }


        /// <summary>
        /// Logs in with a generated custom id and account creation on; a result that is not newly
        /// created means the id already belonged to an account, so another id is tried after a
        /// 2-second wait, for up to three attempts in total.
        /// </summary>
        private IEnumerator RunLoginAnonymousForceCreateAccount(BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
        {
            bool waiting;

            int tries = 0;

            while (true)
            {
                // Without a CustomIDHandler each pass gets a new random 64-character id; with one
                // set, each pass uses whatever it returns.
                string cID = GetCustomID(null);

                waiting = true;

                bool success = false;
                bool failed = false;

                // Register in PlayFab
                PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest()
                {
                    CustomId = cID,
                    CreateAccount = true,
                    InfoRequestParameters = GetLoginInfoRequestParams()
                }, (result) =>
                {
                    // A new account is logged in a second time through LoginAnonymous, which
                    // builds the BackendPlayer and runs HandlePlayerLogin; the first request only
                    // established that the id was unused.
                    if (result.NewlyCreated)
                    {
                        LoginAnonymous(cID, false, () =>
                        {
                            // NewlyCreated is set after HandlePlayerLogin has assigned Player, so
                            // OnLoggedIn listeners run before it is true.
                            Player.NewlyCreated = true;
                            success = true;
                            waiting = false;

                            if (successHandler != null)
                            {
                                successHandler();
                            }
                        },
                        (err) =>
                        {
                            failed = true;
                            waiting = false;

                            if (errorHandler != null)
                            {
                                errorHandler(err);
                            }
                        });
                    }
                    else
                    {
                        // An existing account is not adopted; the counter goes up and the loop
                        // tries again.
                        waiting = false;
                        tries++;
                    }
                },
                (err) =>
                {
                    // A transport or service error ends the loop at once without another attempt.
                    if (errorHandler != null)
                    {
                        errorHandler(new BackendError(err));
                    }

                    failed = true;
                    waiting = false;
                });

                while (waiting)
                {
                    yield return null;
                }

                // Example: three passes each return an existing account; tries reaches 1, 2 and 3,
                // with 2-second waits after the first two, and the third pass reports
                // LoginAnonymousFailed.
                if (failed || success)
                {
                    yield break;
                }
                else
                {
                    if (tries >= 3)
                    {
                        // Fail, don't try to create another account
                        if (errorHandler != null)
                        {
                            errorHandler(new BackendError(BackendError.CustomErrors.LoginAnonymousFailed, string.Empty));
                        }

                        yield break;
                    }

                    const float TIME_BETWEEN_RETRIES = 2f;
                    // Spaces the next attempt 2 seconds after the previous one.
                    yield return new WaitForSeconds(TIME_BETWEEN_RETRIES);
                }
            }
        }

        /// <summary>
        /// Loggins to the backend with facebook.
        /// </summary>
        /// <param name="createAccount">If set to <c>true</c> create account.</param>
        /// <param name="successHandler">Success handler.</param>
        /// <param name="errorHandler">Error handler.</param>
        public virtual void LoginWithFacebook(bool createAccount = false, BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
        {
            // Gets a token from an interactive Facebook login and passes it to the token overload;
            // a Facebook login failure goes to errorHandler.
            Facebook.Login((result) =>
            {
                LoginWithFacebook(result.AccessToken, createAccount, successHandler, errorHandler);
            }, errorHandler);
        }

        /// <summary>
        /// Loggins to the backend with facebook.
        /// </summary>
        /// <param name="facebookAccessToken">Facebook access token to create the account with</param>
        /// <param name="createAccount">If set to <c>true</c> create account.</param>
        /// <param name="successHandler">Success handler.</param>
        /// <param name="errorHandler">Error handler.</param>
        public virtual void LoginWithFacebook(string facebookAccessToken, bool createAccount = false, BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
        {
            // Clears the current player first, so a failed request leaves the backend logged out.
            Player = null;

            Action<LoginResult> success = (result) =>
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("[BACKEND] LoginWithFacebook: " + PlayFabSimpleJson.SerializeObject(result));
                }
                BackendPlayer player = new BackendPlayer(result, BackendPlayer.LoginTypes.Facebook);

                // Update profile pic
                if (!string.IsNullOrEmpty(player.LinkedFacebookID))
                {
                    // The profile picture URL is derived from the linked Facebook id and written
                    // to user data before HandlePlayerLogin runs.
                    player.UpdateUserData(new BackendPlayer.UpdateUserDataParameters()
                    {
                        FacebookPictureURL = BackendFacebook.FacebookIDToPictureURL(player.LinkedFacebookID)
                    });
                }
                // Saved before HandlePlayerLogin, so the token stays stored even if the matches
                // step forwards an error.
                SaveLoginCredentials(player.LoginType, facebookAccessToken);

                // Until the player's Letrz1InventoryClaimedFacebook flag is set, a successful
                // login also calls FacebookUtility.ClaimLetrz1Inventory; successHandler waits for
                // that call and runs whatever its claimed result.
                if (!player.Letrz1InventoryClaimedFacebook)
                {
                    HandlePlayerLogin(player, result, () =>
                    {
                        FacebookUtility.ClaimLetrz1Inventory(player.LinkedFacebookID, (claimed) =>
                        {
                            if (successHandler != null)
                            {
                                successHandler();
                            }
                        }, true);
                    }, errorHandler);
                }
                else
                {
                    HandlePlayerLogin(player, result, successHandler, errorHandler);
                }
            };

            Action<PlayFabError> error = (err) =>
            {
                if (Debug.isDebugBuild)
                {
                    Debug.LogError("[BACKEND] LoginWithFacebook: " + PlayFabSimpleJson.SerializeObject(err));
                }
                Player = null;
                if (errorHandler != null)
                {
                    errorHandler(new BackendError(err));
                }
            };


            // HandlePlayerLogin reads the account info, title data and inventory requested by
            // GetLoginInfoRequestParams.
            PlayFabClientAPI.LoginWithFacebook(new LoginWithFacebookRequest()
            {
                AccessToken = facebookAccessToken,
                CreateAccount = createAccount,
                InfoRequestParameters = GetLoginInfoRequestParams()
            }, success, error);

        }

        /// <summary>
        /// Loggins to the backend with google account token.
        /// </summary>
        /// <param name="googleAccountAccessToken">Google account access token.</param>
        /// <param name="createAccount">If set to <c>true</c> create account.</param>
        /// <param name="successHandler">Success handler.</param>
        /// <param name="errorHandler">Error handler.</param>
        public virtual void LoginWithGoogle(string googleAccountAccessToken, bool createAccount = false, BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
        {
            // Same flow as the Facebook token login, without the picture update or inventory
            // claim.
            Player = null;

            Action<LoginResult> success = (result) =>
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("[BACKEND] LoginWithGoogleAccount: " + PlayFabSimpleJson.SerializeObject(result));
                }
                BackendPlayer player = new BackendPlayer(result, BackendPlayer.LoginTypes.Google);

                HandlePlayerLogin(player, result, successHandler, errorHandler);
                SaveLoginCredentials(player.LoginType, googleAccountAccessToken);
            };

            Action<PlayFabError> error = (err) =>
            {
                Player = null;
                if (errorHandler != null)
                {
                    errorHandler(new BackendError(err));
                }
            };


            // The value passed as googleAccountAccessToken is sent as ServerAuthCode and, after
            // HandlePlayerLogin is started, stored as the Google credential, which RunAutoLogin
            // has no step for.
            PlayFabClientAPI.LoginWithGoogleAccount(new LoginWithGoogleAccountRequest()
            {
                ServerAuthCode = googleAccountAccessToken,
                CreateAccount = createAccount,
                InfoRequestParameters = GetLoginInfoRequestParams()
            }, success, error);

        }

        /// <summary>
        /// Loggins to the backend with email and password.
        /// </summary>
        /// <param name="email">Email.</param>
        /// <param name="password">Password.</param>
        /// <param name="successHandler">Success handler.</param>
        /// <param name="errorHandler">Error handler.</param>
        public virtual void LoginWithEmailAddress(string email, string password, BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
        {
            // Clears the current player first, so a failed request leaves the backend logged out.
            Player = null;

            Action<LoginResult> success = (result) =>
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("[BACKEND] LoginWithEmailAddress: " + PlayFabSimpleJson.SerializeObject(result));
                }

                BackendPlayer player = new BackendPlayer(result, BackendPlayer.LoginTypes.EmailAddress);

                    // logged in; the password is not kept: this device logs in again with its custom id
                    Dictionary<string,string> loginInfoSave = new Dictionary<string,string>();
                    // Only the email goes into the stored JSON, as an object with a single email
                    // key, which GetLoginCredentialsEmailAddress reads back.
                    loginInfoSave.Add("email", email);
                    SaveLoginCredentials(player.LoginType, PlayFabSimpleJson.SerializeObject(loginInfoSave));
                    // An account without a linked custom id gets one generated and linked here;
                    // once the link succeeds it is saved as the anonymous credential, giving this
                    // device a way back in without the password.
                    if (result.InfoResultPayload.AccountInfo.CustomIdInfo == null)
                    {
                        string customId = GetCustomID(null);
                        player.LinkCustomID(customId, false, () => SaveLoginCredentials(BackendPlayer.LoginTypes.Anonymous, customId));
                    }

                    // Until Letrz1InventoryClaimedEmail is set, successHandler waits for
                    // EmailUtility.ClaimLetrz1Inventory after HandlePlayerLogin succeeds and runs
                    // whatever its claimed result.
                    if (!player.Letrz1InventoryClaimedEmail)
                    {
                        HandlePlayerLogin(player, result, () =>
                        {
                            EmailUtility.ClaimLetrz1Inventory(email, (claimed) =>
                            {
                                if (successHandler != null)
                                {
                                    successHandler();
                                }
                            }, true);
                        }, errorHandler);
                    }
                    else
                    {
                        HandlePlayerLogin(player, result, successHandler, errorHandler);
                    }
            };

            Action<PlayFabError> error = (err) =>
            {
                if (Debug.isDebugBuild)
                {
                    Debug.LogError("[BACKEND] LoginWithEmailAddress: " + PlayFabSimpleJson.SerializeObject(err));
                }
                Player = null;
                if (errorHandler != null)
                {
                    errorHandler(new BackendError(err));
                }
            };


            // No CreateAccount flag is sent, so this only signs in to an existing account;
            // RegisterWithEmailAddress covers new ones.
            PlayFabClientAPI.LoginWithEmailAddress(new LoginWithEmailAddressRequest()
            {
                Email = email,
                Password = password,
                InfoRequestParameters = GetLoginInfoRequestParams()
            }, success, error);
        }

        /// <summary>
        /// Registers a new account with email and password.
        /// </summary>
        /// <param name="email">Email.</param>
        /// <param name="password">Password.</param>
        /// <param name="successHandler">Success handler.</param>
        /// <param name="errorHandler">Error handler.</param>
        public virtual void RegisterWithEmailAddress(string email, string password, BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
        {
            // Registers the account, stores the email JSON and then logs in with the same email
            // and password, so the caller's handlers see the login outcome rather than the
            // registration result.
            Action<RegisterPlayFabUserResult> success = (result) =>
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("[BACKEND] RegisterWithEmailAddress: " + PlayFabSimpleJson.SerializeObject(result));
                }

                Dictionary<string, string> loginInfoSave = new Dictionary<string, string>();
                loginInfoSave.Add("email", email);
                // LoginWithEmailAddress writes the same value again on success; this copy remains
                // even if that login fails.
                SaveLoginCredentials(BackendPlayer.LoginTypes.EmailAddress, PlayFabSimpleJson.SerializeObject(loginInfoSave));
                LoginWithEmailAddress(email, password, successHandler, errorHandler);
            };

            Action<PlayFabError> error = (err) =>
            {
                if (Debug.isDebugBuild)
                {
                    Debug.LogError("[BACKEND] RegisterWithEmailAddress: " + PlayFabSimpleJson.SerializeObject(err));
                }
                Player = null;
                if (errorHandler != null)
                {
                    errorHandler(new BackendError(err));
                }
            };


            // RequireBothUsernameAndEmail false lets the account be registered with an email and
            // no username.
            PlayFabClientAPI.RegisterPlayFabUser(new RegisterPlayFabUserRequest()
            {
                Email = email,
                Password = password,
                RequireBothUsernameAndEmail = false,
            }, success, error);
        }

        /// <summary>
        /// Gets the login info request parameters.
        /// </summary>
        /// <returns>The login info request parameters.</returns>
        private static GetPlayerCombinedInfoRequestParams GetLoginInfoRequestParams()
        {
            // HandlePlayerLogin reads TitleData, UserInventory and AccountInfo from the payload
            // these flags request, and GameSettings is built from the same TitleData.
            return new GetPlayerCombinedInfoRequestParams()
            {
                GetUserAccountInfo = true,
                GetUserData = true,
                GetUserReadOnlyData = true,
                GetUserVirtualCurrency = true,
                GetTitleData = true,
                GetUserInventory = true,
                GetPlayerStatistics = true
            };

        }

        /// <summary>
        /// Gets user's information.
        /// </summary>
        /// <param name="id">User playerid to retrieve from PlayFab Backend.</param>
        /// <param name="successHandler">Success handler</param>
        /// <param name="errorHandler">Error handler</param>
        /// <param name="retrieveFromCache">True will force retrieve from cache. false will force retrieve from PlayFab servers. retrieveFromCache</param>
        public virtual void GetUserData(string id, BackendUserDataDelegate successHandler, ErrorDelegate errorHandler = null, bool retrieveFromCache = true)
        {
            // A cache hit calls successHandler synchronously, before this method returns, and
            // skips the network request.
            if (retrieveFromCache)
            {
                var userDataCache = BackendUserData.RetrieveFromCache(id);
                if (userDataCache != null)
                {
                    if (successHandler != null)
                    {
                        successHandler(userDataCache);
                    }
                    return;
                }
            }

            Action<GetPlayerCombinedInfoResult> success = (res) =>
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("[BACKEND] GetUserData: " + PlayFabSimpleJson.SerializeObject(res));
                }


                // The fresh data is built from the payload; only account info, user data and
                // statistics are requested below.
                var userData = new BackendUserData(res.InfoResultPayload);

                // With retrieveFromCache false an entry may already exist; the new values are
                // copied into that instance and it is returned, so code already holding it sees
                // the update.
                var cachedUserData = BackendUserData.RetrieveFromCache(id);
                if (cachedUserData != null)
                {
                    userData.CopyTo(cachedUserData);
                    userData = cachedUserData;
                }
                else
                {
                    // The first fetch for a player is added to the cache for later calls.
                    BackendUserData.AddToCache(userData);
                }


                if (successHandler != null)
                {
                    successHandler(userData);
                }
            };

            Action<PlayFabError> error = (err) =>
            {
                if (errorHandler != null)
                {
                    errorHandler(new BackendError(err));
                }
            };


            // Requests only account info, user data and statistics for the given PlayFab id.
            var request = new GetPlayerCombinedInfoRequest();

            request.PlayFabId = id;

            request.InfoRequestParameters = new GetPlayerCombinedInfoRequestParams();

            request.InfoRequestParameters.GetUserAccountInfo = true;
            request.InfoRequestParameters.GetUserData = true;
            request.InfoRequestParameters.GetPlayerStatistics = true;

            PlayFabClientAPI.GetPlayerCombinedInfo(request, success, error);
        }

        /// <summary>
        /// Gets multiple user's information on one call.
        /// </summary>
        /// <param name="ids">User playerids to retrieve from PlayFab Backend.</param>
        /// <param name="successHandler">Success handler</param>
        /// <param name="errorHandler">Error handler</param>
        /// <param name="skipUsersWithErrors">True will skip users that failed to load instead of reporting the error.</param>
        public virtual void GetUsersData(string[] ids, BackendUsersDataDelegate successHandler, ErrorDelegate errorHandler = null, bool skipUsersWithErrors = false)
        {
            // Loads several players by calling GetUserData for each id and collects the results in
            // list; the list follows completion order, not the order of ids.
            var list = new List<BackendUserData>();

            int loadedPlayers = 0;

            Action onUserLoaded = () =>
            {
                loadedPlayers++;
                // Example: with three ids where one reports AccountNotFound, the counter reaches 3
                // after the two loaded players and the skip, and successHandler gets an array of
                // 2.
                if (loadedPlayers >= ids.Length)
                {
                    if (successHandler != null)
                    {
                        successHandler(list.ToArray());
                    }

                    // Cleared after the call so success fires at most once.
                    successHandler = null;
                }
            };

            // An empty array skips the loop; the single onUserLoaded call makes the counter 1,
            // which is at least 0, so successHandler gets an empty array.
            if (ids.Length > 0)
            {
                for (int i = 0; i < ids.Length; i++)
                {
                    // Cached players complete synchronously inside this loop, so when every id is
                    // cached successHandler runs before GetUsersData returns.
                    GetUserData(ids[i], (data) =>
                    {
                        list.Add(data);
                        onUserLoaded();
                    }, (err) =>
                    {
                        // AccountNotFound is skipped even when skipUsersWithErrors is false; a
                        // skipped id counts toward completion without adding data.
                        if (skipUsersWithErrors || err.ErrorCode == (int)PlayFabErrorCode.AccountNotFound)
                        {
                            onUserLoaded();
                        }
                        else
                        {
                            // The handler is taken and nulled so only the first unskipped error is
                            // reported; since that id never counts as loaded, successHandler is
                            // not called afterwards.
                            var eh = errorHandler;
                            errorHandler = null;
                            if (eh != null)
                            {
                                eh(err);
                            }
                        }
                    });
                }
            }
            else
            {
                onUserLoaded();
            }
        }

        /// <summary>
        /// Gets the player I ds from facebook I ds.
        /// </summary>
        /// <param name="facebookIds">Facebook IDs.</param>
        /// <param name="successHandler">Success handler.</param>
        /// <param name="errorHandler">Error handler.</param>
        public void GetPlayerIDsFromFacebookIDs(string[] facebookIds, PlayerIDsFromExternalSourceDelegate successHandler, ErrorDelegate errorHandler = null)
        {
            // Copies the array into a list for the list overload.
            GetPlayerIDsFromFacebookIDs(new List<string>(facebookIds), successHandler, errorHandler);
        }

        /// <summary>
        /// Gets the player I ds from facebook I ds.
        /// </summary>
        /// <param name="facebookIds">Facebook IDs.</param>
        /// <param name="successHandler">Success handler.</param>
        /// <param name="errorHandler">Error handler.</param>
        public virtual void GetPlayerIDsFromFacebookIDs(List<string> facebookIds, PlayerIDsFromExternalSourceDelegate successHandler, ErrorDelegate errorHandler = null)
        {
            // An empty list answers immediately with two empty arrays, without a request.
            if (facebookIds.Count == 0)
            {
                if (successHandler != null)
                {
                    successHandler(new string[0], new string[0]);
                }

                return;
            }

            PlayFabClientAPI.GetPlayFabIDsFromFacebookIDs(new GetPlayFabIDsFromFacebookIDsRequest()
            {
                FacebookIDs = facebookIds
            },
            (result) =>
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log(PlayFabSimpleJson.SerializeObject(result));
                }

                if (successHandler != null)
                {
                    var filteredExternalIDs = new List<string>();
                    var filteredPlayerIDs = new List<string>();

                    // Entries with no PlayFab id are dropped and both arrays grow together, so
                    // index i of one matches index i of the other. Example: three Facebook ids of
                    // which two have accounts give two arrays of length 2.
                    foreach (var item in result.Data)
                    {
                        if (!string.IsNullOrEmpty(item.PlayFabId))
                        {
                            filteredExternalIDs.Add(item.FacebookId);
                            filteredPlayerIDs.Add(item.PlayFabId);
                        }
                    }

                    successHandler(filteredExternalIDs.ToArray(), filteredPlayerIDs.ToArray());
                }
            },
            (error) =>
            {
                // Logged whether or not this is a debug build, unlike the other log calls here.
                Debug.LogError(PlayFabSimpleJson.SerializeObject(error));
                if (errorHandler != null)
                {
                    errorHandler(new BackendError(error));
                }
            });
        }

        /// <summary>
        /// Gets the player I ds from google I ds.
        /// </summary>
        /// <param name="googlePlusIds">Google plus identifiers.</param>
        /// <param name="successHandler">Success handler.</param>
        /// <param name="errorHandler">Error handler.</param>
        public void GetPlayerIDsFromGoogleIDs(string[] googlePlusIds, PlayerIDsFromExternalSourceDelegate successHandler, ErrorDelegate errorHandler = null)
        {
            // Copies the array into a list for the list overload.
            GetPlayerIDsFromGoogleIDs(new List<string>(googlePlusIds), successHandler, errorHandler);
        }

        /// <summary>
        /// Gets the player I ds from google I ds.
        /// </summary>
        /// <param name="googlePlusIds">Google plus identifiers.</param>
        /// <param name="successHandler">Success handler.</param>
        /// <param name="errorHandler">Error handler.</param>
        public virtual void GetPlayerIDsFromGoogleIDs(List<string> googlePlusIds, PlayerIDsFromExternalSourceDelegate successHandler, ErrorDelegate errorHandler = null)
        {
            // An empty list answers immediately with two empty arrays, without a request.
            if (googlePlusIds.Count == 0)
            {
                if (successHandler != null)
                {
                    successHandler(new string[0], new string[0]);
                }

                return;
            }

            PlayFabClientAPI.GetPlayFabIDsFromGoogleIDs(new GetPlayFabIDsFromGoogleIDsRequest()
            {
                GoogleIDs = googlePlusIds
            },
            (result) =>
            {
                if (successHandler != null)
                {
                    var externalIDs = new List<string>();
                    var playerIDs = new List<string>();

                    // Same filtering as the Facebook variant: unmatched Google ids are dropped and
                    // the two arrays stay aligned by index.
                    foreach (var item in result.Data)
                    {
                        if (!string.IsNullOrEmpty(item.PlayFabId))
                        {
                            externalIDs.Add(item.GoogleId);
                            playerIDs.Add(item.PlayFabId);
                        }
                    }

                    successHandler(externalIDs.ToArray(), playerIDs.ToArray());
                }
            },
            (error) =>
            {
                if (errorHandler != null)
                {
                    errorHandler(new BackendError(error));
                }
            });
        }

        /// <summary>
        /// Gets this device's custom id.
        /// </summary>
        /// <returns>The custom ID.</returns>
        /// <param name="customId">Used to determine if a custom id was specified.</param>
        public virtual string GetCustomID(string customId)
        {
            // A non-empty argument is returned unchanged; null or empty asks CustomIDHandler, or
            // creates a random id when no handler is subscribed.
            if (string.IsNullOrEmpty(customId))
            {
                if (CustomIDHandler != null)
                {
                    // With several subscribers, invoking the event returns the value of the last
                    // handler invoked.
                    customId = CustomIDHandler();
                }
                else
                {
                    customId = CreateUniqueID();
                }
            }

            return customId;
        }

        /// <summary>
        /// Creates an unique identifier of 64 chars.
        /// </summary>
        /// <returns>The unique I.</returns>
        private static string CreateUniqueID()
        {
            // 26 letters and 10 digits give 36 characters to choose from.
            const string allChars = "abcdefghijklmnopqrstuvwxyz" + "0123456789";

            string customId = string.Empty;

            int customIdLength = 64;

            byte[] randomBytes = new byte[customIdLength];
            // The 64 bytes come from the cryptographic random generator, one byte per output
            // character.
            using (var rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(randomBytes);
            }

            for (int i = 0; i < customIdLength; i++)
            {
                // Each byte picks a character by its remainder modulo 36; for example byte 40
                // gives index 4, the letter e, and byte 200 gives index 20, the letter u.
                customId += allChars[randomBytes[i] % allChars.Length];
            }

            return customId;
        }

        /// <summary>
        /// Gets the error from cloud script execution.
        /// </summary>
        /// <returns>The error from cloud script execution or null if no log execution error was found.</returns>
        /// <param name="res">Res.</param>
        public static BackendError GetErrorFromCloudScriptExecution(ExecuteCloudScriptResult res)
        {
            // FunctionResult must be null or a JsonObject, since the cast throws on any other
            // type.
            var result = (JsonObject)res.FunctionResult;

            // An execution error on the result takes precedence over an Error object returned by
            // the script.
            if (res.Error != null ||
               (result != null && result.ContainsKey("Error")))
            {
                if (res.Error != null)
                {
                    return new BackendError(res.Error);
                }
                else
                {
                    // A script-returned error is an object whose Error and Message values are
                    // passed to BackendError; both keys must be present.
                    var error = (JsonObject)result["Error"];
                    return new BackendError(error["Error"].ToString(), error["Message"].ToString());
                }
            }

            return null;
        }

        /// <summary>
        /// Converts milliseconds since the Unix epoch; for example 86,400,000 adds exactly one day.
        /// The result's Kind is unspecified.
        /// </summary>
        public static System.DateTime UnixTimeStampToDateTime(double unixTimeStamp)
        {
            // Unix timestamp is milliseconds past epoch
            System.DateTime dtDateTime = new System.DateTime(1970,1,1,0,0,0,0);
            dtDateTime = dtDateTime.AddMilliseconds(unixTimeStamp);
            return dtDateTime;
        }

        /// <summary>
        /// Logs PlayFab cloud script result logs to console using the Debug class.
        /// </summary>
        /// <param name="logs">Logs.</param>
        public static void LogResultLogs(List<LogStatement> logs)
        {
            // Prints nothing in release builds or for a null list.
            if (Debug.isDebugBuild
                && logs != null)
            {
                foreach (var item in logs)
                {
                    Debug.LogFormat("\t[{0}] {1}", item.Level.ToString(), item.Message);
                }
            }
        }

        /// <summary>
        /// Gets called when an error occurs with Backend services
        /// </summary>
        public delegate void ErrorDelegate(BackendError error);

        /// <summary>
        /// Gets called when the info of a user is requested.
        /// </summary>
        public delegate void BackendUserDataDelegate(BackendUserData userData);

        /// <summary>
        /// Gets called when the info of a batch of users is requested.
        /// </summary>
        public delegate void BackendUsersDataDelegate(BackendUserData[] usersData);

        /// <summary>
        /// Gets called when an request is completed and just needs to notify the event.
        /// </summary>
        public delegate void BackendDelegate();

        /// <summary>
        /// Gets called when a player anonymous login is requested but the player doesn't have a previous account stored in this device.
        /// </summary>
        public delegate string CustomIDDelegate();

        /// <summary>
        /// Gets called when player PlayerIds are requested by external IDs. Only external ids for a player exists are returned.
        /// </summary>
        public delegate void PlayerIDsFromExternalSourceDelegate(string[] externalIds, string[] playerIds);

        /// <summary>
        /// Carries CheckAppVersion's answer; allowed is true when the script approves or when the
        /// title has no checkAppVersion script.
        /// </summary>
        public class CheckAppVersionResult
        {
            public bool allowed;
        }

        /// <summary>
        /// Gets called with the result of the app version check.
        /// </summary>
        public delegate void BackendAppVersionResultDelegate(CheckAppVersionResult result);


/// <summary>
/// Game settings.
/// </summary>
[Serializable]
		public class GameSettings
		{
			public PlayerSettings Player;

			public AdsSettings Ads;

			public MultiplayerMatchSettings MultiplayerMatch;

			public BlitzSingleplayerSettings BlitzSingleplayer;

			/// <summary>
			/// The parameterless constructor fills defaults used until title data arrives;
			/// LEVELS_EXPERIENCE starts as an empty array rather than null, while the match coin
			/// fields and the link coin rewards stay 0.
			/// </summary>
			public GameSettings()
			{
				Player = new PlayerSettings() { LEVELS_EXPERIENCE = new int[0] };
				Ads = new AdsSettings() { START_ROUND_SHOW_INTERVAL_MINUTES = 5 };
				MultiplayerMatch = new MultiplayerMatchSettings() { ROUND_EXPIRE_HOURS = 72 };
				BlitzSingleplayer = new BlitzSingleplayerSettings()
				{
					GAME_TIME_SECONDS = 30f,
					LEVEL_UP_SCORE = 50,
					LEVEL_UP_SCORE_MIN = 50,
					LEVEL_UP_SCORE_MAX = 200,
					LEVEL_UP_SCORE_MULTIPLIER = 1.25f,
					LEVEL_UP_SECONDS = 10f,
					LEVEL_UP_SECONDS_MIN = 5f,
					LEVEL_UP_SECONDS_MAX = 15f,
					LEVEL_UP_SECONDS_MULTIPLIER = 0.9f,
				};
			}

			/// <summary>
			/// Unlike the parameterless constructor, this one sets no defaults: sections missing
			/// from data keep zeroed struct fields and a null LEVELS_EXPERIENCE, and a null data
			/// leaves everything zeroed.
			/// </summary>
			public GameSettings(Dictionary<string, string> data)
			{
				if (data != null)
				{
					Initialize(data);
				}
			}

			/// <summary>
			/// Each of the five title data entries is optional and only overwrites its own section,
			/// but within a present entry every listed key must exist, and data itself must not be
			/// null. The sections are struct fields, so assignments like
			/// Player.EMAIL_LINK_COIN_REWARDS change the stored struct in place.
			/// </summary>
			public void Initialize(Dictionary<string, string> data)
			{
				// Coin rewards
				if (data.ContainsKey("CoinRewards"))
				{
					// Convert.ToInt32 accepts the numeric types the JSON parser produces, so a
					// stored 100 or 100.0 both become 100.
					var json = (JsonObject)PlayFabSimpleJson.DeserializeObject(data["CoinRewards"]);
					Player.EMAIL_LINK_COIN_REWARDS = Convert.ToInt32(json["linkedEmail"]);
					Player.FACEBOOK_LINK_COIN_REWARDS = Convert.ToInt32(json["linkedFacebook"]);
				}

				// Ads
				if (data.ContainsKey("Ads"))
				{
					var json = (JsonObject)PlayFabSimpleJson.DeserializeObject(data["Ads"]);
					Ads.START_ROUND_SHOW_INTERVAL_MINUTES = Convert.ToSingle(json["startRoundShowInterval"]);
				}

				// Levels settings
				if (data.ContainsKey("PlayerLevels"))
				{
					// Example: an entry holding [0,100,250] becomes the array {0, 100, 250},
					// replacing any earlier levels array.
					var json = (JsonArray)PlayFabSimpleJson.DeserializeObject(data["PlayerLevels"]);
					var levels = new int[json.Count];
					for (int i = 0, c = json.Count; i < c; i++)
					{
						levels[i] = Convert.ToInt32(json[i]);
					}

					Player.LEVELS_EXPERIENCE = levels;
				}

				// Match settings
				if (data.ContainsKey("MatchSettings"))
				{
					// All three match values are read together whenever MatchSettings is present.
					var json = (JsonObject)PlayFabSimpleJson.DeserializeObject(data["MatchSettings"]);
					MultiplayerMatch.ROUND_EXPIRE_HOURS = Convert.ToSingle(json["expireHours"]);
					MultiplayerMatch.MATCH_WIN_COINS = Convert.ToInt32(json["matchWinCoins"]);
					MultiplayerMatch.ROUND_WIN_COINS = Convert.ToInt32(json["roundWinCoins"]);

				}

				// Blitz singleplayer
				if (data.ContainsKey("BlitzSettings"))
				{
					// All nine blitz values are overwritten together whenever BlitzSettings is
					// present.
					var json = (JsonObject)PlayFabSimpleJson.DeserializeObject(data["BlitzSettings"]);
					BlitzSingleplayer.GAME_TIME_SECONDS = Convert.ToSingle(json["gameTime"]);

					BlitzSingleplayer.LEVEL_UP_SCORE = Convert.ToInt32(json["levelUpScore"]);
					BlitzSingleplayer.LEVEL_UP_SCORE_MIN = Convert.ToInt32(json["levelUpScoreMin"]);
					BlitzSingleplayer.LEVEL_UP_SCORE_MAX = Convert.ToInt32(json["levelUpScoreMax"]);
					BlitzSingleplayer.LEVEL_UP_SCORE_MULTIPLIER = Convert.ToSingle(json["levelUpScoreMultiplier"]);

					BlitzSingleplayer.LEVEL_UP_SECONDS = Convert.ToSingle(json["levelUpSeconds"]);
					BlitzSingleplayer.LEVEL_UP_SECONDS_MIN = Convert.ToSingle(json["levelUpSecondsMin"]);
					BlitzSingleplayer.LEVEL_UP_SECONDS_MAX = Convert.ToSingle(json["levelUpSecondsMax"]);
					BlitzSingleplayer.LEVEL_UP_SECONDS_MULTIPLIER = Convert.ToSingle(json["levelUpSecondsMultiplier"]);


				}
			}

			/// <summary>
			/// Player level up settings.
			/// </summary>
			[Serializable]
			public struct PlayerSettings
			{
				/// <summary>
				/// Filled from the linkedFacebook key of CoinRewards; 0 until that entry is loaded.
				/// </summary>
				public int FACEBOOK_LINK_COIN_REWARDS;

				public int EMAIL_LINK_COIN_REWARDS;

				/// <summary>
				/// Filled from PlayerLevels, one int per array element in the same order.
				/// </summary>
				public int[] LEVELS_EXPERIENCE;
			}

			/// <summary>
			/// Ads settings.
			/// </summary>
			[Serializable]
			public struct AdsSettings
			{
				/// <summary>
				/// From the startRoundShowInterval key of the Ads entry; 5 by default.
				/// </summary>
				public float START_ROUND_SHOW_INTERVAL_MINUTES;
			}

			/// <summary>
			/// Blitz gameplay values, set from defaults in the parameterless constructor and
			/// replaced together when BlitzSettings is present.
			/// </summary>
			[Serializable]
			public struct BlitzSingleplayerSettings
			{
				public float GAME_TIME_SECONDS;

				public int LEVEL_UP_SCORE;
				public int LEVEL_UP_SCORE_MIN;
				public int LEVEL_UP_SCORE_MAX;
				public float LEVEL_UP_SCORE_MULTIPLIER;

				public float LEVEL_UP_SECONDS;
				public float LEVEL_UP_SECONDS_MIN;
				public float LEVEL_UP_SECONDS_MAX;
				public float LEVEL_UP_SECONDS_MULTIPLIER;
			}

			/// <summary>
			/// Match values from MatchSettings; ROUND_EXPIRE_HOURS defaults to 72 while the two
			/// coin fields default to 0.
			/// </summary>
			[Serializable]
			public struct MultiplayerMatchSettings
			{
				public float ROUND_EXPIRE_HOURS;

				public int ROUND_WIN_COINS;
                public int MATCH_WIN_COINS;
			}
		}
	}
}
