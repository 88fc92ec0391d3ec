using UnityEngine;
using I2.Loc;
using LetrzBackend;

public class SettingsPanelManager : MonoBehaviour
{
    public event System.Action OnClosed;

    public void OpenPanel()
    {
        gameObject.SetActive(true);
        HeaderManager.UpdateSettings(new HeaderSettings(LocalizationManager.GetTranslation("Hamburger/Settings/Header")));
        HeaderManager.OnBack -= ClosePanel;
        HeaderManager.OnBack += ClosePanel;
    }

    void OnDestroy()
    {
        HeaderManager.OnBack -= ClosePanel;
    }

    public bool ClosePanel()
    {
        HeaderManager.OnBack -= ClosePanel;
        gameObject.SetActive(false);
        if (OnClosed != null) OnClosed();
        return true;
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
