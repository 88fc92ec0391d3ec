/*
 * Fills the round results screen each time it is enabled, both for a finished round and for one
 * still waiting on the opponent. controller.RoundOver picks the data source. A finished round uses
 * the previous round, with win, tie or loss headers and winner visuals; otherwise the current
 * round is used, with waiting headers. Both players' scores, their played words with highlighted
 * round letters, and their used boosters are then drawn from that round. ShareRoundResult picks
 * the round the same way before sharing a screenshot, and EndRoundBlitzVisuals reuses
 * HighLightLetters.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using LetrzBackend;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class RoundResultsVisuals : WinResultsVisuals
{
    [Header("Round Results")]
    public Text myScore;

    public Text otherScore;
    public Text myTopWords;
    public Text otherTopWords;

    [Space(8)]
    public BoosterToggle[] myBoosters;
    public BoosterToggle[] otherBoosters;

    [Space(8)]
    public GameObject opponentResultsContainer;

    public GameObject waitingForOpponentContainer;



    void OnEnable()
    {
        SetNamesAndImages();

        var match = LetrzPersistentData.Instance.MultiplayerMatch;
        LetrzBackend.BackendMatchRound round = null;

        // Everything is hidden first, so that only the containers matching this state show, even
        // when the screen is enabled again.
        opponentResultsContainer.SetActive(false);
        waitingForOpponentContainer.SetActive(false);
        DisableWinnerVisuals();

        // When RoundOver is set, the round just finished is already the previous round; otherwise
        // the current round still holds my submitted data.
        if (controller.RoundOver)
        {
            round = match.PreviousRound;

            bool iWon = round.CheckIfPlayerWon(match.MyPlayer);

            if (iWon)
            {
                topHeader.text = LocalizationManager.GetTranslation("EndRound/Headers/Round/YouWin");
                bottomHeader.text = LocalizationManager.GetTranslation("EndRound/Headers/Round/YouWinSub");
                SetMeAsWinner(LetrzBackend.Backend.Instance.Settings.MultiplayerMatch.ROUND_WIN_COINS);
            }
            else if (round.CheckForTie())
            {
                topHeader.text = LocalizationManager.GetTranslation("EndRound/Headers/Round/Tie");
                bottomHeader.text = LocalizationManager.GetTranslation("EndRound/Headers/Round/TieSub");
            }
            else
            {
                topHeader.text = LocalizationManager.GetTranslation("EndRound/Headers/Round/YouLost");
                bottomHeader.text = LocalizationManager.GetTranslation("EndRound/Headers/Round/YouLostSub");
                SetOtherAsWinner();
            }

            // The opponent container is shown only for a finished round.
            opponentResultsContainer.SetActive(true);
        }
        else
        {
            round = match.CurrentRound;

            topHeader.text = LocalizationManager.GetTranslation("EndRound/Headers/Round/WaitingForOpponent");
            bottomHeader.text = LocalizationManager.GetTranslation("EndRound/Headers/Round/WaitingForOpponentSub");
            waitingForOpponentContainer.SetActive(true);
        }

        
        // player data

        myScore.text = round.GetDataOfPlayer(match.MyPlayer).Score.ToString();

        otherScore.text = round.GetDataOfPlayer(match.OtherPlayer).Score.ToString();




        myTopWords.text = string.Empty;

        // Each word goes on its own line, highlighted with that player's round letters; the final
        // newline is trimmed afterwards.
        foreach (BackendMatchRoundPlayerData.WordData wd in round.GetDataOfPlayer(match.MyPlayer).PlayedWords)
        {
            myTopWords.text += HighLightLetters(wd.Word, round.GetDataOfPlayer(match.MyPlayer).Letters) + "\n";
        }
        myTopWords.text = myTopWords.text.Trim('\n', '\r');

        otherTopWords.text = string.Empty;

        foreach (BackendMatchRoundPlayerData.WordData wd in round.GetDataOfPlayer(match.OtherPlayer).PlayedWords)
        {
            otherTopWords.text += HighLightLetters(wd.Word, round.GetDataOfPlayer(match.OtherPlayer).Letters) + "\n";
        }
        otherTopWords.text = otherTopWords.text.Trim('\n', '\r');


        // Every toggle is hidden first and shown again only if its type is in the player's booster
        // list, e.g. a list with one type shows just that type's toggle.
        for (int i = 0; i < myBoosters.Length; i++)
        {
            myBoosters[i].gameObject.SetActive(false);

            var playerBoosters = round.GetDataOfPlayer(match.MyPlayer).Boosters;
            for (int b = 0; b < playerBoosters.Length; b++)
            {
                if (myBoosters[i].type == playerBoosters[b])
                {
                    myBoosters[i].gameObject.SetActive(true);
                    break;
                }
            }
        }

        for (int i = 0; i < otherBoosters.Length; i++)
        {
            otherBoosters[i].gameObject.SetActive(false);

            var playerBoosters = round.GetDataOfPlayer(match.OtherPlayer).Boosters;
            for (int b = 0; b < playerBoosters.Length; b++)
            {
                if (otherBoosters[i].type == playerBoosters[b])
                {
                    otherBoosters[i].gameObject.SetActive(true);
                    break;
                }
            }
        }

    }

    /// <summary>
    /// Upper-cases the word and wraps in a color tag the first character equal to letters[0], then
    /// the first later character equal to letters[1]; all others are copied plain. letters needs at
    /// least two characters and is compared as is, so lowercase letters never match. Example:
    /// "banana" with "AN" gives B, colored A, colored N, then ANA. With "AA", the first two A's are
    /// both colored.
    /// </summary>
    public static string HighLightLetters(string input, string letters)
    {
        string returnValue = string.Empty;
        string inputU = input.ToUpper();

        bool foundFirst = false;
        bool foundSecond = false;

        for (int i = 0; i < inputU.Length; i++)
        {
            // foundFirst must be set before letters[1] can match, so a letters[1] that appears
            // earlier in the word stays plain.
            if (!foundFirst && inputU[i] == letters[0])
            {
                foundFirst = true;
                returnValue += "<color=#F17B00FF>" + inputU[i] + "</color>";
            }
            else if (foundFirst && !foundSecond && inputU[i] == letters[1])
            {
                foundSecond = true;
                returnValue += "<color=#F17B00FF>" + inputU[i] + "</color>";
            }
            else
            {
                returnValue += inputU[i];
            }
        }
        return returnValue;
    }

    public void ShareRoundResult()
    {
        var match = LetrzPersistentData.Instance.MultiplayerMatch;
        LetrzBackend.BackendMatchRound round = null;

        // Picks the round exactly as OnEnable does, so the shared score matches the one on screen.
        if (controller.RoundOver)
        {
            round = match.PreviousRound;
        }
        else
        {
            round = match.CurrentRound;
        }

        string scoreString = "{[SCORE]}";
        string playerNameString = "{[PLAYERNAME]}";

        string playerName = LetrzBackend.BackendPlayer.Instance.DisplayName ?? "Gast";

        // Only my own score goes into the share text.
        var scoreSub = round != null ? round.GetDataOfPlayer(match.MyPlayer).Score.ToString() : "?";
        
        var shareText = LocalizationManager.GetTranslation("Email/Share/InviteRoundResult").Replace(playerNameString,playerName).Replace(scoreString,scoreSub) ;
                
        var shareData = new Dictionary<string, object>();

        shareData.Add("ShareVia", "Unknown");
        shareData.Add("ShareType", "ROUND");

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
