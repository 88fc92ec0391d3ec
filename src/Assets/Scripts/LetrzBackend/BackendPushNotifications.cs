using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.iOS;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace LetrzBackend
{
    /// <summary>
    /// Only the NotificationBuilder gives these types their subject and text.
    /// </summary>
    public enum BackendPushNotificationTypes
    {
        MatchCreated,
        MatchCreatedRandomly,
        MoveSubmitted,
        RoundOver,
        MatchForfeit,
        MatchDeleted,
        MatchReactivated,
    }

    /// <summary>
    /// The data a notification is built from.
    /// </summary>
    public class BackendPushNotificationBuildData
    {
        public BackendMatch Match;
        public BackendMatchRoundPlayerData RoundData;
    }

    /// <summary>
    /// Builds the (localized) notification of a type for its recipients.
    /// </summary>
    public interface IBackendPushNotificationBuilder
    {
        /// <summary>
        /// Return null to send nothing. Every recipient in the returned notification gets its own
        /// send.
        /// </summary>
        BackendPushNotification BuildNotification(BackendPushNotificationTypes notificationType, BackendPushNotificationBuildData buildData, BackendUserData[] recipients, string customData);
    }

    public class BackendPushNotification
    {
        public BackendUserData[] Recipients;
        public string Subject;
        public string Message;
        public string CustomData;

        public BackendPushNotification(BackendUserData[] recipients)
        {
            Recipients = recipients;
        }

        /// <summary>
        /// True only with at least one recipient and a non-empty subject and message.
        /// </summary>
        public bool Valid
        {
            get { return Recipients != null && Recipients.Length > 0 && !string.IsNullOrEmpty(Subject) && !string.IsNullOrEmpty(Message); }
        }
    }

    /// <summary>
    /// Registers this device for push notifications and sends notifications to other players.
    /// </summary>
    public class BackendPushNotifications : MonoBehaviour
    {
        /// <summary>
        /// Builds the notifications sent with <see cref="SendNotification"/>; the game sets its own when it starts.
        /// </summary>
        public static IBackendPushNotificationBuilder NotificationBuilder;

        /// <summary>
        /// Registers this device's push token for the logged in player, once the push service has handed it.
        /// </summary>
        public void RegisterPushNotifications()
        {
            // Only iOS registers a token here; on every other platform this does nothing.
            if (BackendPlayer.Instance != null && Application.platform == RuntimePlatform.IPhonePlayer)
            {
                // a wait from an earlier login would register the same token again
                StopAllCoroutines();
                StartCoroutine(RegisterPushNotificationToken());
            }
        }

        // the token APNs hands this device (an Android token comes from a push plugin the game does not hold)
        IEnumerator RegisterPushNotificationToken()
        {
            // The second argument registers for remote notifications as well as asking for alert,
            // badge and sound permission.
            NotificationServices.RegisterForNotifications(NotificationType.Alert | NotificationType.Badge | NotificationType.Sound, true);
            // Polls once per frame until a token or an error arrives. On an error the player is
            // never registered.
            while (NotificationServices.deviceToken == null && string.IsNullOrEmpty(NotificationServices.registrationError))
            {
                yield return null;
            }

            // The player is checked again because the wait can outlast a logout.
            if (NotificationServices.deviceToken != null && BackendPlayer.Instance != null)
            {
                // The token bytes become uppercase hex with the dashes removed. For example, bytes
                // 0x0A, 0xFF give "0A-FF" and then "0AFF".
                BackendPlayer.Instance.RegisterPushNotificationToken(BitConverter.ToString(NotificationServices.deviceToken).Replace("-", string.Empty));
            }
        }

        /// <summary>
        /// Unregisters this device so the player gets no more notifications on it ("-" clears the token).
        /// </summary>
        public void ClearPushNotificationTokenRegistration(Backend.BackendDelegate successHandler, Backend.ErrorDelegate errorHandler)
        {
            if (BackendPlayer.Instance != null)
            {
                BackendPlayer.Instance.RegisterPushNotificationToken("-", successHandler, errorHandler);
            }
            else if (successHandler != null)
            {
                // With no player logged in there is nothing to unregister, so this reports success
                // straight away.
                successHandler();
            }
        }

        /// <summary>
        /// Builds a notification for the recipient and sends it through the server.
        /// </summary>
        public static void SendNotification(BackendPushNotificationTypes notificationType, BackendPushNotificationBuildData buildData, BackendUserData recipient, string customData)
        {
            if (recipient == null || NotificationBuilder == null)
            {
                return;
            }

            BackendPushNotification notification = NotificationBuilder.BuildNotification(notificationType, buildData, new BackendUserData[] { recipient }, customData);
            if (notification == null)
            {
                return;
            }

            // One cloud script call per recipient. Results are only logged in debug builds and
            // never reach the caller.
            foreach (BackendUserData notificationRecipient in notification.Recipients)
            {
                var request = new ExecuteCloudScriptRequest();
                request.FunctionName = "sendPushNotification";
                request.FunctionParameter = new Dictionary<string, string>()
                {
                    { "recipientId", notificationRecipient.ID },
                    { "title", notification.Subject },
                    { "body", notification.Message },
                    { "customData", notification.CustomData },
                };

                PlayFabClientAPI.ExecuteCloudScript(request,
                    (res) =>
                    {
                        // Errors thrown inside the script arrive through the success callback, so
                        // they are checked here.
                        var error = Backend.GetErrorFromCloudScriptExecution(res);
                        if (error != null && Debug.isDebugBuild)
                        {
                            Debug.LogWarning("[BACKEND] SendNotification: " + error.ToString());
                        }
                    },
                    (err) =>
                    {
                        if (Debug.isDebugBuild)
                        {
                            Debug.LogWarning("[BACKEND] SendNotification: " + PlayFabSimpleJson.SerializeObject(err));
                        }
                    });
            }
        }
    }
}
