/*
 * Holds a backend failure as a numeric code, a code name and a message, and turns it into
 * localized dialog text. The constructors bring custom app errors, errors reported by name,
 * PlayFab API errors and cloud script errors into the same three fields. GetLocalizedMessage then
 * builds translation keys from ErrorCodeString and appends ErrorCode to the body.
 */
using PlayFab;
using System;
using PlayFab.ClientModels;
using UnityEngine;

namespace LetrzBackend
{
    [Serializable]
    public class BackendError
    {
        // ReSharper disable InconsistentNaming
        public int ErrorCode;
        public string ErrorCodeString;
        public string ErrorMessage;

        /// <summary>
        /// Values run without gaps from 2000 to 2043, and UnknownCustomError is the fallback code
        /// when a reported name can't be mapped.
        /// </summary>
        public enum CustomErrors
        {
            // backend: App version
            AppVersionCheckFailed = 2000,

            // backend: Login autoLogin
            AutoLoginDisabled = 2001,
            AutoLoginPlatformNotSupported = 2002,
            AutoLoginFailed = 2003,

            // backend: Login anonymous
            LoginAnonymousFailed = 2004,

            // backend: Language
            InvalidLanguage = 2005,

            // backend GameMode
            InvalidGameMode = 2006,
            GameModeNotSingleplayer = 2007,
            GameModeNotMultiplayer = 2008,

            // backend: Matches
            MatchAlreadyPresent = 2009,
            PlayerAlreadyInQueue = 2010,
            RandomMatchQueueFull = 2011,
            MaximumActiveMatches = 2012,
            PlayerNotPartOfMatch = 2013,
            MatchNotFound = 2014,
            MatchNotSupported = 2015,

            // backend: Match turns
            NotPlayersTurn = 2016,
            TurnAlreadyStarted = 2017,
            TurnAlreadySubmit = 2018,
            TurnNotStarted = 2019,
            TurnNotExpired = 2020,
            TurnNotEnded = 2021,

            // backend: Match states
            MatchIsInactive = 2022,
            MatchNotInactive = 2023,
            MatchAlreadyInactive = 2024,

            // backend: Boosters
            CantBuyBoosters = 2025,

            // backend: words
            InvalidLetterCombo = 2026,

            // backend: Singleplayer game
            SingleplayerGameCreateFailed = 2027,
            SingleplayerGameNotFound = 2028,
            SingleplayerGameAlreadyStarted = 2029,
            SingleplayerGameAlreadyEnded = 2030,

            // backend: Facebook
            FacebookInitializationFailed = 2031,
            FacebookMissingAccessToken = 2032,
            FacebookLoginFailed = 2033,
            FacebookLinkFailed = 2034,
            FacebookMissingPermissions = 2035,
            FacebookGetFriendsFailed = 2036,
            UserMissingPictureURL = 2037,
            UserGetPictureFailed = 2038,

            // backend: claim user inventory
            ClaimLetrz1InventoryInvalidParams = 2039,
            ClaimLetrz1InventoryFailed = 2040,
            ClaimLetrz1InventoryAlreadyClaimed = 2041,
            ClaimLetrz1InventoryNothingToClaim = 2042,

            UnknownCustomError = 2043,
        }
        // ReSharper restore InconsistentNaming

        public BackendError()
        {
        }

        /// <summary>
        /// The code name is the enum member name, so MatchNotFound gives code 2014 and the string
        /// "MatchNotFound".
        /// </summary>
        public BackendError(CustomErrors customError, string message = "")
        {
            ErrorCode = (int)customError;
            ErrorCodeString = customError.ToString();
            ErrorMessage = message;
        }

        /// <summary>
        /// ErrorCodeString keeps the given text even when parsing fails, so the localization keys
        /// still use it. Only ErrorCode falls back to 2043.
        /// </summary>
        public BackendError(string customError, string customErrorMessage)
        {
            ErrorCodeString = customError;
            ErrorCode = (int)CustomErrors.UnknownCustomError;
            ErrorMessage = customErrorMessage;

            try
            {
                // Enum.Parse is case-sensitive here, so "MatchNotFound" gives 2014 but
                // "matchnotfound" is logged and stays 2043; a null name also lands in the catch.
                ErrorCode = (int)Enum.Parse(typeof(CustomErrors), ErrorCodeString);
            }
            catch (Exception e)
            {
                Debug.LogWarning($"Exception caught CustomErrors parse: {customError}\n{e}");
            }
        }

