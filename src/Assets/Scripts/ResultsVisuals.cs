/*
 * Base for the multiplayer results screens. It holds the player and header widgets, forwards the
 * continue button to the results controller, and fills both players' names and avatars from the
 * stored match.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using LetrzBackend;
using GarraliaAudioManager;


public class ResultsVisuals : MonoBehaviour
{
    public ResultsController controller;

    [Header("Player Data")]
    public AvatarController myImage;

    public AvatarController theirImage;
    public Text myName;
    public Text theirName;
    public Avatars avatars;

	[Header("Headers")]
    public Text topHeader;

    public Text bottomHeader;

    public void Button_Continue()
    {
        controller.Continue();
        AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
    }

    protected void SetNamesAndImages()
    {
        var match = LetrzPersistentData.Instance.MultiplayerMatch;

        myImage.UserData = match.MyPlayer;
        theirImage.UserData = match.OtherPlayer;

        // An empty name falls back to a localized term: "ProfileMenu/You" for me and
        // "ProfileMenu/Guest" for the opponent.
        if(!string.IsNullOrEmpty(match.MyPlayer.DisplayName))
        {
            myName.text = match.MyPlayer.DisplayName;
        }
        else
        {
            myName.text = LocalizationManager.GetTranslation("ProfileMenu/You");
        }


        if(!string.IsNullOrEmpty(match.OtherPlayer.DisplayName))
        {
            theirName.text = match.OtherPlayer.DisplayName;
        }
        else
        {
            theirName.text = LocalizationManager.GetTranslation("ProfileMenu/Guest");
        }

    }


}
