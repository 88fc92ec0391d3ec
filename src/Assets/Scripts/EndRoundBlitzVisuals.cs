/*
 * Fills the single-player end screen from the backend player and the stored single-player game,
 * then lets the player share that result. Start runs once. It sets the avatar and the name, using
 * the localized "ProfileMenu/You" term when the display name is empty. It then sets the score and
 * the played words, with the round letters highlighted by RoundResultsVisuals.HighLightLetters.
 * ShareBlitzResult fills the placeholders of a localized share text, logs an analytics share
 * event, and shares a screenshot of the screenshotArea rectangle.
 */
using UnityEngine;
using UnityEngine.UI;
using LetrzBackend;
using UnityEngine.Analytics;
using System.Collections.Generic;
using I2.Loc;

public class EndRoundBlitzVisuals : MonoBehaviour
{
    public AvatarController avatar;

    public Text userName;
    public Text score;
    public Text topWords;

    public RectTransform screenshotArea;
    public ScrollRect scrollArea;

    void Start()
    {
		BackendPlayer player = Backend.Instance.Player;

        avatar.UserData = player;

        userName.text = string.Empty;

        if(!string.IsNullOrEmpty(player.DisplayName))
        {
            userName.text = player.DisplayName;
        }
        else
        {
            userName.text = LocalizationManager.GetTranslation("ProfileMenu/You");
        }

        BackendSingleplayerGame game = LetrzPersistentData.Instance.SingleplayerGame;

        score.text = game.Score.ToString();

        topWords.text = string.Empty;

        if(game.PlayedWords != null)
        {
            for (int i = 0; i < game.PlayedWords.Length; i++)
            {
                // Each word goes on its own line, highlighted with the game's letters; a null
                // PlayedWords array leaves the text empty.
                topWords.text += HighlightLetters(game.PlayedWords[i].Word, game.Letters) + "\n";
            }
        }
        // Removes the newline left after the last word, so the list doesn't end with an empty
        // line.
        topWords.text = topWords.text.Trim('\n', '\r');
    }

    private string HighlightLetters(string word, string letters)
    {
        return RoundResultsVisuals.HighLightLetters(word, letters);
    }

    public void ShareBlitzResult()
    {
        // Email first
        BackendSingleplayerGame game = LetrzPersistentData.Instance.SingleplayerGame;

        string scoreString = "{[SCORE]}";
        string playerNameString = "{[PLAYERNAME]}";

        // Falls back to a fixed name only when DisplayName is null; an empty name is kept as is.
        string playerName = BackendPlayer.Instance.DisplayName ?? "Gast";

        var scoreSub = game != null ? game.Score.ToString() : "?";

        // Replaces the {[PLAYERNAME]} and {[SCORE]} placeholders in the localized text, e.g. a
        // score of 120 turns {[SCORE]} into 120, or "?" when no game is stored.
        var shareText = LocalizationManager.GetTranslation("Email/Share/InviteBlitzResult").Replace(playerNameString,playerName).Replace(scoreString,scoreSub) ;

        var shareData = new Dictionary<string, object>();

        shareData.Add("ShareVia", "Unknown");
        shareData.Add("ShareType", "BLITZ");

        Analytics.CustomEvent("ShareEvent", shareData);


        //Screenshot last
        Vector3[] v = new Vector3[4];

        // GetWorldCorners fills the corners clockwise from bottom-left, so v[0] is bottom-left and
        // v[2] top-right, and their difference is the area's width and height.
        screenshotArea.GetWorldCorners(v);

        Vector3 size = v[2] - v[0];

        Rect recToShare = new Rect(v[0].x, v[0].y, size.x, size.y);

        // Scrolls the list back to the top before the capture, so the screenshot starts at the
        // first entry.
        scrollArea.verticalNormalizedPosition = 1f;

        NativeShare.ShareAreaScreenshot("LetrzSS", shareText, string.Empty, LocalizationManager.GetTranslation("Email/Share/InviteChooser"), this, recToShare, LocalizationManager.GetTranslation("Email/Share/InviteHeader"));
    }
}
