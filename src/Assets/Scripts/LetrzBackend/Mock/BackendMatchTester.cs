/*
 * Simulates a two-player match on one screen against the mock backend, with one IMGUI panel per
 * player. A panel with no match offers to create one, and that match object is shared by both
 * players, so a move in one panel shows up in the other. MakeMove stores the entered score for the
 * moving player and advances their round. Once no score in the current round is negative,
 * HandleRoundOver awards the round win and opens a fresh round. When a player reaches
 * FirstToRounds round wins, HandleMatchOver records the results and resets the round counters. A
 * score of -1 means the player has not yet played that round.
 */
using UnityEngine;

namespace LetrzBackend.Mock
{
  public class BackendMatchTester : MockBackend
  {

    public MockBackendPlayer playerB;

    /// <summary>
    /// These hold each panel's editable score between GUI passes. They are passed by ref so that
    /// text-field edits persist.
    /// </summary>
    int playerAScore;
    int playerBScore;

    void OnGUI()
    {
      // OnGUI runs several times per frame, so both mock players are initialised again on every
      // pass.
      _Player.InitializeMock();
      playerB.InitializeMock();

      DrawGUI(new Rect(Screen.width * 0f, 0f, Screen.width * 0.4f, Screen.height), _Player, playerB, ref playerAScore);
      DrawGUI(new Rect(Screen.width * 0.6f, 0f, Screen.width * 0.4f, Screen.height), playerB, _Player, ref playerBScore);
    }

    private void DrawGUI(Rect area, MockBackendPlayer player, MockBackendPlayer otherPlayer, ref int score)
    {
      // The inherited Player is switched to the panel being drawn, which means it is playerB once
      // OnGUI finishes.
      Player = player;

      GUILayout.BeginArea(area);
      {
        GUILayout.BeginVertical("box");
        {
          GUILayout.Label("Player: <b>" + player.ID + "</b>");
          // Only the first match is ever shown or played; any further matches are ignored.
          if (player.Matches.Length == 0)
          {
            if (GUILayout.Button("Create Match"))
            {
              CreateMatch(player, otherPlayer);
            }
          }
          else
          {
            GUILayout.Label("Match - active: " + player.Matches[0].IsActive);
            GUILayout.Label(string.Empty);

            // Wins
            GUILayout.Label("<b>Wins</b>");
            GUILayout.Label("Round Wins: " + player.Matches[0].GetPlayer(player.ID).RoundWins);
            GUILayout.Label("Match Wins: " + player.Matches[0].GetPlayer(player.ID).MatchWins);
            GUILayout.Label(string.Empty);

            bool myTurn = player.Matches[0].MyTurn;
            GUILayout.BeginHorizontal();
            if (myTurn)
            {
              // Round counts the moves already made, and MakeMove increments it, so the round
              // about to be played is Round + 1.
              GUILayout.Label("My Turn, round: " + (player.Matches[0].MyPlayer.Round + 1));
            }
            else
            {
              GUILayout.Label("Move made for round: " + player.Matches[0].MyPlayer.Round);
            }

            if (!myTurn)
            {
              GUILayout.Label("Score: " + player.Matches[0].CurrentRound.GetDataOfPlayer(player.Matches[0].MyPlayer).Score);
            }
            GUILayout.EndHorizontal();
            GUILayout.Label(string.Empty);

            if (player.Matches[0].CheckIfPlayerShouldSeeRoundResults(player.Matches[0].MyPlayer))
            {
              GUILayout.Label("<b>SHOW ROUND RESULTS BEFORE NEXT MOVE</b>");

              bool roundWinner = player.Matches[0].PreviousRound.CheckIfPlayerWon(player.Matches[0].MyPlayer);
              if (roundWinner)
              {
                GUILayout.Label("WINNER");
              }
              else
              {
                bool tie = player.Matches[0].PreviousRound.CheckForTie();
                if (!tie)
                {
                  GUILayout.Label("LOSER");
                }
                else
                {
                  GUILayout.Label("TIE!");
                }
              }

              GUILayout.Label("Your score: " + player.Matches[0].PreviousRound.GetDataOfPlayer(player.Matches[0].MyPlayer).Score);
              GUILayout.Label("Other score: " + player.Matches[0].PreviousRound.GetDataOfPlayer(player.Matches[0].OtherPlayer).Score);
              GUILayout.Label(string.Empty);
            }
            if (player.Matches[0].CheckIfPlayerShouldSeeMatchResults(player.Matches[0].MyPlayer))
            {
              GUILayout.Label("<b>SHOW MATCH RESULTS BEFORE NEXT MOVE</b>");

              bool matchWinner = player.Matches[0].PreviousMatch.CheckIfPlayerWon(player.Matches[0].MyPlayer);
              if (matchWinner)
              {
                GUILayout.Label("MATCH WINNER");
              }
              else
              {
                GUILayout.Label("MATCH LOSER");
              }

              GUILayout.Label("My wins: " + player.Matches[0].PreviousMatch.GetResultsOfPlayer(player.Matches[0].MyPlayer).Wins);
              GUILayout.Label("Other wins: " + player.Matches[0].PreviousMatch.GetResultsOfPlayer(player.Matches[0].OtherPlayer).Wins);
              GUILayout.Label(string.Empty);
            }

            // While it is not this player's turn, the button and the score field are drawn
            // disabled. Enabling is restored below so the next panel's controls are not greyed
            // out.
            GUI.enabled = myTurn;
            {
              GUILayout.BeginHorizontal();
              {
                if (GUILayout.Button("Make Move"))
                {
                  MakeMove(player, otherPlayer, score);
                }

                GUILayout.BeginHorizontal();
                {
                  GUILayout.Label("Score:");
                  // Text that does not parse as an int is ignored, and the previous score is kept.
                  string str = GUILayout.TextField(score.ToString());

                  int newScore;
                  if (int.TryParse(str, out newScore))
                  {
                    score = newScore;
                  }
                }
                GUILayout.EndHorizontal();
              }
              GUILayout.EndHorizontal();
            }
            GUI.enabled = true;
          }
        }
        GUILayout.EndVertical();
      }
      GUILayout.EndArea();
    }

