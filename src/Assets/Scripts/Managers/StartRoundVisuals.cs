/*
 * Fills the start-round screen from the current multiplayer match: avatars, names, round headers
 * and header bar settings. It mirrors the running booster cost broadcast by StartRoundManager and
 * shows the description of the selected booster. Its buttons forward to the manager.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using LetrzBackend;

public class StartRoundVisuals : MonoBehaviour 
{
	public StartRoundManager manager;
	
	[Header("Player Data")]
	public AvatarController myImage;
	public AvatarController theirImage;

	public Text myName;
	public Text theirName;

	public Avatars avatars;

	[Header("Currency")]
	public Text currency;

	[Header("Round")]
	public Text header;
	public Text subHeader;

	public Text boosterDescription;

	void Start () 
	{
		var match = LetrzPersistentData.Instance.MultiplayerMatch;
		if (match != null)
		{
			// Avatars get the player objects directly. Names fall back to localized "You" and
			// "Guest" texts when a player or display name is missing.
			this.myImage.UserData = match.MyPlayer;
			this.theirImage.UserData = match.OtherPlayer;

			var myData = match.MyPlayer;
			if (myData != null && !string.IsNullOrEmpty(match.MyPlayer.DisplayName))
			{
				this.myName.text = myData.DisplayName;
			}
			else
			{
				this.myName.text = LocalizationManager.GetTranslation("ProfileMenu/You");
			}
			var theirData = match.OtherPlayer;
			if (theirData != null && !string.IsNullOrEmpty(match.OtherPlayer.DisplayName))
			{
				this.theirName.text = theirData.DisplayName;
			}
			else
			{
				this.theirName.text = LocalizationManager.GetTranslation("ProfileMenu/Guest");
			}

            // Resets the displayed cost to 0 before any booster is toggled.
            OnUpdateCurrency(0);

            HeaderManager.UpdateSettings(new HeaderSettings()
            {
                currency = true,
                Label = LocalizationManager.GetTranslation("StartRound/Header"),
                Icon = HeaderIconsTypes.Back
            });

            // The next round is one past this player's stored round, so a stored Round of 0 puts
            // "1" into every {[ROUND]} placeholder.
            var gameRound = (myData != null ? myData.Round : 0) + 1; 
			this.header.text = LocalizationManager.GetTranslation("StartRound/Headers/StartTurn").Replace("{[ROUND]}", gameRound.ToString());
			this.subHeader.text = LocalizationManager.GetTranslation("StartRound/Headers/StartTurnSub").Replace("{[ROUND]}", gameRound.ToString());
		}
        
        UpdateSelectedBooster(null);
    }

    void Awake()
    {
        // Subscribing in Awake comes before StartRoundManager's Start broadcast, so the initial
        // total is not missed. OnDestroy removes the static subscription.
        StartRoundManager.onUpdateCurrency += OnUpdateCurrency;
    }

    void OnDestroy()
    {
        StartRoundManager.onUpdateCurrency -= OnUpdateCurrency;
    }

    public void Button_StartTurn()
	{
		this.manager.StartTurn();
        GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
    }

	public void Button_CancelTurn()
	{
		this.manager.CancelTurn();
        GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
    }

    void OnUpdateCurrency(int amount)
	{
		this.currency.text = amount.ToString();
	}

	public void UpdateSelectedBooster(BackendBoosterTypes? type)
	{
		if (type != null)
		{
			// The key is built from the enum name. null shows the localized no-selection text
			// instead.
			this.boosterDescription.text = LocalizationManager.GetTranslation("StartRound/Boosters/" + type.ToString());
		}
		else
		{
			this.boosterDescription.text = LocalizationManager.GetTranslation("StartRound/Boosters/NoSelected");
		}
	} 
}
