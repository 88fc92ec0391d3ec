/*
 * IMGUI debug screen for looking up a match between two players. The user enters two player IDs
 * and picks a game mode, then fetches display names or the match data from Backend.Instance. Every
 * request first goes through Login, which logs in anonymously only when needed. Each operation
 * keeps a busy flag and its last error, so the GUI shows progress or the failure and blocks
 * duplicate requests. The match ID is built from the sorted IDs plus the mode's short string, so
 * it does not matter which field holds which player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LetrzBackend.Utils
{
  public class BackendMatchViewer : MonoBehaviour
  {

    [Serializable]
    public class Player
    {
      public string name;
      public string id;

      /// <summary>
      /// These are properties, which Unity does not serialize, so they are runtime state only.
      /// </summary>
      public bool retrievingName { get; set; }
      public BackendError retrieveNameErr { get; set; }

      public void RetrieveName(BackendMatchViewer viewer)
      {
        // A second click while a lookup is pending is ignored.
        if (retrievingName)
        {
          return;
        }
        retrievingName = true;
        retrieveNameErr = null;

        viewer.Login(
          delegate
          {
            Backend.Instance.GetUserData(id,
              delegate (BackendUserData user)
              {
                retrievingName = false;
                retrieveNameErr = null;
                name = user.DisplayName;
              },
              OnRetrieveNameErr,
              true);
          },
          OnRetrieveNameErr);
      }

      /// <summary>
      /// This handles failures from both the login and the user lookup. It clears the busy flag so
      /// the button comes back.
      /// </summary>
      private void OnRetrieveNameErr(BackendError err)
      {
        retrievingName = false;
        retrieveNameErr = err;
      }
    }

    public Player playerA = new Player();
    public Player playerB = new Player();
    public BackendGameModes gameMode;
    public BackendMatch match = new BackendMatch();

    /// <summary>
    /// loggingIn stops overlapping logins. retrievingMatch and retrieveMatchError drive the match
    /// panel.
    /// </summary>
    bool loggingIn;
    bool retrievingMatch;
    BackendError retrieveMatchError;

    void OnGUI()
    {
      GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
      RenderPlayer("A", playerA);
      RenderPlayer("B", playerB);

      RenderGameModes();
      RenderMatchMethods();

      GUILayout.EndArea();

      // This is drawn after the main area closes, in its own full-screen area on top of the other
      // panels.
      RenderLoginStatus();
    }

    void RenderLoginStatus()
    {
      if (loggingIn)
      {
        GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
        GUILayout.BeginVertical("box");

        GUILayout.Label("Loggin in...", GUILayout.MaxWidth(Screen.width), GUILayout.MaxHeight(Screen.height));

        GUILayout.EndVertical();
        GUILayout.EndArea();
      }
    }

    void RenderPlayer(string suffix, Player player)
    {
      GUILayout.BeginVertical("box");
      GUILayout.Label(string.Format("Player {0}", suffix));

      GUILayout.BeginHorizontal();
      GUILayout.Label("Name", GUILayout.Width(50));
      GUILayout.Label(player.name);
      GUILayout.EndHorizontal();

      GUILayout.BeginHorizontal();
      GUILayout.Label("ID", GUILayout.Width(50));
      // The ID is edited in place on every GUI pass.
      player.id = GUILayout.TextField(player.id);
      GUILayout.EndHorizontal();

      if (player.retrievingName)
      {
        GUILayout.Label(string.Format("Retrieving DisplayName..."));
      }
      else
      {
        if (player.retrieveNameErr != null)
        {
          GUILayout.Label(string.Format("Error: {0} ({1}) - {2}", player.retrieveNameErr.ErrorCodeString, player.retrieveNameErr.ErrorCode, player.retrieveNameErr.ErrorMessage));
        }

        if (GUILayout.Button("Retrieve DisplayName"))
        {
          player.RetrieveName(this);
        }
      }

      GUILayout.EndVertical();
    }

    void RenderGameModes()
    {
      GUILayout.BeginVertical("box");

      GUILayout.Label(string.Format("GameMode: {0}", gameMode.ToString()));

      // The buttons come from the enum's names, so every mode gets a button, and Enum.Parse turns
      // the clicked name back into the value.
      string[] gameModes = Enum.GetNames(typeof(BackendGameModes));
      for (int i = 0; i < gameModes.Length; i++)
      {
        string gameModeString = gameModes[i];
        if (GUILayout.Button(gameModeString))
        {
          gameMode = (BackendGameModes)Enum.Parse(typeof(BackendGameModes), gameModeString);
        }
      }

      GUILayout.EndVertical();
    }

    void RenderMatchMethods()
    {
      GUILayout.BeginVertical("box");

      GUILayout.Label(string.Format("Match"));

      if (retrievingMatch)
      {
        GUILayout.Label(string.Format("Retrieving Data..."));
      }
      else
      {
        if (retrieveMatchError != null)
        {
          GUILayout.Label(string.Format("Error: {0} ({1}) - {2}", retrieveMatchError.ErrorCodeString, retrieveMatchError.ErrorCode, retrieveMatchError.ErrorMessage));
        }

        if (GUILayout.Button("Retrieve Data"))
        {
          GetMatch();
        }
      }

      GUILayout.EndVertical();
    }

    void GetMatch()
    {
      if (retrievingMatch)
      {
        return;
      }
      retrievingMatch = true;
      retrieveMatchError = null;

      Login(delegate ()
      {
        // For example, IDs "zed" and "amy" in either field both give "amy_zed_" followed by the
        // mode's short string.
        List<string> playerIDs = new List<string> { playerA.id, playerB.id };
        playerIDs.Sort();
        match.ID = string.Format("{0}_{1}_{2}", playerIDs[0], playerIDs[1], gameMode.ToShortString());

        match.GetData(OnGetMatch, OnGetMatchErr);
      },
      OnGetMatchErr);
    }
    void OnGetMatch()
    {
      retrievingMatch = false;
      retrieveMatchError = null;
    }
    void OnGetMatchErr(BackendError err)
    {
      retrievingMatch = false;
      retrieveMatchError = err;
    }

    void Login(Action onSuccess, Backend.ErrorDelegate onErr)
    {
      if (loggingIn)
      {
        // A request made during a pending login fails at once and is not queued. The caller's
        // error handler then clears its own busy flag.
        onErr(new BackendError("LoginInProgress", "Still logging in, try again"));
        return;
      }
      if (!Backend.Instance.LoggedIn)
      {
        loggingIn = true;

        // Both callbacks clear loggingIn before handing on, so a later Login is not rejected.
        Backend.Instance.LoginAnonymous("matchviewer", true,
          delegate ()
          {
            loggingIn = false;
            onSuccess();
          },
          delegate(BackendError err)
          {
            loggingIn = false;
            onErr(err);
          });
      }
      else
      {
        // When already logged in, onSuccess runs synchronously.
        onSuccess();
      }
    }

  }
}
