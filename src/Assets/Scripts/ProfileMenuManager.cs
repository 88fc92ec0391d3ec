/*
 * Fills the profile panel from the backend player and saves the edited name and avatar. OpenPanel
 * fills the name field and avatar view and clears any earlier avatar choice. The avatar buttons
 * only record an index. ButtonSave sends the trimmed name and that index in one update behind a
 * loading popup.
 */
using UnityEngine.UI;
using LetrzBackend;

public class ProfileMenuManager : HamburgerPanel
{
    public InputField displayNameInput;
    public AvatarController avatar;

    /// avatar chosen in this panel, -1 keeps the current one
    private int selectedAvatar = -1;

    public void OpenPanel()
    {
        Open("ProfileMenu/Header");

        // Reset on every open, so that an avatar picked in an earlier visit that was never saved
        // isn't sent by the next save.
        selectedAvatar = -1;
        displayNameInput.text = BackendPlayer.Instance.DisplayName;
        avatar.UserData = BackendPlayer.Instance;
    }

    #region Interactions
    public void ButtonSelectAvatar(int avatarIndex)
    {
        selectedAvatar = avatarIndex;
    }

    /// saves the display name and the chosen avatar
    public void ButtonSave()
    {
        GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
        PopupManager.instance.CreateLoadingPopup();

        // On failure only an error popup is made, with its terms looked up under the given prefix,
        // and the panel stays open.
        BackendPlayer.Instance.UpdateUserData(new BackendPlayer.UpdateUserDataParameters()
        {
            DisplayName = displayNameInput.text.Trim(),
            Avatar = selectedAvatar
        }, () =>
        {
            PopupManager.instance.DestroyLoadingPopup();
            ClosePanel();
        }, (err) => PopupManager.instance.CreateErrorPopup(err, "ProfileMenu/Save/Errors/"));
    }

    public void ButtonAddEmail()
    {
        GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
        EmailUtility.AddUsernameEmailToProfile(null, null);
    }

    /// links Facebook, or unlinks it when linked
    public void ButtonFacebook()
    {
        GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
        // The player is assigned to the avatar view again once the link or unlink finishes, so the
        // view gets the changed player data.
        System.Action updateAvatar = () => avatar.UserData = BackendPlayer.Instance;

        if (BackendPlayer.Instance.IsLinkedToFacebook)
            FacebookUtility.AskForUnlinkAccount(updateAvatar, null);
        else
            FacebookUtility.AskForLinkAccount(updateAvatar, null);
    }
    #endregion
}
