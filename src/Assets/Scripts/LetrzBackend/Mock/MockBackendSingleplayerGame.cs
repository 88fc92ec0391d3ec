using System;
using UnityEngine;

using LetrzBackend;

namespace LetrzBackend.Mock
{
  [Serializable]
  public class MockBackendSingleplayerGame : BackendSingleplayerGame
  {

    public bool startGameSuccessful;
    public BackendError startGameError;

		[Space(8f)]
    public bool endGameSuccessful;
    public BackendError endGameError;

    /// <summary>
    /// Handlers run immediately inside this call, before it returns.
    /// </summary>
    public override void StartGame(StartGameParameters parameters, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
    {
      if (startGameSuccessful)
      {
        if (successHandler != null)
        {
          successHandler();
        }
      }
      else
      {
        if (errorHandler != null)
        {
          errorHandler(startGameError);
        }
      }
    }

    public override void EndGame(EndGameParameters parameters, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
    {
      if (endGameSuccessful)
      {
        if (successHandler != null)
        {
          successHandler();
        }
      }
      else
      {
        if (errorHandler != null)
        {
          errorHandler(endGameError);
        }
      }
    }

  }
}
