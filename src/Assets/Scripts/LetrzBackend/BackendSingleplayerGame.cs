/*
 * Holds a singleplayer game's state as the server reports it, and starts and ends the game through
 * PlayFab CloudScript functions. StartGame and EndGame both go through ExecuteCloudScript. On
 * success it refreshes this object from the returned "game" JSON and the player's stats from
 * "playerStats", and then calls successHandler. Update overwrites only the fields whose keys are
 * present, so a partial answer keeps earlier values. ID must be set before either call, because it
 * is sent as gameId.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;

using Debug = UnityEngine.Debug;

namespace LetrzBackend
{
	[Serializable]
	public class BackendSingleplayerGame
	{
		// Helper class for getting parameters for the StartGame method
		[Serializable]
		public class StartGameParameters
		{
			/// <summary>
			/// StartGame reads only the first two entries and sends them joined, so the array needs
			/// at least two.
			/// </summary>
			public string[] Letters;
		}

		// Helper class for getting parameters for the EndGame method
		[Serializable]
		public class EndGameParameters
		{
			/// <summary>
			/// Sent as the playTime parameter of endSingleplayerGame.
			/// </summary>
			public int PlayTimeInSeconds;
			public EndGameParameters(int playTimeInSeconds)
			{
				PlayTimeInSeconds = playTimeInSeconds;
			}
		}

		[Serializable]
		public class WordData
		{
			public string Word;
			public int Score;
			public WordData(string word, int score)
			{
				Word = word;
				Score = score;
			}
		}

		/// <summary>
		/// Server game ID, sent as gameId by both StartGame and EndGame.
		/// </summary>
		public string ID;
		public BackendGameModes GameMode;
		public BackendDictionaryLanguages DictionaryLanguage;
		/// <summary>
		/// The letters as one string, as the server last returned them; LettersArray splits its
		/// first two characters.
		/// </summary>
		public string Letters;
		public int Score;
		public WordData[] PlayedWords;

		/// <summary>
		/// Splits the first two characters into separate strings, for example "ab" gives {"a",
		/// "b"}; Letters must have at least two characters.
		/// </summary>
		public string[] LettersArray
		{
			get { return new string[] { Letters[0].ToString(), Letters[1].ToString() }; }
		}

		public BackendSingleplayerGame()
		{
		}

		public BackendSingleplayerGame(string json)
		{
			Update(json);
		}

		/// <summary>
		/// Parses server JSON into this object and sets a field only when its key is present. Each
		/// played word arrives as a two-element array, so ["cat", 5] becomes WordData("cat", 5).
		/// </summary>
		private void Update(string json)
		{
			var gameDict = (JsonObject)PlayFabSimpleJson.DeserializeObject(json);
			if (gameDict.ContainsKey("id"))
			{
				ID = gameDict["id"].ToString();
			}
			if (gameDict.ContainsKey("gameMode"))
			{
				GameMode = BackendGameModesUtils.FromShortString(gameDict["gameMode"].ToString());
			}
			if (gameDict.ContainsKey("language"))
			{
				DictionaryLanguage = BackendDictionaryLanguagesUtils.FromShortString(gameDict["language"].ToString());
			}
			if (gameDict.ContainsKey("letters"))
			{
				Letters = gameDict["letters"].ToString();
			}
			if (gameDict.ContainsKey("score"))
			{
				Score = Convert.ToInt32(gameDict["score"]);
			}
			// Words are replaced only when the value is a JSON array; otherwise PlayedWords keeps
			// its previous value.
			if (gameDict.ContainsKey("words") && gameDict["words"] is JsonArray)
			{
				var words = (JsonArray)gameDict["words"];
				PlayedWords = new WordData[words.Count];
				for (int i = 0; i < words.Count; i++)
				{
					var word = (JsonArray)words[i];
					PlayedWords[i] = new WordData(word[0].ToString(), Convert.ToInt32(word[1]));
				}
			}
		}

		/// <summary>
		/// Sends gameId and the first two letters concatenated, for example "a" and "b" as "ab";
		/// the resulting game state arrives through ExecuteCloudScript.
		/// </summary>
		public virtual void StartGame(StartGameParameters parameters, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
		{
			ExecuteCloudScript("startSingleplayerGame", new Dictionary<string, string>()
			{
				{ "gameId", ID },
				{ "letters", string.Format("{0}{1}", parameters.Letters[0], parameters.Letters[1]) },
			}, successHandler, errorHandler);
		}

		/// <summary>
		/// Each played word is sent as [word, score] inside a JSON array string, the same shape
		/// Update reads back. A null PlayedWords sends an empty array.
		/// </summary>
		public virtual void EndGame(EndGameParameters parameters, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
		{
			var words = new List<object[]>();
			if (PlayedWords != null)
			{
				foreach (var word in PlayedWords)
				{
					words.Add(new object[] { word.Word, word.Score });
				}
			}

			// All values go as strings because FunctionParameter is a string dictionary, so Score
			// and playTime are converted with ToString.
			ExecuteCloudScript("endSingleplayerGame", new Dictionary<string, string>()
			{
				{ "gameId", ID },
				{ "score", Score.ToString() },
				{ "words", PlayFabSimpleJson.SerializeObject(words) },
				{ "playTime", parameters.PlayTimeInSeconds.ToString() },
			}, successHandler, errorHandler);
		}

		// Runs a game function and updates this game from the "game" it answers
		private void ExecuteCloudScript(string functionName, Dictionary<string, string> parameters, Backend.BackendDelegate successHandler, Backend.ErrorDelegate errorHandler)
		{
			var request = new ExecuteCloudScriptRequest
			{
				FunctionName = functionName,
				FunctionParameter = parameters
			};

			PlayFabClientAPI.ExecuteCloudScript(request, (ExecuteCloudScriptResult res) =>
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log(PlayFabSimpleJson.SerializeObject(res));
				}

				// When Backend.GetErrorFromCloudScriptExecution finds an error in the result, it
				// goes to errorHandler and neither the game nor the stats are updated.
				var error = Backend.GetErrorFromCloudScriptExecution(res);
				if (error != null)
				{
					if (errorHandler != null) errorHandler(error);
					return;
				}

				// Both keys are optional; "game" is turned back into a string because Update
				// parses from JSON text.
				var _data = (JsonObject)res.FunctionResult;
				if (_data != null && _data.ContainsKey("game"))
				{
					Update(_data["game"].ToString());
				}
				if (_data != null && _data.ContainsKey("playerStats"))
				{
					// Needs BackendPlayer.Instance to exist whenever the answer carries
					// playerStats.
					BackendPlayer.Instance.Stats.Update(_data["playerStats"].ToString());
				}
				if (successHandler != null) successHandler();
			}, (PlayFabError err) =>
			{
				if (Debug.isDebugBuild)
				{
					Debug.LogError(err.ToString());
				}
				if (errorHandler != null) errorHandler(new BackendError(err));
			});
		}
	}
}
