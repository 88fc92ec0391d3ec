using System;
using System.Linq;
using UnityEngine;

namespace LetrzBackend {
	[Serializable]
	/// <summary>
	/// Contains information about a match round.
	/// </summary>
	public class BackendMatchRound {
		/// <summary>
		/// A list of round data for each player.
		/// </summary>
		public BackendMatchRoundPlayerData[] Players = new BackendMatchRoundPlayerData[] { };
		/// <summary>
		/// Gets the round data of the player with the highest score in the round.
		/// If the round is tied, then it returns <b>null</b>.
		/// </summary>
		public BackendMatchRoundPlayerData GetHighestScore() {
			//Tie in score, return null
			if(CheckForTie()) {
				return null;
			}

			// Starting at 0 means that if every score is negative, index 0 is returned.
			var highest = 0;
			var highestIndex = 0;

			for(var i = 0; i < Players.Length; i++) {
				var p = Players[i];
				// Because >= is used, the last of several players sharing the top score wins. For
				// example, scores 5, 5, 3 return index 1.
				if(p.Score >= highest) {
					highest = p.Score;
					highestIndex = i;
				}
			}

			return Players[highestIndex];
		}

		/// <summary>
		/// Checks if every player had a tie score in the round.
		/// </summary>
		public bool CheckForTie() {
			// Players must hold at least one entry, because index 0 is read without a length
			// check. Every score is compared with the first one, so a single player always counts
			// as a tie.
			var prev = Players[0].Score;
			
			for(var i = 1; i < Players.Length; i++) {
				var p = Players[i];
				if(p.Score != prev) {
					return false;
				}
			}
			
			return true;
		}

		/// <summary>
		/// Check if the player ended up with the higher score at the end of a round.
		/// </summary>
		/// <param name="player">player to check</param>
		/// <returns>returns false if the round is a tie</returns>
		public bool CheckIfPlayerWon(BackendMatchPlayer player) {
			return CheckIfPlayerWon(player.ID);
		}

		/// <summary>
		/// Check if the player ended up with the higher score at the end of a round.
		/// </summary>
		/// <param name="playerId">playerId to check</param>
		/// <returns>returns false if the round is a tie</returns>
		public bool CheckIfPlayerWon(string playerId) {
			// The tie check runs first and short-circuits. Without it, GetHighestScore would
			// return null and reading PlayerID would throw.
			return (!CheckForTie() && GetHighestScore().PlayerID == playerId);
		}

		/// <summary>
		/// Gets the round data of a certain player
		/// </summary>
		public BackendMatchRoundPlayerData GetDataOfPlayer(BackendMatchPlayer player) {
			return GetDataOfPlayer(player.ID);
		}

		/// <summary>
		/// Gets the round data of a certain player
		/// </summary>
		public BackendMatchRoundPlayerData GetDataOfPlayer(string playerId) {
			// Returns the first entry with a matching ID, or null when none matches.
			for(var i = 0; i < Players.Length; i++) {
				var p = Players[i];
				if(p.PlayerID == playerId) {
					return p;
				}
			}
			
			return null;
		}
	}

	[Serializable]
	/// <summary>
	/// Contains information about a player during a round.
	/// </summary>
	public class BackendMatchRoundPlayerData {
		/// <summary>
		/// Original ID of player from deviceauthentication request.
		/// </summary>
		public string PlayerID;
		/// <summary>
		/// Total score of words.
		/// </summary>
		public int Score;
		/// <summary>
		/// Leftover letters.
		/// </summary>
		public string Letters;
		/// <summary>
		/// Words the player played.
		/// </summary>
		public WordData[] PlayedWords;
		/// <summary>
		/// Boosters the player used.
		/// </summary>
		public BackendBoosterTypes[] Boosters;
		/// <summary>
		/// The datetime the player started the round.
		/// </summary>
		public DateTime? StartDateTime;
		/// <summary>
		/// The datetime the player ended the round.
		/// </summary>
		public DateTime? EndDateTime;

		public BackendMatchRoundPlayerData() { }

		public BackendMatchRoundPlayerData(BackendMatchPlayer player) {
			PlayerID = player.ID;
		}

		public BackendMatchRoundPlayerData(string playerId) {
			PlayerID = playerId;
		}

		[Serializable]
		/// <summary>
		/// Contains the word and the score it received.
		/// </summary>
		public class WordData {
			/// <summary>
			/// Word.
			/// </summary>
			public string Word;
			/// <summary>
			/// The score the word gave.
			/// </summary>
			public int Score;

			public WordData() { }

			public WordData(string word, int score) {
				Word = word;
				Score = score;
			}
		}
	}
}
