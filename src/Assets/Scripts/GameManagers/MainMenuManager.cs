/*
 * Runs the main menu's match list. Awake subscribes to list selection, drag-release and
 * back-button events, and Start clears persistent data, fills the list and may prompt for a
 * display name. A refresh shows a loading popup and asks the backend for matches; success closes
 * the popup and refills the list, and an error offers a retry that calls RefreshPage again. A
 * selected match gets a popup or a scene switch. Back handling uses a flag: BackButton.OnBack sets
 * it, LateUpdate clears it, and the header back handler reads it to choose between quitting and
 * opening the hamburger panel.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System;
using LetrzBackend;
using UnityEngine.EventSystems;

#pragma warning disable 0618

public class MainMenuManager : MonoBehaviour
{
    [Header("Visual links")]
    public MainMenuListVisuals listVisuals;

    [Header("Pull down to refresh")]
    public RectTransform pullDownTransform;
    public RectTransform pullDownAnchorTransform;

    [Header("UI Panels")]
    public HamburgerMenuManager hamburgerPanel;

    /// <summary>
    /// Static, so it outlives scene reloads: the name prompt check runs at most once while the app
    /// process lives, even if the main menu loads again.
    /// </summary>
    static bool isDisplayNameAskedYet = false;

    /// <summary>
    /// True only from the BackButton.OnBack callback until the end of that frame, since LateUpdate
    /// resets it every frame.
    /// </summary>
    private bool backButtonUsed = false;
    private GameObject secretBadgeUpdater;

    #region CallbacksRegister

    void Awake()
    {
        // onRelease is a static event, so this subscription must be removed in OnDestroy, or the
        // event keeps calling a destroyed menu after a scene change.
        ReleaseScrollList.onRelease += ReleaseToRefresh;
        listVisuals.MatchSelected += OpenMatch;
        listVisuals.MatchSelectedForDelete += DeleteMatch;
        listVisuals.MatchSelectedQueued += OpenQueuedMatch;
        // The argument is ignored; calling it here sets the pull-down icon rotation from the
        // current positions before any drag happens.
        PulldownToRefresh(Vector2.zero);
        BackButton.OnBack += BackButton_OnBack;
    }

    void Start()
    {
        // Cleared before the list is filled; OpenMatch later stores the chosen match here for the
        // next scene to use.
        LetrzPersistentData.Instance.Clear();
        listVisuals.FillList();
        ShowMainMenuHeader();

        ShowNameChangePopup();
    }

    void ShowMainMenuHeader()
    {
        HeaderManager.UpdateSettings(new HeaderSettings()
        {
            currency = true,
            Icon = HeaderIconsTypes.Hamburger
        });
        // Removing before adding keeps a single subscription if this runs more than once, because
        // C# events accept the same handler twice.
        HeaderManager.OnBack -= HandleHeaderOnBack;
        HeaderManager.OnBack += HandleHeaderOnBack;
    }

    private void ShowNameChangePopup()
    {
        if (isDisplayNameAskedYet)
            return;

        isDisplayNameAskedYet = true;

        // Prompts only on runs that are multiples of three and at least three, when there is no
        // display name: 3, 6 and 9 prompt; 0, 1, 2, 4 and 5 do not.
        int gameRuns = PlayerPrefs.GetInt("GAMERUNS", 0);
        if (gameRuns >= 3 && gameRuns % 3 == 0 && string.IsNullOrEmpty(LetrzBackend.BackendPlayer.Instance.DisplayName))
        {
            PopupManager.instance.CreateStandardPopup(LocalizationManager.GetTranslation("Hamburger/Settings/NoName/Header"),
                LocalizationManager.GetTranslation("Hamburger/Settings/NoName/Content"), PopupManager.PopupStyle.horizontalButtons,
                LocalizationManager.GetTranslation("Buttons/Continue"), LocalizationManager.GetTranslation("Buttons/Cancel"),
                () =>
                {
                    // Continue opens the profile through the hamburger panel, which closes the
                    // menu without restoring the header first.
                    hamburgerPanel.ButtonProfile();
                });
        }
    }

    void OnDestroy()
    {
        ReleaseScrollList.onRelease -= ReleaseToRefresh;
        HeaderManager.OnBack -= HandleHeaderOnBack;
        BackButton.OnBack -= BackButton_OnBack;
    }

    void FillWithGameData()
    {
    }

    #endregion

    #region Interactions

    public void PulldownToRefresh(Vector2 v2)
    {
        // Positive when the dragged transform sits below its anchor. With an anchor height of 100
        // and a distance of 50, fillAmount is 0.5. The value is not clamped, so it can go below 0
        // or above 1.
        float dist = pullDownAnchorTransform.position.y - pullDownTransform.position.y;
        float fillAmount = dist / pullDownAnchorTransform.sizeDelta.y;

        listVisuals.SetPulldownIconRotation(fillAmount);
    }

    public void ReleaseToRefresh()
    {
        float dist = pullDownAnchorTransform.position.y - pullDownTransform.position.y;

        // A refresh starts only when the release is past the anchor's full height, which means a
        // fillAmount above 1 at the moment of release.
        if (dist > pullDownAnchorTransform.sizeDelta.y)
        {
            RefreshPage();
        }
    }

    public void RefreshPage()
    {
        if (Debug.isDebugBuild)
            Debug.Log("Refresh page");

        // The loading popup is closed by StopLoading on success or by the error handler on
        // failure.
        StartLoading();
        BackendPlayer.Instance.GetMatches(HandlePlayerGetMatches, HandlePlayerGetMatchesError);
    }

    private void HandlePlayerGetMatches()
    {
        StopLoading();
    }

    private void HandlePlayerGetMatchesError(BackendError error)
    {
        PopupManager.instance.DestroyLoadingPopup();

        // A failed app version check shows its own error and no retry popup.
        if (error.ErrorCode == (int)BackendError.CustomErrors.AppVersionCheckFailed)
        {
            AppVersionUtility.ShowAppVersionInvalidError();
            return;
        }

        string title = LocalizationManager.GetTranslation("MainMenu/GetMatches/Errors/Default-Title");
        // The error code goes in parentheses after the message, for example " (500)".
        string text = LocalizationManager.GetTranslation("MainMenu/GetMatches/Errors/Default-Message") + string.Format(" ({0})", error.ErrorCode);
        string btnLeft = LocalizationManager.GetTranslation("Buttons/Cancel");
        string btnRight = LocalizationManager.GetTranslation("Buttons/Retry");

        // Retry calls RefreshPage again, so the user can loop through loading and error until it
        // works or they cancel.
        PopupManager.instance.CreateStandardPopup(title, text, PopupManager.PopupStyle.horizontalButtons, btnLeft, btnRight, HandlePlayerGetMatchesErrorCancel, HandlePlayerGetMatchesErrorConfirm);
    }

    private void HandlePlayerGetMatchesErrorConfirm()
    {
        RefreshPage();
    }

    /// <summary>
    /// Cancel does nothing, so the list keeps its last filled contents.
    /// </summary>
    private void HandlePlayerGetMatchesErrorCancel()
    {
    }

    void OpenMatch(BackendMatch match)
    {
        if (Debug.isDebugBuild)
            Debug.Log("MainMenu.OpenMatch" + match.ToString() + " : " + match.ID);

        //cannot continue this game, display popup and return
        if (!BackendDictionaryLanguagesUtils.IsSupported(match.DictionaryLanguage))
        {
            if (Debug.isDebugBuild)
                Debug.LogWarning("MainMenu.OpenMatch: Selected Match Language ID is not supported in current version of the app: " + match.DictionaryLanguage);

            string otherPlayerName = match.OtherPlayer.DisplayName;
            if (string.IsNullOrEmpty(otherPlayerName))
                otherPlayerName = LocalizationManager.GetTranslation("ProfileMenu/Guest");

            string title = LocalizationManager.GetTranslation("MainMenu/Games/LanguageNotSupported/Default-Title").Replace("{[OPPONENTNAME]}", otherPlayerName);
            string text = LocalizationManager.GetTranslation("MainMenu/Games/LanguageNotSupported/Default-Body").Replace("{[OPPONENTNAME]}", otherPlayerName);
            string btnRight = LocalizationManager.GetTranslation("Buttons/Continue");
            PopupManager.instance.CreateStandardPopup(title, text, PopupManager.PopupStyle.horizontalButtons, btnRight);
            return;
        }

        // Stored before any of the checks below, so the match is set even when the turn-based info
        // popup returns early.
        LetrzPersistentData.Instance.MultiplayerMatch = match;

        var myPlayer = match.MyPlayer;

        // Pending round or match results always send the player to EndRound and skip the
        // turn-based popup.
        bool endRoundResultsNeedViewing = match.CheckIfPlayerShouldSeeRoundResults(myPlayer) || match.CheckIfPlayerShouldSeeMatchResults(myPlayer);

        // True when the opponent is to act and this player is not.
        bool opponentEntryWaitingToBeViewed = !match.MyTurn && match.OthersTurn;

        //SHOW INFO ABOUT TURNBASED
        if (match.IsTurnBased && !endRoundResultsNeedViewing)
        {
            // A non-null EndDateTime on this player's current round marks their part of the round
            // as done.
            bool playerAlreadyTurnBasedViewed = match.MyPlayerCurrentRoundData != null && match.MyPlayerCurrentRoundData.EndDateTime != null;
            if (opponentEntryWaitingToBeViewed && !playerAlreadyTurnBasedViewed)
            {
                string title = LocalizationManager.GetTranslation("MainMenu/TurnBasedMatch/Info/Default-Title");
                string text = LocalizationManager.GetTranslation("MainMenu/TurnBasedMatch/Info/Default-Body");
                string btnRight = LocalizationManager.GetTranslation("Buttons/Continue");
                PopupManager.instance.CreateStandardPopup(title, text, PopupManager.PopupStyle.horizontalButtons, btnRight);
                return;
            }
        }

        // For example, a match with no pending results where the opponent is to act goes to
        // EndRound if it is not turn-based. If it is turn-based and this player's round is
        // unfinished, the popup above is shown and the scene does not change. Every other case
        // goes to StartRound.
        string sceneName = endRoundResultsNeedViewing || opponentEntryWaitingToBeViewed ? "EndRound" : "StartRound";
        SceneSwitchManager.instance.SceneSwitch(sceneName);
        return;
    }

    void DeleteMatch(BackendMatch match)
    {
        if (Debug.isDebugBuild)
            Debug.Log("MainMenu:DeleteMatch" + match.ToString() + " : " + match.ID);

        string otherPlayerName = match.OtherPlayer.DisplayName;
        if (String.IsNullOrEmpty(otherPlayerName))
            otherPlayerName = LocalizationManager.GetTranslation("ProfileMenu/Guest");

        string title = LocalizationManager.GetTranslation("MainMenu/DeleteMatch/Confirm/Default-Title").Replace("{[OPPONENTNAME]}", otherPlayerName);
        string text = LocalizationManager.GetTranslation("MainMenu/DeleteMatch/Confirm/Default-Body").Replace("{[OPPONENTNAME]}", otherPlayerName);
        string btnLeft = LocalizationManager.GetTranslation("Buttons/Cancel");
        string btnRight = LocalizationManager.GetTranslation("Buttons/Confirm");
        // Deletion happens only through this confirm callback; dismissing the popup leaves the
        // match alone.
        PopupManager.instance.CreateStandardPopup(title, text, PopupManager.PopupStyle.horizontalButtons, btnRight, btnLeft, () =>
        {
            DoDeleteMatch(match);
        });
    }

    private void DoDeleteMatch(BackendMatch match)
    {
        PopupManager.instance.CreateLoadingPopup();

        // Success refills the list so the deleted match disappears; failure shows a localized
        // error built from the key prefix below.
        match.DeleteMatch(() =>
            {
                PopupManager.instance.DestroyLoadingPopup();
                listVisuals.FillList();
            },
            (err) =>
            {
                PopupManager.instance.DestroyLoadingPopup();

                string title, message;
                err.GetLocalizedMessage("MainMenu/DeleteMatch/Errors/", out title, out message);

                title = title.Replace("{[OPPONENTNAME]}", match.OtherPlayer.DisplayName);
                message = message.Replace("{[OPPONENTNAME]}", match.OtherPlayer.DisplayName);
                PopupManager.instance.CreateStandardPopup(title, message, PopupManager.PopupStyle.horizontalButtons, LocalizationManager.GetTranslation("Buttons/Continue"));
            });
    }

    /// <summary>
    /// Queued matches only get an info popup and never navigate.
    /// </summary>
    private void OpenQueuedMatch()
    {
        string title = LocalizationManager.GetTranslation("MainMenu/RandomMatch/Info/Default-Title");
        string text = LocalizationManager.GetTranslation("MainMenu/RandomMatch/Info/Default-Body");
        string btnRight = LocalizationManager.GetTranslation("Buttons/Continue");
        PopupManager.instance.CreateStandardPopup(title, text, PopupManager.PopupStyle.horizontalButtons, btnRight);
    }

    public void StartLoading()
    {
        PopupManager.instance.CreateLoadingPopup();
    }

    public void StopLoading()
    {
        PopupManager.instance.DestroyLoadingPopup();
        listVisuals.FillList();
    }

    public void ButtonStartMatch()
    {
        GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
        CreateMatchUtility.ShowGameModesSelection();
    }

    /// <summary>
    /// Returns true in both branches. If the back button fired earlier in this frame the app quits;
    /// otherwise the hamburger panel opens.
    /// </summary>
    public bool HandleHeaderOnBack()
    {
        if (backButtonUsed)
        {
            BackButton.QuitApplication();
            return true;
        }

        hamburgerPanel.OpenPanel();
        return true;
    }

    #endregion

    #region BackButtonClick
    /// <summary>
    /// Only records the press and returns false; HandleHeaderOnBack acts on the flag.
    /// </summary>
    bool BackButton_OnBack()
    {
        backButtonUsed = true;
        return false;
    }

    /// <summary>
    /// LateUpdate runs after every Update in the frame, so the flag lasts for exactly one frame.
    /// </summary>
    void LateUpdate()
    {
        backButtonUsed = false;
    }

    #endregion
}
