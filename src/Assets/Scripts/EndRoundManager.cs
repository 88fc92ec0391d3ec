/*
 * Runs the end of a round or game. Multiplayer matches go through a small state machine over two
 * result screens, while single-player games are closed on the backend and handed to a per-mode
 * manager. Start picks the entry state from the stored match and round data. Each step stores
 * endRoundState, and AdvanceCurrentState picks the next screen or switches scene; it is called
 * after a successful turn submission or by a results controller's OnContinue. Backend calls open a
 * loading popup that both their success and error handlers remove, and errors offer a retry that
 * repeats the same call.
 */
using UnityEngine;
using System.Collections.Generic;
using LetrzBackend;
using UnityEngine.Analytics;
using GarraliaAudioManager;

public class EndRoundManager : MonoBehaviour
{
    [Header("Multiplayer")]
    public ResultsController roundResults;

    public ResultsController matchResults;


    [Header("Singleplayer")]
    public GameObject gameModeManagersContainer;

    /// <summary>
    /// Decides how AdvanceCurrentState leaves the round results: PreGame asks the match itself,
    /// PostGame reads the flags of submitTurnResult.
    /// </summary>
    private GameTypes gameType;

    /// <summary>
    /// AdvanceCurrentState branches on this, so SubmitScore and every Show method set it before
    /// showing anything.
    /// </summary>
    private EndRoundState endRoundState;
    /// <summary>
    /// Set only by a successful SubmitTurn; on paths that skip submission it stays null and is
    /// passed to Activate as null.
    /// </summary>
    private BackendMatch.SubmitTurnResult submitTurnResult;


    enum EndRoundState
    {
        SubmitScore,
        WaitingForOpponent,
        ShowRoundResults,
        ShowMatchResults
    }

    enum GameTypes
    {
        PreGame,
        PostGame
    }

    /// <summary>
    /// Filled by RegisterGameModeManagers in Start and keyed by each manager's gameMode, with at
    /// most one manager per mode.
    /// </summary>
    private Dictionary<BackendGameModes, IEndRoundGameModeManager> gameModeManagers;

    void Awake()
    {
        roundResults.OnContinue += ResultsControllerOnContinue;
        matchResults.OnContinue += ResultsControllerOnContinue;
        // Both screens start hidden; the path chosen in Start activates the one it needs.
        roundResults.Deactivate();
        matchResults.Deactivate();

        // Stays inactive for multiplayer; Start enables it only for single-player games.
        gameModeManagersContainer.SetActive(false);
    }

    void ResultsControllerOnContinue(ResultsController controller)
    {
        // Unsubscribes the controller that fired, so a second Continue on the same screen can't
        // advance the state again.
        controller.OnContinue -= ResultsControllerOnContinue;
        AdvanceCurrentState();
    }


    void Start()
    {
        HeaderManager.UpdateSettings(new HeaderSettings()
        {
            currency = false,
            Label = null,
            Icon = HeaderIconsTypes.Back
        });

        RegisterGameModeManagers();

        if (BackendGameModesUtils.IsMultiplayer(LetrzPersistentData.Instance.GameMode))
        {
            // No round data means the player arrives without a just-played round to submit; with
            // round data, the round was just played and is submitted first.
            switch (MultiplayerRoundData == null)
            {
                case true:
                    // On my turn, the previous round's results are shown before the next round
                    // starts.
                    if (MultiplayerMatch.MyTurn)
                    {
                        gameType = GameTypes.PreGame;
                        ShowRoundResults();
                    }
                    else
                    {
                        if (MultiplayerMatch.IsTurnBased)
                        {
                            gameType = GameTypes.PreGame;

                            // Turn-based and waiting on the opponent: results are shown only if
                            // the match says this player has some to see, otherwise the waiting
                            // screen.
                            if (MultiplayerMatch.CheckIfPlayerShouldSeeRoundResults(MultiplayerMatch.MyPlayer) ||
                                MultiplayerMatch.CheckIfPlayerShouldSeeMatchResults(MultiplayerMatch.MyPlayer))
                            {
                                ShowRoundResults();
                            }
                            else
                            {
                                ShowWaitingForOpponent();
                            }
                        }
                        else
                        {
                            // Real-time match without round data: continuing from the waiting
                            // screen returns to the main menu.
                            gameType = GameTypes.PostGame;
                            ShowWaitingForOpponent();
                        }

                    }
                    break;
                case false:
                    gameType = GameTypes.PostGame;
                    SubmitScore();
                    break;
            }
        }
        else
        {

            gameModeManagersContainer.SetActive(true);
            EndSingleplayerGame();
        }
    }

