/*
 * Test version of the persistent data. When it becomes the singleton, it seeds itself from
 * Inspector fields with either a mock singleplayer game or a mock match, adding the round data
 * only when its PlayerID is non-empty.
 */
using UnityEngine;

using LetrzBackend;
using LetrzBackend.Mock;

public class MockLetrzMatchData : LetrzPersistentData
{
	public bool isSingleplayer;

	public MockBackendSingleplayerGame _SingleplayerGame;
  public MockBackendMatch _Match;
  public BackendMatchRoundPlayerData _RoundData;

  protected override void Awake()
  {
    base.Awake();

    if (mInstance == this)
		{
			if (isSingleplayer)
      {
        SingleplayerGame = _SingleplayerGame;
			}
			else
			{
				MultiplayerMatch = _Match;
				if (!string.IsNullOrEmpty(_RoundData.PlayerID))
        {
          MultiplayerRoundData = _RoundData;
        }
			}
    }
  }
}
