/*
 * Builds localized push notifications for the backend. It is registered as the builder before the
 * first scene loads. It fills a title and body from localization terms keyed by notification type,
 * written in the first recipient's language. Placeholders are replaced with the local player's
 * name and the round score. Only a notification that reports itself Valid is returned; otherwise
 * the result is null.
 */
using UnityEngine;
using LetrzBackend;
using I2.Loc;

public class LetrzBackendPushNotificationsBuilder : IBackendPushNotificationBuilder
{
    /// <summary>
    /// BeforeSceneLoad runs this once at startup, so the builder is in place before any scene code
    /// can ask for a notification.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    public static void Initialize()
    {
        BackendPushNotifications.NotificationBuilder = new LetrzBackendPushNotificationsBuilder();
    }

    public BackendPushNotification BuildNotification(BackendPushNotificationTypes notificationType, BackendPushNotificationBuildData buildData, BackendUserData[] recipients, string customData)
    {
        // If there are no recipients, we return null
        if(recipients == null || recipients.Length == 0) return null;

        var buildNotification = new BackendPushNotification(recipients);
        buildNotification.CustomData = customData;

        // All recipients get the first recipient's language; if that code yields nothing, the code
        // for Dutch is used instead.
        string languageCode = LocalizationManager.GetLanguageFromCode(recipients[0].AppLanguage, true);

        if(string.IsNullOrEmpty(languageCode))
        {
            languageCode = LocalizationManager.GetLanguageFromCode("nl", true);
        }

        // Terms are PushNotifications/<type>/Title and /Body, with the enum name as the type.
        string keyBase = string.Format("PushNotifications/{0}", notificationType.ToString());

        string subject = LocalizationManager.GetTermTranslation(keyBase + "/Title", true, 0, true, false, null, languageCode);
        string message = LocalizationManager.GetTermTranslation(keyBase + "/Body", true, 0, true, false, null, languageCode);

        // The sender name comes from the local player, with a localized fallback term when it is
        // empty.
        string name = BackendPlayer.Instance.DisplayName;
        if(string.IsNullOrEmpty(name))
        {
            name = LocalizationManager.GetTermTranslation("PushNotifications/NoName", true, 0, true, false, null, languageCode);
        }

        subject = subject.Replace("{[NAME]}", name);
        message = message.Replace("{[NAME]}", name);

        // The opponent placeholder gets the same local player name as the name placeholder.
        subject = subject.Replace("{[OPPONENTNAME]}", name);
        message = message.Replace("{[OPPONENTNAME]}", name);

        // The score stays 0 unless round data is supplied.
        var score = 0;
        if(buildData != null && buildData.RoundData != null)
        {
            score = buildData.RoundData.Score;
        }

        subject = subject.Replace("{[SCORE]}", score.ToString());
        message = message.Replace("{[SCORE]}", score.ToString());

        buildNotification.Subject = subject;
        buildNotification.Message = message;

        if(buildNotification.Valid)
        {
            return buildNotification;
        }

        return null;
    }
}
