/*
 * Drives the create-match screen. On Awake it reads the game mode passed through
 * SceneSwitchManager and subscribes to the friends menu and the header back button. Start then
 * opens either opponent selection for multiplayer modes or the settings panel for single player.
 * CreateMatch checks the chosen opponent, calls the backend for a random or friend match and, on
 * reply, either stores the match and goes to the round start scene or shows a popup and returns to
 * the main menu. Every backend call is bracketed by a loading popup that the success and error
 * handlers both remove.
 */
using UnityEngine;
using LetrzBackend;
using System.Collections;
using System.Collections.Generic;

public class CreateMatchManager : MonoBehaviour
{
    /// <summary>
    /// Used only in the editor, when no game mode arrived through the scene switch.
    /// </summary>
    [SerializeField] private LetrzBackend.BackendGameModes mockSelectedGameMode; 

	public CreateMatchVisuals visuals;
	public FriendsMenuManager friendsMenu;

    public BackendDictionaryLanguages SelectedDictionaryLanguage { get; set; }
    public BackendGameModes SelectedGameMode { get; private set; }

    public BackendUserData SelectedOpponent
    {
		get; private set;
    }
	/// <summary>
	/// NoOpponent and RandomOpponent are placeholder users that are only compared by reference, so
	/// a real friend can never equal them.
	/// </summary>
	public BackendUserData NoOpponent
	{
		get; private set;
	}
	public BackendUserData RandomOpponent
	{
		get; private set;
	}
	
	private void Awake()
	{
		friendsMenu.OnFriendSelected += HandleFriendsMenuFriendSelected;
		friendsMenu.OnRandomSelected += HandleFriendsMenuRandomSelected;

		NoOpponent = new BackendUserData ()
		{
			DisplayName = I2.Loc.LocalizationManager.GetTranslation("CreateMatch/OpponentSelection/NoOpponent"),
			Avatar = BackendUserAvatars.None
		};

		RandomOpponent = new BackendUserData ()
		{
			DisplayName = I2.Loc.LocalizationManager.GetTranslation("CreateMatch/OpponentSelection/RandomOpponent"),
			Avatar = BackendUserAvatars.None
		};

		SelectedOpponent = NoOpponent;

		ReadSelectedGameMode();
        SelectedDictionaryLanguage = WordDictionaryData.LoadedLanguage;

        // Unsubscribed in OnDestroy; the static event would otherwise keep calling into this
        // destroyed object.
        HeaderManager.OnBack += HandleHeaderBack;
	}

    private void OnDestroy()
    {
        HeaderManager.OnBack -= HandleHeaderBack;
    }

    /// <summary>
    /// Returning true consumes the back press: with the friends menu open and an opponent already
    /// chosen, back returns to the settings panel instead of leaving the scene.
    /// </summary>
    private bool HandleHeaderBack()
    {
        if (friendsMenu.Shown && SelectedOpponent != NoOpponent)
        {
            ShowCreateMatch();
            return true;
        }

        return false;
    }

    private void Start()
	{
        if (SelectedGameMode.IsMultiplayer())
        {
            ChooseOpponent();
        }
        else
        {
            ShowCreateSingleplayerGame();
        }
    }


    #region Navigation
    /// <summary>
    /// The scene switch data must be a boxed BackendGameModes; outside the editor, missing data
    /// throws and aborts Awake.
    /// </summary>
    private void ReadSelectedGameMode()
    {
        if (SceneSwitchManager.instance != null && SceneSwitchManager.instance.SceneSwitchData != null)
        {
            SelectedGameMode = (BackendGameModes)SceneSwitchManager.instance.SceneSwitchData;
        }
        else if (Application.isEditor)
        {
            Debug.LogError("[CreateMatch] No selected BackendGameMode found in SceneSwitchManager.instance.SceneSwitchData!");
            SelectedGameMode = mockSelectedGameMode;
        }
        else
        {
            throw new MissingReferenceException("No stored BackendGameModes found!");
        }
    }

	private void UpdateHeader()
	{
		HeaderManager.UpdateSettings(new HeaderSettings
        {
            Label = I2.Loc.LocalizationManager.GetTranslation("CreateMatch/Header"),
            Icon = HeaderIconsTypes.Back
        });
	}
	
	private void ShowCreateSingleplayerGame()
	{
		ShowCreateMatch();
	}

	private void ShowCreateMatch()
	{
		UpdateHeader();

		friendsMenu.Hide();
		visuals.ShowPanel();
	}
			
	public void ChooseOpponent()
	{
		visuals.HidePanel();
		friendsMenu.Show();
	}
	#endregion