    private void CreateMatch(MockBackendPlayer player, MockBackendPlayer otherPlayer)
    {
      MockBackendMatch match = new MockBackendMatch();
      // The match is won by the first player to collect three round wins.
      match.FirstToRounds = 3;
      match.IsActive = true;

      match.Players = new BackendMatchPlayer[]
      {
        new BackendMatchPlayer(player.ID),
        new BackendMatchPlayer(otherPlayer.ID)
      };
      // Both players start at -1, the marker MakeMove treats as "not yet played".
      match.CurrentRound.Players = new BackendMatchRoundPlayerData[]
      {
        new BackendMatchRoundPlayerData()
        {
          PlayerID = player.ID,
          Score = -1
        },
        new BackendMatchRoundPlayerData()
        {
          PlayerID = otherPlayer.ID,
          Score = -1
        },
      };

      // Both players get the same instance, so their panels read and change one shared match.
      player.MockMatches = new MockBackendMatch[] { match };
      otherPlayer.MockMatches = new MockBackendMatch[] { match };

      player.InitializeMock();
      otherPlayer.InitializeMock();
    }

    private void MakeMove(MockBackendPlayer player, MockBackendPlayer otherPlayer, int score)
    {
      BackendMatch match = player.Matches[0];

      // Update Current Round score
      for (int i = 0; i < match.CurrentRound.Players.Length; i++)
      {
        if (match.CurrentRound.Players[i].PlayerID == player.ID)
        {
          // For example, if A enters 5 while B is still at -1, A's entry becomes 5 and the round
          // stays open.
          match.CurrentRound.Players[i].Score = score;
          match.MyPlayer.Round++;
          break;
        }
      }

      // Any negative score keeps the round open, including a negative value typed into the score
      // field.
      bool roundOver = true;
      for (int i = 0; i < match.CurrentRound.Players.Length; i++)
      {
        if (match.CurrentRound.Players[i].Score < 0)
        {
          // Round not over
          roundOver = false;
        }
      }

      if (roundOver)
      {
        HandleRoundOver(player, otherPlayer, match);
      }
    }

    private void HandleRoundOver(MockBackendPlayer player, MockBackendPlayer otherPlayer, BackendMatch match)
    {
      Debug.LogWarning("ROUND OVER");
      // A null result is treated as a draw, and no one is awarded a round win.
      BackendMatchRoundPlayerData highestScore = match.CurrentRound.GetHighestScore();
      if (highestScore != null)
      {
        match.GetPlayer(highestScore.PlayerID).RoundWins++;
      }
      else
      {
        Debug.Log("DRAW/TIE!");
      }

      // New round!
      match.PreviousRound = match.CurrentRound;
      // The finished round is kept as PreviousRound so each panel can show its result. The new
      // round resets both scores to -1.
      match.CurrentRound = new BackendMatchRound();
      match.CurrentRound.Players = new BackendMatchRoundPlayerData[]
      {
        new BackendMatchRoundPlayerData()
        {
          PlayerID = player.ID,
          Score = -1
        },
        new BackendMatchRoundPlayerData()
        {
          PlayerID = otherPlayer.ID,
          Score = -1
        },
      };

      bool matchOver = false;
      BackendMatchPlayer matchWinner = null;
      for (int i = 0; i < match.Players.Length; i++)
      {
        // For example, with FirstToRounds at 3, a player reaching 3 round wins ends the match.
        if (match.Players[i].RoundWins >= match.FirstToRounds)
        {
          // Match over
          matchOver = true;
          matchWinner = match.Players[i];
        }
      }

      if (matchOver)
      {
        HandleMatchOver(player, otherPlayer, match, matchWinner);
      }
    }

    private void HandleMatchOver(MockBackendPlayer player, MockBackendPlayer otherPlayer, BackendMatch match, BackendMatchPlayer matchWinner)
    {
      Debug.LogError("MATCH OVER");
      // MatchWins persists across matches, while RoundWins and Round are cleared below.
      matchWinner.MatchWins++;

      match.PreviousMatch = new BackendMatchResults();
      // The results are created before the reset loop that follows.
      match.PreviousMatch.Results = new BackendMatchPlayerResults[]
      {
        new BackendMatchPlayerResults(match.GetPlayer(player.ID)),
        new BackendMatchPlayerResults(match.GetPlayer(otherPlayer.ID)),
      };

      // Reset
      for (int i = 0; i < match.Players.Length; i++)
      {
        match.Players[i].RoundWins = 0;
        match.Players[i].Round = 0;
      }
    }

  }
}