    private BackendMatch MultiplayerMatch
    {
        get
        {
            return LetrzPersistentData.Instance.MultiplayerMatch;
        }
    }

    private BackendMatchRoundPlayerData MultiplayerRoundData
    {
        get
        {
            return LetrzPersistentData.Instance.MultiplayerRoundData;
        }
    }

    /// <summary>
    /// Called when the current screen is done. Example: after a submission with RoundOver false,
    /// SubmitScore leads to the waiting screen, whose Continue goes to the main menu. With
    /// RoundOver and MatchOver both true, round results are followed by match results.
    /// </summary>
    void AdvanceCurrentState()
    {
        switch (endRoundState)
        {
            case EndRoundState.SubmitScore:
                if (submitTurnResult.RoundOver)
                {
                    ShowRoundResults();
                }
                else
                {
                    ShowWaitingForOpponent();
                }
                break;
            case EndRoundState.WaitingForOpponent:
                ToMainMenu();
                break;
            case EndRoundState.ShowRoundResults:
                switch (gameType)
                {
                    case GameTypes.PreGame:
                        // PreGame has no submission result, so the match itself tells whether
                        // match results are due; a turn-based match that isn't my turn ends in the
                        // main menu.
                        if (MultiplayerMatch.CheckIfPlayerShouldSeeMatchResults(MultiplayerMatch.MyPlayer))
                        {
                            ShowMatchResults();
                        }
                        else if (MultiplayerMatch.IsTurnBased && !MultiplayerMatch.MyTurn)
                        {
                            ToMainMenu();
                        }
                        else
                        {
                            ToNextRound();
                        }
                        break;
                    case GameTypes.PostGame:
                        // submitTurnResult is set here, because in PostGame the round results are
                        // reached only from the SubmitScore state after a successful submission.
                        if (submitTurnResult.MatchOver)
                        {
                            ShowMatchResults();
                        }
                        else
                        {
                            ToNextRound();
                        }
                        break;
                }
                break;
            case EndRoundState.ShowMatchResults:
                // After the match results, a turn-based player waiting on the opponent goes to the
                // main menu; any other player starts the next round.
                if (MultiplayerMatch.IsTurnBased && !MultiplayerMatch.MyTurn)
                {
                    ToMainMenu();
                }
                else
                {
                    ToNextRound();
                }
                break;
        }
    }


    private void SubmitScore()
    {
        endRoundState = EndRoundState.SubmitScore;

        // Either handler removes this popup; on error, a retry calls this method again and so
        // opens a fresh popup.
        PopupManager.instance.CreateLoadingPopup();
        MultiplayerMatch.SubmitTurn(MultiplayerRoundData, HandleMatchSubmitTurn, HandleMatchSubmitTurnError);
    }

    private void HandleMatchSubmitTurn(BackendMatch.SubmitTurnResult result)
    {
        // Stored before advancing, because the SubmitScore branch reads RoundOver from it.
        submitTurnResult = result;

        PopupManager.instance.DestroyLoadingPopup();
        AdvanceCurrentState();
    }

    private void HandleMatchSubmitTurnError(BackendError error)
    {
        PopupManager.instance.DestroyLoadingPopup();

        string title, message;
        error.GetLocalizedMessage("EndRound/SubmitTurn/Errors/", out title, out message);

        var retryCommand = I2.Loc.LocalizationManager.GetTranslation("Buttons/Retry");

        // The only callback given, HandleSubmitTurnErrorConfirm, resubmits the same round data
        // through SubmitScore.
        PopupManager.instance.CreateStandardPopup(title, message, PopupManager.PopupStyle.horizontalButtons, retryCommand, null, HandleSubmitTurnErrorConfirm);
    }

    private void HandleSubmitTurnErrorConfirm()
    {
        SubmitScore();
    }

