using I2.Loc;
using LetrzBackend;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class for adjusting the visuals of the CreateMatch menu
/// </summary>
public class CreateMatchVisuals : MonoBehaviour
{
	/// <summary>
	/// Reference to the parent control
	/// </summary>
	public CreateMatchManager manager;

	[Space]

	/// <summary>
	/// Reference to the parent panel
	/// </summary>
	public GameObject parentPanel;

	/// <summary>
	/// Reference to the multiplayer panel
	/// </summary>
	public GameObject multiplayerPanel;

	/// <summary>
	/// Reference to the singleplayer panel
	/// </summary>
	public GameObject singleplayerPanel;

	[Space]

	/// <summary>
	/// Reference to my <see cref="AvatarController"/>
	/// </summary>
	public AvatarController myAvatar;

	/// <summary>
	/// Reference to my <see cref="Text"/>
	/// </summary>
	public Text myName;

	[Space]

	/// <summary>
	/// Reference to the other <see cref="AvatarController"/>
	/// </summary>
	public AvatarController otherAvatar;

	/// <summary>
	/// Reference to the other <see cref="Text"/>
	/// </summary>
	public Text otherName;

	[Space]

	/// <summary>
	/// Reference to the random opponent container
	/// </summary>
	public GameObject randomOpponentContainer;

	[Space]

	/// <summary>
	/// Reference to the dictionary icon
	/// </summary>
	public Image dictionaryIcon;

	/// <summary>
	/// Reference to the dictionary label
	/// </summary>
	public Text dictionaryLabel;

	/// <summary>
	/// Called by Unity
	/// </summary>
	void Start()
	{
		// SetDirty reads myAvatar.UserData.DisplayName, so the player's own data must be assigned
		// before SetDirty runs.
		myAvatar.UserData = BackendPlayer.Instance;

		// Set the visuals as dirty - we need them once
		SetDirty();

		// Show and hide multiplayer / singleplayer panel
		bool isMp = BackendGameModesUtils.IsMultiplayer(manager.SelectedGameMode);

		// Exactly one of the two panels is active, chosen by whether the selected game mode is
		// multiplayer.
		multiplayerPanel.SetActive(isMp);
		singleplayerPanel.SetActive(!isMp);
	}

	/// <summary>
	/// Set visuals dirty for a visual refresh
	/// </summary>
	public void SetDirty()
	{
		// Other player avatar
		otherAvatar.UserData = manager.SelectedOpponent;

		 // My name
		myName.text = myAvatar.UserData.DisplayName;

		// A player without a display name is labelled with the localized "You" text.
		if (string.IsNullOrEmpty (myName.text))
		{
			myName.text = LocalizationManager.GetTranslation("CreateMatch/You");
		}

		// Set name for other player
		otherName.text = otherAvatar.UserData.DisplayName;

		if (string.IsNullOrEmpty(otherName.text))
		{
			// An opponent without a display name is shown as a guest.
			otherName.text = LocalizationManager.GetTranslation("ProfileMenu/Guest");
		}

		// Show random icon if selected
		randomOpponentContainer.SetActive(manager.SelectedOpponent == manager.RandomOpponent);

		// With the random opponent selected, the avatar image is hidden so that only the random
		// opponent container shows.
		if (randomOpponentContainer.activeSelf)
		{
			otherAvatar.visuals.avatarImage.gameObject.SetActive(false);
		}

		// Set dictionary
		dictionaryIcon.sprite = Icons.Instance.GetIcon(Icons.Instance.GetFlagIconType(manager.SelectedDictionaryLanguage));
		// If no flag sprite exists for the selected language, the icon is hidden rather than left
		// empty.
		dictionaryIcon.gameObject.SetActive(dictionaryIcon.sprite != null);

		dictionaryLabel.text = BackendDictionaryLanguagesUtils.ToLocalizedString(manager.SelectedDictionaryLanguage);
	}
	
	/// <summary>
	/// Shows the panel
	/// </summary>
	public void ShowPanel()
	{
		parentPanel.SetActive(true);
	}

	/// <summary>
	/// Hides the panel
	/// </summary>
	public void HidePanel()
	{
		parentPanel.SetActive(false);
	}

	/// <summary>
	/// Call this from a button to select an opponent
	/// </summary>
	public void Button_ChooseOpponent()
	{
		manager.ChooseOpponent();

		GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
	}

	/// <summary>
	/// Call this from a button to create the match
	/// </summary>
	public void Button_CreateMatch()
	{
		manager.CreateMatch();

		GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
	}

	/// <summary>
	/// Call this from a button to select the dictionary
	/// </summary>
	public void Button_DictionaryLanguageSelection()
	{
		GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);

		CreateMatchUtility.ShowDictionaryLanguageSelection((BackendDictionaryLanguages selectedDictLanguage) =>
		{
			// SetDirty reads the language from manager, so it has to be stored before the refresh.
			manager.SelectedDictionaryLanguage = selectedDictLanguage;

			SetDirty();
		});
	}
}
