/*
 * Settings panel whose logout button shows a loading popup and logs out through the backend. On
 * success it removes the popup and switches to the Login scene; on failure it shows an error
 * popup.
 */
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
        }, (err) => PopupManager.instance.CreateErrorPopup(err, "Hamburger/Settings/Logout/Errors/"));
    }
    #endregion
}
