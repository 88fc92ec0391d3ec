/*
 * Singleton that survives scene loads and holds the session about to be played. That session is
 * either a multiplayer match with its round data or a singleplayer game, never both, because each
 * setter clears the other. GameMode and DictionaryLanguage are read from whichever one is set.
 * Instance finds an existing component or creates one, and Awake keeps the first instance while
 * destroying any later duplicates.
 */
using UnityEngine;

using LetrzBackend;

public class LetrzPersistentData : MonoBehaviour
{

  // Static singleton property
  public static LetrzPersistentData Instance
  {
    get
    {
      if (mInstance == null)
      {
        // Search for existing instance.
        mInstance = (LetrzPersistentData)FindObjectOfType(typeof(LetrzPersistentData));

        // Create new instance if one doesn't already exist.
        if (mInstance == null)
        {
          // Need to create a new GameObject to attach the singleton to.
          GameObject singletonObject = new GameObject("[LetrzPersistentData]");
          // AddComponent runs Awake at once, which registers this component as the instance and
          // marks it DontDestroyOnLoad.
          mInstance = singletonObject.AddComponent<LetrzPersistentData>();
        }
      }

      return mInstance;
    }
  }
  protected static LetrzPersistentData mInstance;

  public bool IsSet
  {
    get
    {
      return
        (MultiplayerMatch != null) ||
        (SingleplayerGame != null);
    }
  }

  public BackendGameModes GameMode
  {
    get
    {
      // This requires IsSet: if neither is set, the else branch reads from a null
      // SingleplayerGame.
      if (MultiplayerMatch != null)
      {
        return MultiplayerMatch.GameMode;
      }
      else
      {
        return SingleplayerGame.GameMode;
      }
    }
  }

  public BackendDictionaryLanguages DictionaryLanguage
  {
    get
    {
      if (MultiplayerMatch != null)
      {
        return MultiplayerMatch.DictionaryLanguage;
      }
      else
      {
        return SingleplayerGame.DictionaryLanguage;
      }
    }
  }

  private BackendMatch multiplayerMatch;
  public BackendMatch MultiplayerMatch
  {
    get { return multiplayerMatch; }
    set
    {
      // Assigning the same match again is a no-op, so MultiplayerRoundData survives the
      // reassignment.
      if (multiplayerMatch != value)
      {
        multiplayerMatch = value;
        MultiplayerRoundData = null;
        // The backing field is written directly, without going through the other setter.
        singleplayerGame = null;
      }
    }
  }
  public BackendMatchRoundPlayerData MultiplayerRoundData { get; set; }

  private BackendSingleplayerGame singleplayerGame;
  public BackendSingleplayerGame SingleplayerGame
  {
    get { return singleplayerGame; }
    set
    {
      if (singleplayerGame != value)
      {
        singleplayerGame = value;
        multiplayerMatch = null;
        MultiplayerRoundData = null;
      }
    }
  }

  public BackendSingleplayerGame.EndGameParameters SingleplayerEndGameParameters { get; set; }

  protected virtual void Awake()
  {
    // Check instance
    if (mInstance == null)
    {
      mInstance = this;
      DontDestroyOnLoad(gameObject);
    }
    else if (mInstance != this)
    {
      // The whole GameObject of the duplicate is destroyed, not just this component.
      Destroy(gameObject);
    }
  }

  public void Clear()
  {
    MultiplayerMatch = null;
    MultiplayerRoundData = null;
    SingleplayerGame = null;
    // Neither setter clears the end-game parameters; only this method does.
    SingleplayerEndGameParameters = null;
  }

}
