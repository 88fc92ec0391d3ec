/*
 * Builds the main menu's list of the player's matches and raises events when its rows are clicked.
 * FillList destroys all rows and rebuilds them from BackendPlayer.Instance in three groups:
 * matches on the player's turn, then the other matches, then queued random-match searches. AddItem
 * creates each row from itemPrefab. Row buttons play the click sound before raising MatchSelected,
 * MatchSelectedForDelete or MatchSelectedQueued. SetPulldownIconRotation turns the refresh icon as
 * the list is pulled down.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using LetrzBackend;

public class MainMenuListVisuals : MonoBehaviour
{
    public delegate void MatchDelegate(BackendMatch match);
    public event MatchDelegate MatchSelected;
    public event MatchDelegate MatchSelectedForDelete;
    public event System.Action MatchSelectedQueued;

    [Header("List")]
    public MainMenuListItem itemPrefab;
    public Transform listContainer;

    [Header("Pull down to refresh")]
    public Transform pulldownIcon;

    /// <summary>
    /// Rows currently shown; FillList destroys and clears them before rebuilding, and their button
    /// listeners go with them.
    /// </summary>
    private List<MainMenuListItem> items = new List<MainMenuListItem>();

    #region Interface

    /// fills the list with the player's matches: my turn first, then their turn, then the queued random matches
    public void FillList()
    {
        // Old rows are destroyed first, so calling FillList again does not duplicate rows.
        foreach (MainMenuListItem item in items)
            Destroy(item.gameObject);
        items.Clear();

        BackendPlayer player = BackendPlayer.Instance;
        if (player.Matches != null)
        {
            // Two passes over Matches put all my-turn matches first while keeping the list's order
            // within each group.
            foreach (BackendMatch match in player.Matches)
                if (match.MyTurn) AddMatch(match, "MainMenu/Games/YourTurn");
            foreach (BackendMatch match in player.Matches)
                if (!match.MyTurn) AddMatch(match, "MainMenu/Games/TheirTurn");
        }

        if (player.RandomMatchesQueue != null)
        {
            // Queued rows have no opponent, so the avatar and delete button are hidden. The right
            // button raises MatchSelectedQueued without saying which queue entry was clicked.
            foreach (BackendQueuedMatch queued in player.RandomMatchesQueue)
            {
                MainMenuListItem item = AddItem(queued.DictionaryLanguage, queued.GameMode, "MainMenu/Games/Searching");
                item.content.text = LocalizationManager.GetTranslation("MainMenu/Games/RandomOpponent");
                item.randomOpponentContainer.SetActive(true);
                item.avatar.gameObject.SetActive(false);
                item.deleteButton.gameObject.SetActive(false);
                item.rightButton.onClick.AddListener(() => { PlayClick(); if (MatchSelectedQueued != null) MatchSelectedQueued(); });
            }
        }
    }

    public void SetPulldownIconRotation(float amount)
    {
        // Clamps amount to 0..1 and maps it to 0..-180 degrees about Z, so 0.5 gives -90 and 2
        // gives -180.
        pulldownIcon.localEulerAngles = new Vector3(0f, 0f, -180f * Mathf.Clamp01(amount));
    }

    #endregion

    void AddMatch(BackendMatch match, string turnTerm)
    {
        MainMenuListItem item = AddItem(match.DictionaryLanguage, match.GameMode, turnTerm);
        item.avatar.UserData = match.OtherPlayer;
        // An opponent with no display name is shown with the localized guest label.
        item.content.text = string.IsNullOrEmpty(match.OtherPlayer.DisplayName) ? LocalizationManager.GetTranslation("ProfileMenu/Guest") : match.OtherPlayer.DisplayName;
        // Hidden on match rows; only queued rows switch it on.
        item.randomOpponentContainer.SetActive(false);
        item.rightButton.onClick.AddListener(() => { PlayClick(); if (MatchSelected != null) MatchSelected(match); });
        item.deleteButton.onClick.AddListener(() => { PlayClick(); if (MatchSelectedForDelete != null) MatchSelectedForDelete(match); });
    }

    /// <summary>
    /// Shared row setup for matches and queued searches. Any mode other than
    /// SelectLettersMultiplayer, BlitzSingleplayer included, gets the classic multiplayer icon.
    /// </summary>
    MainMenuListItem AddItem(BackendDictionaryLanguages language, BackendGameModes gameMode, string turnTerm)
    {
        MainMenuListItem item = Instantiate(itemPrefab);
        item.transform.SetParent(listContainer);
        item.gameObject.SetActive(true);
        item.rightText.text = LocalizationManager.GetTranslation(turnTerm);
        item.languageText.text = language.ToLocalizedString();
        item.languageFlag.sprite = Icons.Instance.GetIcon(Icons.Instance.GetFlagIconType(language));
        item.gameModeIcon.sprite = Icons.Instance.GetIcon(gameMode == BackendGameModes.SelectLettersMultiplayer ? Icons.IconTypes.MultiplayerSelectLetters : Icons.IconTypes.MultiplayerClassic);
        items.Add(item);
        return item;
    }

    void PlayClick()
    {
        GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
    }
}
