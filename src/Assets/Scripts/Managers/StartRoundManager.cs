/*
 * Drives the start-of-round screen. At Start it activates the game-mode manager for the persisted
 * mode if that manager reports itself valid; otherwise it shows the booster panel. When a manager
 * continues, the turn either starts at once or moves on to the boosters. Booster toggles are
 * capped in number and checked against the player's coins. StartTurn fills the shared parameter
 * objects, starts loading the dictionary and calls the backend. On success a coroutine waits for
 * the dictionary, logs analytics and loads the GameRound scene. On failure a localized popup
 * offers retry or leave.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System;
using System.Collections;
using System.Collections.Generic;
using LetrzBackend;

using Rnd = UnityEngine.Random;

using I2.Loc;

public class StartRoundManager : MonoBehaviour
{
	/// <summary>
	/// Created in Awake so that components reading them in their own Start, such as the letter
	/// picker reading Letters, find an object. They are not serialized by Unity.
	/// </summary>
	[System.NonSerialized]
	public BackendMatch.StartTurnParameters multiplayerStartTurnParams;
	[System.NonSerialized]
	public BackendSingleplayerGame.StartGameParameters singleplayerStartGameParams;

	public StartRoundVisuals visuals;

	[Space(8)]
	public GameObject boostersPanel;

	public GameObject gameModeManagersContainer;

	[Space(8)]
	public BoosterToggle[] boosters; 

	public delegate void UpdateCurrency(int amount);
	public static event UpdateCurrency onUpdateCurrency;

	/// <summary>
	/// Running coin total of the boosters currently switched on. It is checked against the player's
	/// coins and broadcast through onUpdateCurrency.
	/// </summary>
	private int costs=0;
	private int activeBoosters=0;
	/// <summary>
	/// Cap on boosters switched on at once, enforced in OnBoosterToggle.
	/// </summary>
	private int maxActiveBoosters=3;

	/// <summary>
	/// One manager per game mode, filled by RegisterGameModeManagers during Start.
	/// </summary>
	private Dictionary<BackendGameModes, IStartRoundGameModeManager> gameModeManagers;

	/// <summary>
	/// Indexed by the integer value of the loaded dictionary language, so it needs an entry for
	/// each language that can load.
	/// </summary>
	public DoubleLetter[] doubleLetterPerLanguage;

	void Awake()
	{
		this.multiplayerStartTurnParams = new BackendMatch.StartTurnParameters();
		this.singleplayerStartGameParams = new BackendSingleplayerGame.StartGameParameters();
    }

	void Start () 
	{
		HeaderManager.OnBack += HandleHeaderOnBack;

		// Register game mode managers
		this.RegisterGameModeManagers();

		var currentStartRoundMgr = this.GetCurrentStartRoundGameModeManager();

		// Only the current mode's manager stays active. Without a valid manager, every one is
		// hidden and the booster panel shows straight away.
		foreach (var pair in this.gameModeManagers)
			pair.Value.gameObject.SetActive(pair.Value == currentStartRoundMgr);

		this.boostersPanel.SetActive(currentStartRoundMgr == null);

		// Broadcasting the zero total starts the currency display at 0. StartRoundVisuals
		// subscribes in Awake, so it is already listening.
		costs = 0;
		BoosterToggle.onBoosterToggle += OnBoosterToggle;

		if (onUpdateCurrency != null)
			onUpdateCurrency(costs);
	}

	void OnDestroy()
	{
		// Both events are static, so they must be unsubscribed here or they would keep calling
		// this destroyed object.
		HeaderManager.OnBack -= HandleHeaderOnBack;
		BoosterToggle.onBoosterToggle -= OnBoosterToggle;
	}

	private bool HandleHeaderOnBack()
	{
		// Back from the booster panel returns to the mode's own step when one exists. Returning
		// true stops HeaderManager from switching to MainMenu.
		if (this.boostersPanel.activeSelf)
		{
			var currentStartRoundMgr = this.GetCurrentStartRoundGameModeManager();
			if (currentStartRoundMgr)
			{
				this.boostersPanel.SetActive(false);
				currentStartRoundMgr.gameObject.SetActive(true);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Looks up the manager for the persisted game mode. It yields null when none is registered or
	/// its IsValid check fails, so callers treat an invalid manager like a missing one.
	/// </summary>
	private IStartRoundGameModeManager GetCurrentStartRoundGameModeManager()
	{
		var gameMode = LetrzPersistentData.Instance.GameMode;

		IStartRoundGameModeManager mgr = null;
		this.gameModeManagers.TryGetValue(gameMode, out mgr);
		if (mgr && mgr.IsValid())
			return mgr;

		return null;
	}

	private void RegisterGameModeManagers()
	{
		this.gameModeManagers = new Dictionary<BackendGameModes, IStartRoundGameModeManager>();

		// Passing true includes inactive children, so managers whose objects start disabled are
		// still found.
		var mgrs = this.gameModeManagersContainer.GetComponentsInChildren<IStartRoundGameModeManager>(true);
		for (int i = 0, c = mgrs.Length; i < c; ++i)
		{
			var manager = mgrs[i];
			// A second manager for the same mode is logged and ignored, so the first one found
			// keeps the mode.
			if (!gameModeManagers.ContainsKey(manager.gameMode))
			{
				gameModeManagers.Add(manager.gameMode, manager);
				// manager is declared inside the loop body, so each lambda captures its own
				// manager rather than the last one.
				manager.OnContinue += () => OnStartRoundGameModeManagerContinue(manager);
			}
			else
				Debug.LogError(string.Format("Found duplicate IStartRoundGameModeManager for type '{0}': {1} ({2})", manager.gameMode, manager.gameObject.name, manager.GetType().Name));
		}
	}

	private void OnStartRoundGameModeManagerContinue(IStartRoundGameModeManager manager)
	{
		// Modes without boosters start the turn right away. Other modes swap their own step for
		// the booster panel, which Back can undo.
		if (!BackendGameModesUtils.AreBoostersSupported(manager.gameMode))
			this.StartTurn();
		else
		{
			manager.gameObject.SetActive(false);

			this.boostersPanel.SetActive(true);
		}
	}

	public void CancelTurn()
	{
        SceneSwitchManager.instance.SceneSwitch("MainMenu");
	}

	public void StartTurn()
	{
        // The loading popup is removed by StartTurnWhenDictionaryIsReady on success or by the
        // error handlers on failure.
        PopupManager.instance.CreateLoadingPopup();


        bool isPremium = LetrzBackend.BackendPlayer.Instance.IsPremium;

        if (!isPremium)
        {
            DoStartTurn();
            return;
        }

        DoStartTurn();

    }

    private void DoStartTurn()
    {
        // The dictionary starts loading before the backend call so both proceed together, and the
        // success coroutine waits for it.
        WordDictionaryData.StartLoadingDictionary(LetrzPersistentData.Instance.DictionaryLanguage);
        // In every mode but letter selection, the letters come from a per-language double letter,
        // so "QU" becomes Letters {"Q","U"}. For letter selection, the picker already wrote them
        // in ButtonContinue.
        if (LetrzPersistentData.Instance.GameMode != BackendGameModes.SelectLettersMultiplayer)
        {
            string dLetter = doubleLetterPerLanguage[(int)WordDictionaryData.LoadedLanguage].GetDoubleLetter();

            this.multiplayerStartTurnParams.Letters = new string[] { dLetter[0].ToString(), dLetter[1].ToString() };
            this.singleplayerStartGameParams.Letters = new string[] { dLetter[0].ToString(), dLetter[1].ToString() };
        }

        if (BackendGameModesUtils.IsMultiplayer(LetrzPersistentData.Instance.GameMode))
        {
            // A multiplayer turn sends only boosters whose toggle State is on; the singleplayer
            // parameters carry no boosters.
            var boosters = new List<BackendBoosterTypes>();
            for (int i = 0; i < this.boosters.Length; ++i)
            {
                if (this.boosters[i].State)
                    boosters.Add(this.boosters[i].type);
            }
            this.multiplayerStartTurnParams.Boosters = boosters.ToArray();

            LetrzPersistentData.Instance.MultiplayerMatch.StartTurn(this.multiplayerStartTurnParams, this.HandleStartTurn, this.HandleStartTurnError);
        }
        else
        {
            LetrzPersistentData.Instance.SingleplayerGame.StartGame(this.singleplayerStartGameParams, this.HandleStartSingleplayerGame, this.HandleStartSingleplayerGameError);
        }
    }

	void HandleStartTurn()
	{
		if (Debug.isDebugBuild)
			Debug.Log("mp turn started");

		StartCoroutine(this.StartTurnWhenDictionaryIsReady());
	}

	void HandleStartSingleplayerGame()
	{
		if (Debug.isDebugBuild)
			Debug.Log("sp game started");

		StartCoroutine(this.StartTurnWhenDictionaryIsReady());
	}

	IEnumerator StartTurnWhenDictionaryIsReady()
	{
		// Polls once per frame until the dictionary load started in DoStartTurn has finished.
		while (WordDictionaryData.IsProcessingWordList)
		{
			yield return null;
		}

		PopupManager.instance.DestroyLoadingPopup();

        var match = LetrzPersistentData.Instance.MultiplayerMatch;
        if (match != null)
        {
            // The match-start event is sent only while Round is still 0, meaning the player's
            // first round.
            if (match.MyPlayer.Round == 0)
            {

               var gameModeData = new Dictionary<string, object>() { { "GameMode", match.GameMode.ToShortString() } };
                Analytics.CustomEvent("StartMultiplayerMatch", gameModeData);
            }

            var boosters = match.CurrentRound.GetDataOfPlayer(match.MyPlayer).Boosters;

            var boosterData = new Dictionary<string, object>();

            // Every booster type gets an entry, true if used this round and false otherwise, so
            // each StartRound event carries the same keys.
            System.Array array = System.Enum.GetValues(typeof(BackendBoosterTypes));

            foreach (BackendBoosterTypes boosterType in array)
            {
                bool addedIt = false;
                foreach (BackendBoosterTypes usedBooster in boosters)
                {
                    if (boosterType == usedBooster)
                    {
                        addedIt = true;
                        boosterData.Add(boosterType.ToString(), true);
                        break;
                    }
                }

                if (!addedIt)
                {
                    boosterData.Add(boosterType.ToString(), false);
                }
            }

            // Prefers the backend's current server time and falls back to UtcNow.
            DateTime now = LetrzBackend.BackendPlayer.Instance.MatchesCurrentServerTime ?? DateTime.UtcNow;

            TimeSpan timeWaited = new TimeSpan();
            // The wait is measured from the opponent's last play, else this player's, else the
            // match's last update. A 90-second gap gives TimeWaited 1.5.
            if (match.OtherPlayerLastPlayed != null)
            {
                timeWaited = now - (System.DateTime)match.OtherPlayerLastPlayed;
            }
            else if (match.MyPlayerLastPlayed != null)
            {
                timeWaited = now - (System.DateTime)match.MyPlayerLastPlayed;
            }
            else
            {
                timeWaited = now - match.LastUpdated;
            }

            float timeMinutesWaited = (float)timeWaited.TotalMinutes;

            boosterData.Add("TimeWaited", timeMinutesWaited);
            Analytics.CustomEvent("StartRound", boosterData);

            Debug.Log(timeWaited);
        }

        // The singleplayer start is logged whenever a singleplayer game object exists, separately
        // from the match branch above.
        BackendSingleplayerGame game = LetrzPersistentData.Instance.SingleplayerGame;
        if (game != null)
        {
            var gameModeData = new Dictionary<string, object>() { { "GameMode", game.GameMode.ToShortString() } };
            Analytics.CustomEvent("StartSingleplayerGame", gameModeData);
        }

        SceneSwitchManager.instance.SceneSwitch("GameRound");
	}

	void HandleStartSingleplayerGameError(BackendError error)
	{
		if (Debug.isDebugBuild)
			Debug.LogError("sp game start failed: " + error.ToString());
		
		PopupManager.instance.DestroyLoadingPopup();

		string title, text;
		// Title and text come from localized keys under this prefix, chosen by the error.
		error.GetLocalizedMessage("StartRound/StartSingleplayerGame/Errors/", out title, out text);

		string btnPositive = LocalizationManager.GetTranslation("Buttons/Retry");
		string btnNegative = LocalizationManager.GetTranslation("Buttons/Cancel");

		Action onConfirm = this.HandleStartSingleplayerGameErrorConfirm;
		Action onCancel = this.HandleStartSingleplayerGameErrorCancel;

		// For a game already started or completed, Retry becomes Continue, which leaves for
		// MainMenu via CancelTurn, and the cancel label is emptied.
		switch (error.ErrorCode)
		{
			case BackendErrorCodes.ServerErrorSingleplayerGameAlreadyStarted:
			case BackendErrorCodes.ServerErrorSingleplayerGameAlreadyCompleted:
				btnPositive = LocalizationManager.GetTranslation("Buttons/Continue");
				onConfirm = this.CancelTurn;
				btnNegative = string.Empty;
				break;
		}
        PopupManager.instance.CreateStandardPopup(title, text, PopupManager.PopupStyle.horizontalButtons, btnPositive, btnNegative, onConfirm, onCancel);
    }

	/// <summary>
	/// Retry reruns all of StartTurn, including a new loading popup.
	/// </summary>
	void HandleStartSingleplayerGameErrorConfirm()
	{
		this.StartTurn();
	}

	/// <summary>
	/// Does nothing, so cancelling leaves the player on this screen.
	/// </summary>
	void HandleStartSingleplayerGameErrorCancel()
	{
	}

	void HandleStartTurnError(BackendError error)
	{
		if (Debug.isDebugBuild)
			Debug.LogError("turn start failed: " + error.ToString());

		PopupManager.instance.DestroyLoadingPopup();

		string title, text;
		error.GetLocalizedMessage("StartRound/StartTurn/Errors/", out title, out text);

		string btnPositive = LocalizationManager.GetTranslation("Buttons/Retry");
		string btnNegative = LocalizationManager.GetTranslation("Buttons/Cancel");

		Action onConfirm = this.HandleStartTurnErrorConfirm;
		Action onCancel = this.HandleStartTurnErrorCancel;

		// A must-select-boosters error likewise offers Continue back to MainMenu in place of
		// Retry.
		switch (error.ErrorCode)
		{
			case BackendErrorCodes.ServerErrorMustSelectBoosters:
				btnPositive = LocalizationManager.GetTranslation("Buttons/Continue");
				onConfirm = this.CancelTurn;
				btnNegative = string.Empty;
				break;
		}
		PopupManager.instance.CreateStandardPopup(title, text, PopupManager.PopupStyle.horizontalButtons, btnPositive, btnNegative, onConfirm, onCancel);
	}

	void HandleStartTurnErrorConfirm()
	{
		this.StartTurn();
	}

	void HandleStartTurnErrorCancel()
	{
	}

	/// <summary>
	/// Opens the store to buy coins.
	/// </summary>
	void HandleBuyMoreCoins()
	{
        PopupManager.instance.CreateStorePopup(LocalizationManager.GetTranslation("StartRound/Buttons/StoreBack"), this.HandleReturnFromStore);
	}

	/// <summary>
	/// Returns from store.
	/// </summary>
	void HandleReturnFromStore()
	{
        if (Debug.isDebugBuild)
			Debug.Log("Store is done, refresh some stuff");
	}

	/// <summary>
	/// Adds amount to the running cost unless the total would exceed the player's coins. With 100
	/// coins and 80 committed, a 30-coin booster makes 110 and is refused with a popup whose
	/// confirm opens the store. Negative amounts lower the total.
	/// </summary>
	bool UpdateCurrencyAmount(int amount)
	{
		if (this.costs + amount > (int)LetrzBackend.BackendPlayer.Instance.Coins)
		{
            string header = LocalizationManager.GetTranslation("StartRound/NotEnoughCoins/Header");
            string body = LocalizationManager.GetTranslation("StartRound/NotEnoughCoins/Body");
            string btnPositive = LocalizationManager.GetTranslation("StartRound/NotEnoughCoins/Buttons/Confirm");
            string btnNegative = LocalizationManager.GetTranslation("StartRound/NotEnoughCoins/Buttons/Cancel");
            PopupManager.instance.CreateStandardPopup(header, body, PopupManager.PopupStyle.horizontalButtons, btnPositive, btnNegative, HandleBuyMoreCoins);
			return false;
		}

		this.costs += amount;

		if (onUpdateCurrency != null)
			onUpdateCurrency(costs);

		return true;
	}

	/// <summary>
	/// Handles one booster switch. The return value reports whether the change was accepted.
	/// </summary>
	bool OnBoosterToggle(bool state, Boosters.Booster booster)
	{
		if (state)
		{
			this.activeBoosters++;

			// With three boosters on, a fourth raises the count to 4, above the cap, so the count
			// is restored and a popup explains the limit.
			if (this.activeBoosters > this.maxActiveBoosters)
			{
				this.activeBoosters--;

				string header = LocalizationManager.GetTranslation("StartRound/MaxBoosters/Header");
				string body = LocalizationManager.GetTranslation("StartRound/MaxBoosters/Body");
                
                PopupManager.instance.CreateStandardPopup(header, body, PopupManager.PopupStyle.horizontalButtons, LocalizationManager.GetTranslation("Buttons/Continue"), null, null, null);
                return false;
			}

			// The description updates before the coin check, and the count is rolled back if the
			// booster can't be afforded.
			this.visuals.UpdateSelectedBooster(booster.type);

			if (this.UpdateCurrencyAmount(booster.cost))
				return true;

			this.activeBoosters--;
			return false;
		}
		else
		{
			this.visuals.UpdateSelectedBooster(null);

			// Switching off frees a slot and refunds the cost by passing its negative.
			this.activeBoosters--;

			return this.UpdateCurrencyAmount(-booster.cost);
		}
	}
}
