using UnityEngine;
using I2.Loc;
using LetrzBackend;

public class SettingsPanelManager : HamburgerPanel
{
    public void OpenPanel()
    {
        Open("Hamburger/Settings/Header");
    }

    #region Interactions
    public void ButtonLogout()
    {
        GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
        PopupManager.instance.CreateLoadingPopup();

        Backend.Instance.Logout(() =>
        {
            PopupManager.instance.DestroyLoadingPopup();
            SceneSwitchManager.instance.SceneSwitch("Login");
        }, (err) =>
        {
            PopupManager.instance.DestroyLoadingPopup();

            string title, message;
            err.GetLocalizedMessage("Hamburger/Settings/Logout/Errors/", out title, out message);
            PopupManager.instance.CreateStandardPopup(title, message, PopupManager.PopupStyle.horizontalButtons, LocalizationManager.GetTranslation("Buttons/Continue"));
        });
    }
    #endregion
}
