/*
 * Handles the login screen's four buttons, each of which first plays the shared click sound. Guest
 * and email login show the loading popup and ask the backend. On success they close the popup and
 * switch to the main menu; on failure they end in the app-version message or an error popup.
 * Registering by email or Facebook is handed to the utilities, with the switch to the main menu as
 * their success step.
 */
using UnityEngine;
using I2.Loc;
using LetrzBackend;

public class LoginManager : MonoBehaviour
{
    #region Interactions

    public void ButtonPlayAsGuest()
    {
        GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
        PopupManager.instance.CreateLoadingPopup();
        Backend.Instance.LoginAnonymousForceCreateAccount(HandleLogin, HandleLoginError);
    }

    public void ButtonLoginWithEmail()
    {
        GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);

        // Title and body are translated here. The loading popup appears only once the player
        // confirms, and passwordCheck goes unused because the check field is off.
        PopupManager.CreateEmailInputPopupParameters popupParameters = new PopupManager.CreateEmailInputPopupParameters(
            LocalizationManager.GetTranslation("Login/Email/Default-Title"),
            LocalizationManager.GetTranslation("Login/Email/Default-Body"),
            (email, password, passwordCheck) =>
            {
                PopupManager.instance.CreateLoadingPopup();
                Backend.Instance.LoginWithEmailAddress(email, password, HandleLogin, HandleLoginError);
            });

        popupParameters.EmailInputPlaceholder = LocalizationManager.GetTranslation("Email/EmailPlaceholder");
        popupParameters.PasswordInputPlaceholder = LocalizationManager.GetTranslation("Email/PasswordPlaceholder");
        popupParameters.ButtonCancel = LocalizationManager.GetTranslation("Buttons/Cancel");
        popupParameters.ButtonConfirm = LocalizationManager.GetTranslation("Buttons/Confirm");
        popupParameters.PasswordCheckEnabled = false;

        PopupManager.instance.CreateEmailInputPopup(popupParameters);
    }

    public void ButtonRegisterWithEmail()
    {
        GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
        // No failure handler is passed here, nor in the Facebook sign-up below.
        EmailUtility.RegisterAccount(ToMainMenu, null);
    }

    public void ButtonSignUpWithFacebook()
    {
        GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
        FacebookUtility.RegisterAccount(ToMainMenu, null);
    }

    #endregion

    private void HandleLogin()
    {
        PopupManager.instance.DestroyLoadingPopup();
        ToMainMenu();
    }

    private void HandleLoginError(BackendError error)
    {
        // This case closes the loading popup itself, because it skips CreateErrorPopup, which
        // would otherwise close it.
        if (error.ErrorCode == (int)BackendError.CustomErrors.AppVersionCheckFailed)
        {
            PopupManager.instance.DestroyLoadingPopup();
            AppVersionUtility.ShowAppVersionInvalidError();
            return;
        }

        PopupManager.instance.CreateErrorPopup(error, "Login/Login/Errors/");
    }

    private void ToMainMenu()
    {
        SceneSwitchManager.instance.SceneSwitch("MainMenu");
    }
}