    private void ShowWaitingForOpponent()
    {
        endRoundState = EndRoundState.WaitingForOpponent;

        // The waiting state reuses the round results screen; RoundResultsVisuals fills it with
        // waiting content when the round isn't over.
        roundResults.Activate(submitTurnResult);
    }

    private void ShowRoundResults()
    {
        endRoundState = EndRoundState.ShowRoundResults;

        roundResults.Activate(submitTurnResult);
    }

    private void ShowMatchResults()
    {
        endRoundState = EndRoundState.ShowMatchResults;

        matchResults.Activate(submitTurnResult);
    }

    private BackendSingleplayerGame SingleplayerGame
    {
        get
        {
            return LetrzPersistentData.Instance.SingleplayerGame;
        }
    }

    private BackendSingleplayerGame.EndGameParameters SingleplayerEndGameParameters
    {
        get
        {
            return LetrzPersistentData.Instance.SingleplayerEndGameParameters;
        }
    }

    private IEndRoundGameModeManager GetCurrentGameModeManager()
    {
        BackendGameModes gameMode = LetrzPersistentData.Instance.GameMode;

        IEndRoundGameModeManager manager = null;

        gameModeManagers.TryGetValue(gameMode, out manager);

        // Unity's bool conversion also rejects a destroyed component; a missing or invalid manager
        // yields null, and the caller then goes to the main menu.
        if (manager && manager.IsValid())
        {
            return manager;
        }
        else
        {
            return null;
        }
    }

    private void EndSingleplayerGame()
    {
        PopupManager.instance.CreateLoadingPopup();
        // On success, the manager matching the game mode is enabled to take over the screen.
        SingleplayerGame.EndGame(SingleplayerEndGameParameters, HandleSingleplayerEndGame, HandleSingleplayerEndGameError);
    }

    private void HandleSingleplayerEndGame()
    {
        PopupManager.instance.DestroyLoadingPopup();

        var currentManager = GetCurrentGameModeManager();
        if (currentManager != null)
            currentManager.gameObject.SetActive(true);
        else
            ToMainMenu();
    }

    private void HandleSingleplayerEndGameError(BackendError error)
    {
        PopupManager.instance.DestroyLoadingPopup();

        string title, message;
        error.GetLocalizedMessage("EndRound/SingleplayerEndGame/Errors/", out title, out message);

        var cancelCommand = I2.Loc.LocalizationManager.GetTranslation("Buttons/Cancel");
        var retryCommand = I2.Loc.LocalizationManager.GetTranslation("Buttons/Retry");

        // Cancel goes to the main menu, while retry calls EndSingleplayerGame again, which opens a
        // new loading popup.
        PopupManager.instance.CreateStandardPopup(title, message, PopupManager.PopupStyle.horizontalButtons, cancelCommand, retryCommand, ToMainMenu, EndSingleplayerGame);
    }

    private void RegisterGameModeManagers()
    {
        gameModeManagers = new Dictionary<BackendGameModes, IEndRoundGameModeManager>();

        // includeInactive is true because Awake has already deactivated the container when Start
        // calls this.
        IEndRoundGameModeManager[] managers = gameModeManagersContainer.GetComponentsInChildren<IEndRoundGameModeManager>(true);

        for (int i = 0, j = managers.Length; i < j; i++)
        {
            IEndRoundGameModeManager manager = managers[i];

            // The first manager found for a mode is kept; later duplicates are logged and get no
            // OnContinue handler.
            if (gameModeManagers.ContainsKey(manager.gameMode))
            {
                Debug.LogError(string.Format("Found duplicate IEndRoundGameModeManager for type '{0}': {1} ({2})", 
                                             manager.gameMode,
                                             manager.gameObject.name, 
                                             manager.GetType().Name));
                continue;
            }

            gameModeManagers.Add(manager.gameMode, manager);
            // manager is declared inside the loop, so each lambda captures its own manager.
            manager.OnContinue += () => OnGameModeManagerContinue(manager);
        }
    }

    private void OnGameModeManagerContinue(IEndRoundGameModeManager manager)
    {
        // Continue from any game mode manager leads to the main menu.
        ToMainMenu();
    }

    private void ToMainMenu()
    {
        SceneSwitchManager.instance.SceneSwitch("MainMenu");
    }

    private void ToNextRound()
    {
        SceneSwitchManager.instance.SceneSwitch("StartRound");
    }
}
