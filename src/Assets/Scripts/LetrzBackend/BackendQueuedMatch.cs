/*
 * Represents one random-match queue entry read from PlayFab title data: the language and game mode
 * come from the key, and the player and queue time come from the entry's JSON.
 */
using System;
using PlayFab.Json;

namespace LetrzBackend
{
	/// <summary>
	/// A player waiting in a random match queue (title data "RandomMatchQueue_{language}_{gameMode}").
	/// </summary>
	[Serializable]
	public class BackendQueuedMatch
	{
		public string PlayerID;
		public BackendDictionaryLanguages DictionaryLanguage;
		public BackendGameModes GameMode;
		public DateTime QueuedDate;

		public BackendQueuedMatch()
		{
		}

		public BackendQueuedMatch(string titleDataKey, JsonObject json)
		{
			// For a key of the form "RandomMatchQueue_A_B", part 1 (A) is parsed as the language
			// and part 2 (B) as the game mode.
			var keyParts = titleDataKey.Split('_');
			DictionaryLanguage = BackendDictionaryLanguagesUtils.FromShortString(keyParts[1]);
			GameMode = BackendGameModesUtils.FromShortString(keyParts[2]);
			PlayerID = json["playerId"].ToString();
			QueuedDate = Backend.UnixTimeStampToDateTime(Convert.ToDouble(json["queuedDate"]));
		}
	}
}
