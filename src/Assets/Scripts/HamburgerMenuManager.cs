/*
 * Controls the hamburger side menu. OpenPanel activates the object, subscribes the close method to
 * the header back event and replaces the header settings. The full close restores the main menu
 * header, starts the closing animation and unsubscribes. Item buttons use the "dirty" close, which
 * leaves the header alone for the sub-panel they open; when that sub-panel raises OnClosed, the
 * main menu header is restored.
 */
using UnityEngine;
using UnityEngine.UI;

public class HamburgerMenuManager : MonoBehaviour 
{
    public HamburgerMenuVisuals visuals;
    public ProfileMenuManager profile;
    public TextPanelManager text;
    public SettingsPanelManager settings;

    /// <summary>
    /// Stays true during the closing animation until the visuals deactivate the object 0.5 s later.
    /// </summary>
    public bool PanelOpen { get { return gameObject.activeSelf; } }

    void Awake()
    {
        profile.OnClosed += UpdateHeaderSettingsForMainMenu;
        text.OnClosed += UpdateHeaderSettingsForMainMenu;
        settings.OnClosed += UpdateHeaderSettingsForMainMenu;
    }

    void UpdateHeaderSettingsForMainMenu()
    {
        HeaderManager.UpdateSettings(new HeaderSettings()
        {
            currency = true,
            Icon = HeaderIconsTypes.Hamburger
        });
    }

    #region Interactions
    public void ButtonCloseHamburgeMenuBG()
    {
        ButtonCloseHamburgerMenu();
    }
    
    public bool ButtonCloseHamburgerMenu()
    {
        UpdateHeaderSettingsForMainMenu();
        visuals.CloseHamburgeMenu();
        // Pairs with the subscription in OpenPanel; without it, each reopen would add one more
        // handler.
        HeaderManager.OnBack -= ButtonCloseHamburgerMenu;
        return true;
    }

    public void ButtonCloseHamburgerMenuDirty()
    {
        visuals.CloseHamburgeMenu();
        // Skips the header restore because the next panel sets its own header.
        HeaderManager.OnBack -= ButtonCloseHamburgerMenu;
    }

    void OnDestroy()
    {
        HeaderManager.OnBack -= ButtonCloseHamburgerMenu;
    }

    public void OpenPanel()
    {
        gameObject.SetActive(true);
        HeaderManager.OnBack += ButtonCloseHamburgerMenu;

        // Replaces the main menu header (currency, hamburger icon) with default settings while the
        // menu is open.
        HeaderManager.UpdateSettings(new HeaderSettings());
    }

    public void ButtonProfile()
    {
        ButtonCloseHamburgerMenuDirty();
        profile.OpenPanel();
        GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
    }

    public void ButtonSettings()
    {
        ButtonCloseHamburgerMenuDirty();
        settings.OpenPanel();
        GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
    }

    public void ButtonLeaderboards()
    {
        // Unlike the other items, it does a full close with header restore and opens no panel.
        ButtonCloseHamburgerMenu();
        GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
    }

    public void ButtonAbout()
    {
        ButtonCloseHamburgerMenuDirty();
        text.OpenPanel(TextPanelManager.TextPage.About);
        GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
    }

    public void ButtonConditions()
    {
        ButtonCloseHamburgerMenuDirty();
        text.OpenPanel(TextPanelManager.TextPage.Conditions);
        GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
    }

    public void ButtonRules()
    {
        ButtonCloseHamburgerMenuDirty();
        text.OpenPanel(TextPanelManager.TextPage.Rules);
        GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
    }
    #endregion       
}
