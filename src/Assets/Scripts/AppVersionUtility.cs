using System;
using UnityEngine;
using I2.Loc;

static public class AppVersionUtility
{
    public static void ShowAppVersionInvalidError()
    {
        PopupManager.instance.CreateStandardPopup(
            LocalizationManager.GetTranslation("AppVersionInvalidError/Title"),
            LocalizationManager.GetTranslation("AppVersionInvalidError/Body"),
            PopupManager.PopupStyle.horizontalButtons,
            LocalizationManager.GetTranslation("AppVersionInvalidError/UpdateButton"),
            null,
            () =>
            {
                string url = string.Empty;
    #if UNITY_ANDROID
                url = LocalizationManager.GetTranslation("AppVersionInvalidError/UpdateURL/Android");
    #elif UNITY_IOS
                url = LocalizationManager.GetTranslation("AppVersionInvalidError/UpdateURL/IOS");
    #endif
                if (!string.IsNullOrEmpty(url))
                    Application.OpenURL(url);

                Application.Quit();
    }, null);
    }
}