	#region Create Match
	/// <summary>
	/// Checks run in order: an opponent is required, an existing match against that opponent with
	/// the same mode and dictionary blocks creation, and only then is the random or friend path
	/// chosen.
	/// </summary>
	public void CreateMatch()
	{
        if (SelectedGameMode.IsMultiplayer())
		{
			if(SelectedOpponent == null || SelectedOpponent == NoOpponent)
			{
				string headerText = I2.Loc.LocalizationManager.GetTranslation("CreateMatch/NoOpponentSelected/Header");
				string bodyText = I2.Loc.LocalizationManager.GetTranslation("CreateMatch/NoOpponentSelected/Body");				

				PopupManager.instance.CreateStandardPopup(
					headerText,
					bodyText,
					PopupManager.PopupStyle.horizontalButtons, I2.Loc.LocalizationManager.GetTranslation("Buttons/Continue")
				);

				return;
			}

			// A non-null result means such a match already exists, so a second one is refused with
			// a popup.
			if(LetrzBackend.BackendPlayer.Instance.GetMatchAgainst(SelectedOpponent, SelectedGameMode, SelectedDictionaryLanguage)
			   != null)
			{
				string title = I2.Loc.LocalizationManager.GetTranslation("CreateMatch/OpponentSelection/MatchAlreadyPresentWithDictionary-Title");
				string body = I2.Loc.LocalizationManager.GetTranslation("CreateMatch/OpponentSelection/MatchAlreadyPresentWithDictionary-Body");
				string button = I2.Loc.LocalizationManager.GetTranslation("Buttons/Continue");
				
				PopupManager.instance.CreateStandardPopup
				(
					title,
					body,
					PopupManager.PopupStyle.horizontalButtons, button
				);

				return;
			}

			if(SelectedOpponent == RandomOpponent)
			{
				CreateMatchMultiplayerRandom();
			}
			else
			{
				CreateMatchMultiplayerFriend();
			}
		}
		else
		{
			CreateSingleplayerGame();
		}
	}

	/// <summary>
	/// Returning to the panel and calling SetDirty lets the visuals show the newly chosen opponent.
	/// </summary>
	private void HandleFriendsMenuFriendSelected( BackendUserData friend )
	{
		SelectedOpponent = friend;

		ShowCreateMatch();
		
		visuals.SetDirty();
	}

	/// <summary>
	/// The passed user is ignored; the RandomOpponent placeholder is stored so CreateMatch routes
	/// to random matchmaking.
	/// </summary>
	private void HandleFriendsMenuRandomSelected( BackendUserData friend )
	{
		SelectedOpponent = RandomOpponent;

		ShowCreateMatch();

		visuals.SetDirty();
	}

	private void CreateMatchMultiplayerRandom()
	{
		PopupManager.instance.CreateLoadingPopup();

        BackendPlayer.CreateRandomMatchParameters parameters = new BackendPlayer.CreateRandomMatchParameters(SelectedDictionaryLanguage, SelectedGameMode);

        BackendPlayer.Instance.CreateRandomMatch(parameters, HandleCreateRandomMatch, HandleCreateRandomMatchError);
	}

	/// <summary>
	/// A null match means the request was accepted without a game yet, and ShowRandomMatchMessage
	/// then picks the queued texts.
	/// </summary>
	private void HandleCreateRandomMatch(BackendMatch match)
	{
		PopupManager.instance.DestroyLoadingPopup();

		if(match != null)
		{
			LetrzPersistentData.Instance.MultiplayerMatch = match;
			NavigateToRoundStart();
		}
		else
		{
			float delayForServerSync = 2.0f;
			float startTime = Time.time;

			ShowRandomMatchMessage(
				match,
				delegate
				{
					// Waits out whatever remains of two seconds since the reply: closing the popup
					// after 0.5 s gives a 1.5 s wait, and after 3 s the value is negative, so no
					// added delay follows.
					float invokeTime = delayForServerSync - (Time.time - startTime);

					Invoke(invokeTime, () => NavigateToMainMenu());
				}
			);
		}
	}

	private void HandleCreateRandomMatchError(BackendError error)
	{
		PopupManager.instance.DestroyLoadingPopup();

		ShowRandomMatchError(error);
	}