        /// <summary>
        /// The code and name come from PlayFab's own error enum rather than CustomErrors.
        /// </summary>
        public BackendError(PlayFabError playFabError)
        {
            PlayFabError = playFabError;
            ErrorCode = (int)PlayFabError.Error;
            ErrorCodeString = PlayFabError.Error.ToString();
            ErrorMessage = PlayFabError.ErrorMessage;
        }

        /// <summary>
        /// The name is parsed against PlayFabErrorCode, not CustomErrors, so a custom error name
        /// sent by a script keeps code 2043.
        /// </summary>
        public BackendError(ScriptExecutionError scriptError)
        {
            PlayFabScriptExecutionError = scriptError;
            ErrorCodeString = scriptError.Error;
            ErrorCode = (int)CustomErrors.UnknownCustomError;
            PlayFabErrorCode playFabErrorCode;
            if (Enum.TryParse(ErrorCodeString, out playFabErrorCode))
                ErrorCode = (int)playFabErrorCode;
            ErrorMessage = scriptError.Message;
        }

        /// <summary>
        /// Each of these properties is set only by the constructor that takes that PlayFab type,
        /// and stays null otherwise.
        /// </summary>
        public PlayFabError PlayFabError { get; protected set; }
        public ScriptExecutionError PlayFabScriptExecutionError { get; protected set; }

        public override string ToString()
        {
            return $"[BackendError] ErrorCode: {ErrorCode}, Error: {ErrorCodeString}, Message: {ErrorMessage}";
        }

        public void GetLocalizedMessage(string keyPrefix, out string header, out string body)
        {
            GetLocalizedMessage(new[] { keyPrefix }, out header, out body);
        }

        /// <summary>
        /// Tries the prefixes in order and fills the header and body separately. Each one takes the
        /// first non-empty translation, and a missing trailing slash is added to the prefix. For
        /// example, with prefixes {"Match", "Errors"} and "MatchNotFound", the header tries
        /// "Match/MatchNotFound-Title" and then "Errors/MatchNotFound-Title".
        /// </summary>
        public void GetLocalizedMessage(string[] keyPrefixes, out string header, out string body)
        {
            header = string.Empty;
            body = string.Empty;

            // Declared outside the loop so the Default fallback below uses the last prefix tried.
            // With an empty array it stays empty and the keys are unprefixed; a null array throws
            // on Length.
            string keyPrefix = string.Empty;

            for (int i = 0; i < keyPrefixes.Length; i++)
            {
                keyPrefix = keyPrefixes[i];

                if (!string.IsNullOrEmpty(keyPrefix))
                {
                    if (!keyPrefix.EndsWith("/"))
                    {
                        keyPrefix += "/";
                    }
                }

                if (string.IsNullOrEmpty(header))
                {
                    header = I2.Loc.LocalizationManager.GetTranslation($"{keyPrefix}{ErrorCodeString}-Title");
                }

                if (string.IsNullOrEmpty(body))
                {
                    body = I2.Loc.LocalizationManager.GetTranslation($"{keyPrefix}{ErrorCodeString}-Body");
                }
            }

            // Falls back per part, using only the last prefix, for example "Errors/Default-Title".
            if (string.IsNullOrEmpty(header))
            {
                header = I2.Loc.LocalizationManager.GetTranslation($"{keyPrefix}Default-Title");
            }

            if (string.IsNullOrEmpty(body))
            {
                body = I2.Loc.LocalizationManager.GetTranslation($"{keyPrefix}Default-Body");
            }

            string errorIdWithLocTag = ErrorCode.ToString();
            // If the "ErrorCodeFormat" translation contains "{0}", the code is formatted into it
            // ("Error {0}" with 2014 gives "Error 2014"). Otherwise the bare number is used.
            string errorLocFormatMsg = I2.Loc.LocalizationManager.GetTranslation("ErrorCodeFormat");

            if (!string.IsNullOrEmpty(errorLocFormatMsg) && errorLocFormatMsg.Contains("{0}"))
            {
                errorIdWithLocTag = string.Format(errorLocFormatMsg, ErrorCode);
            }

            // Added on its own line in a size-40 rich-text tag, even when the body translation
            // came back empty.
            body += string.Format("\n<size=40>{0}</size>", errorIdWithLocTag);
        }
    }
}
