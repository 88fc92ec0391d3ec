/*
 * Fills the match results screen each time it is enabled, and shares the match score. OnEnable
 * sets names and avatars through the base class and chooses the win or loss headers from the
 * previous round's winner. It shows each player's win count from the previous match and switches
 * on the winner visuals, with the match coin reward for a win. ShareMatchResult fills a localized
 * share text with the player name and both win counts, logs an analytics event, and shares a
 * screenshot of screenshotArea.
 */
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;
using GarraliaAudioManager;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class MatchResultsVisuals : WinResultsVisuals
{
    [Header("Match Results visuals")]
    public Text myScore;
    public Text otherScore;


    void OnEnable()
    {
        SetNamesAndImages();

        var match = LetrzPersistentData.Instance.MultiplayerMatch;

        // iWon drives both the headers and the winner visuals below.
        bool iWon = match.PreviousRound.CheckIfPlayerWon(match.MyPlayer);

        if (iWon)
        {
            this.topHeader.text = LocalizationManager.GetTranslation("EndRound/Headers/Match/YouWin");
            this.bottomHeader.text = LocalizationManager.GetTranslation("EndRound/Headers/Match/YouWinSub");
        }
        else
        {
            this.topHeader.text = LocalizationManager.GetTranslation("EndRound/Headers/Match/YouLost");
            this.bottomHeader.text = LocalizationManager.GetTranslation("EndRound/Headers/Match/YouLostSub");
        }

        myScore.text = match.PreviousMatch.GetResultsOfPlayer(match.MyPlayer).Wins.ToString();
        otherScore.text = match.PreviousMatch.GetResultsOfPlayer(match.OtherPlayer).Wins.ToString();


        // Both winner containers are reset first, because OnEnable runs on every enable and only
        // one side is switched on afterwards.
        DisableWinnerVisuals();

        if (iWon)
        {
            SetMeAsWinner(LetrzBackend.Backend.Instance.Settings.MultiplayerMatch.MATCH_WIN_COINS);
        }
        else
        {
            SetOtherAsWinner();
        }
    }

    public void ShareMatchResult()
    {
        var match = LetrzPersistentData.Instance.MultiplayerMatch;

        string scoreString = "{[SCORE]}";
        string playerNameString = "{[PLAYERNAME]}";

        string playerName = LetrzBackend.BackendPlayer.Instance.DisplayName ?? "Gast";

        // My wins come first, then the opponent's, e.g. 3 and 1 give "3-1".
        var scoreSub = match.PreviousMatch.GetResultsOfPlayer(match.MyPlayer).Wins.ToString() + "-" + 
            match.PreviousMatch.GetResultsOfPlayer(match.OtherPlayer).Wins.ToString();
        
        var shareText = LocalizationManager.GetTranslation("Email/Share/InviteMatchResult").Replace(playerNameString,playerName).Replace(scoreString,scoreSub) ;
                
        var shareData = new Dictionary<string, object>();

        shareData.Add("ShareVia", "Unknown");
        shareData.Add("ShareType", "MATCH");

        Analytics.CustomEvent("ShareEvent", shareData);

        Vector3[] v = new Vector3[4];

        screenshotArea.GetWorldCorners(v);

        Vector3 size = v[2] - v[0];

        Rect recToShare = new Rect(v[0].x, v[0].y, size.x, size.y); 


        // Scrolls back to the top before the capture, so the screenshot starts at the first entry.
        scrollArea.verticalNormalizedPosition = 1f;

        NativeShare.ShareAreaScreenshot("LetrzSS", shareText, string.Empty, LocalizationManager.GetTranslation("Email/Share/InviteChooser"), this, recToShare, LocalizationManager.GetTranslation("Email/Share/InviteHeader"));

    
    }


}