	/// <summary>
	/// Builds keys from the match state: a null match yields, for example,
	/// "CreateMatch/CreateRandomMatch/Success/MatchQueued-Title".
	/// </summary>
	private void ShowRandomMatchMessage(BackendMatch match, System.Action callback = null)
	{
		string title = I2.Loc.LocalizationManager.GetTranslation(
			"CreateMatch/CreateRandomMatch/Success/" + (match != null ? "MatchCreated" : "MatchQueued") + "-Title"
		);
		string content = I2.Loc.LocalizationManager.GetTranslation(
			"CreateMatch/CreateRandomMatch/Success/" + (match != null ? "MatchCreated" : "MatchQueued") + "-Body"
		);
		string button = I2.Loc.LocalizationManager.GetTranslation("Buttons/Continue");

		PopupManager.instance.CreateStandardPopup(
			title,
			content,
			PopupManager.PopupStyle.horizontalButtons, button, null, callback
		);
	}

	private void ShowRandomMatchError(BackendError error)
	{
		string title;
		string content;
		// The error fills both texts, using the given prefix to choose this screen's localization
		// keys.
		error.GetLocalizedMessage("CreateMatch/CreateRandomMatch/Errors/", out title, out content);
		string label = I2.Loc.LocalizationManager.GetTranslation("Buttons/Continue");

        PopupManager.instance.CreateStandardPopup(title, content, PopupManager.PopupStyle.horizontalButtons, label);
	}

	private void CreateMatchMultiplayerFriend()
	{
		PopupManager.instance.CreateLoadingPopup();

        // The opponent's ID, mode, dictionary language and the fixed creation ID "FRD" are all
        // sent with the request.
        BackendPlayer.CreateMatchParameters parameters = new BackendPlayer.CreateMatchParameters(SelectedOpponent.ID);
        parameters.GameMode = SelectedGameMode;
        parameters.MatchCreationID = "FRD";
        parameters.DictionaryLanguage = SelectedDictionaryLanguage;
        
        BackendPlayer.Instance.CreateMatch(parameters, HandleCreateFriendMatch, HandleCreateFriendMatchError);
	}
	
	private void HandleCreateFriendMatch(BackendMatch match)
	{
		PopupManager.instance.DestroyLoadingPopup();

		if(match != null)
		{
			LetrzPersistentData.Instance.MultiplayerMatch = match;

			NavigateToRoundStart();
		}
		else
		{
			// we dont have matchdata so that there is no start button
			ShowCreateFriendMatchSuccess(() => NavigateToMainMenu());
		}
	}

	private void ShowCreateFriendMatchSuccess(System.Action callback)
	{
		string title = I2.Loc.LocalizationManager.GetTranslation("CreateFriendMatch/Success/MatchCreated-Title");
		string content = I2.Loc.LocalizationManager.GetTranslation("CreateFriendMatch/Success/MatchCreated-Body");
		string button = I2.Loc.LocalizationManager.GetTranslation("Buttons/Continue");

		PopupManager.instance.CreateStandardPopup(
			title,
			content,
			PopupManager.PopupStyle.horizontalButtons, button, null, callback
		);
	}

	private void HandleCreateFriendMatchError(BackendError error)
	{
		PopupManager.instance.DestroyLoadingPopup();

		ShowCreateFriendMatchError(error);
	}

	private void ShowCreateFriendMatchError(BackendError error)
	{
		string title;
		string content;
		error.GetLocalizedMessage("CreateMatch/CreateFriendMatch/Errors/", out title, out content);
		var label = I2.Loc.LocalizationManager.GetTranslation("Buttons/Continue");
		
		PopupManager.instance.CreateStandardPopup(
			title,
			content,
			PopupManager.PopupStyle.horizontalButtons, label
		);
	}

	/// <summary>
	/// Single player needs no opponent; CreateMatchUtility calls back when the game is ready.
	/// </summary>
	private void CreateSingleplayerGame()
	{
        CreateMatchUtility.CreateSingleplayerGame(SelectedGameMode, SelectedDictionaryLanguage, HandleCreateSingleplayerGame);
	}

	private void HandleCreateSingleplayerGame()
	{
		NavigateToRoundStart();
    }
	#endregion

	#region SceneSwitches
	private void NavigateToMainMenu()
	{
		SceneSwitchManager.instance.SceneSwitch("MainMenu", null);
	}

	private void NavigateToRoundStart()
	{
		SceneSwitchManager.instance.SceneSwitch("StartRound", null);
	}
	#endregion
	
	/// <summary>
	/// Unlike MonoBehaviour.Invoke, takes a delegate; it runs as a coroutine on this component, so
	/// deactivating or destroying the object cancels it.
	/// </summary>
	private void Invoke(float time, System.Action onInvoked)
	{
		StartCoroutine(RunInvoke(time, onInvoked));
	}

	private IEnumerator RunInvoke(float time, System.Action onInvoked)
	{
		yield return new WaitForSeconds(time);
		
		if(onInvoked != null)
		{
			onInvoked();
		}
	}
}
