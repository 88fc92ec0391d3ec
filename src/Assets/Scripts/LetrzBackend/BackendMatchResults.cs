using System;
using System.Linq;
using UnityEngine;

namespace LetrzBackend {
	[Serializable]
	/// <summary>
	/// Contains the results of a match.
	/// </summary>
	public class BackendMatchResults {
		public BackendMatchPlayerResults[] Results = new BackendMatchPlayerResults[] { };

		/// <summary>
		/// Gets the results of the player with the highest round wins.
		/// If the match is tied, then it returns <b>null</b>.
		/// </summary>
		public BackendMatchPlayerResults GetBestResults() {
			// This starts below any non-negative win count, so the first entry always becomes the
			// leader, even with zero wins.
			var highest = -1;
			var highestIndex = 0;
			var tie = false;

			for(var i = 0; i < Results.Length; i++) {
				var p = Results[i];
				if(p.Wins > highest) {
					highest = p.Wins;
					highestIndex = i;
					// A new strict leader clears any earlier tie. A tie only counts if it is with
					// the current highest count.
					tie = false;
				} else if(p.Wins == highest) {
					tie = true;
				}
			}
			
			// Results must not be empty, because highestIndex stays 0 and indexing an empty array
			// throws. For example, wins 3,1 return the first entry, while 1,3,3 return null.
			return tie ? null : Results[highestIndex];
		}

		/// <summary>
		/// Check if the player ended up with the higher round win count at the end of a match.
		/// </summary>
		/// <param name="playerId">playerId to check</param>
		/// <returns>returns false if the match is a tie</returns>
		public bool CheckIfPlayerWon(string playerId) {
			// A tie gives null here, so in a tied match every player counts as not having won.
			var best = GetBestResults();
			return best != null && best.PlayerID == playerId;
		}

		/// <summary>
		/// Check if the player ended up with the higher round win count at the end of a match.
		/// </summary>
		/// <param name="player">player to check</param>
		public bool CheckIfPlayerWon(BackendMatchPlayer player) {
			return CheckIfPlayerWon(player.ID);
		}

		/// <summary>
		/// Gets the results of a certain player
		/// </summary>
		public BackendMatchPlayerResults GetResultsOfPlayer(BackendMatchPlayer player) {
			return GetResultsOfPlayer(player.ID);
		}

		/// <summary>
		/// Gets the results of a certain player
		/// </summary>
		public BackendMatchPlayerResults GetResultsOfPlayer(string playerId) {
			// Returns the first entry whose PlayerID matches, or null when none does.
			for(var i = 0; i < Results.Length; i++) {
				var p = Results[i];
				if(p.PlayerID == playerId) {
					return p;
				}
			}
			
			return null;
		}
	}
	
	[Serializable]
	/// <summary>
	/// Contains results of a player during a match.
	/// </summary>
	public class BackendMatchPlayerResults {
		/// <summary>
		/// Original ID of player from deviceauthentication request.
		/// </summary>
		public string PlayerID;
		/// <summary>
		/// Total wins during a match.
		/// </summary>
		public int Wins;

		public BackendMatchPlayerResults() { }

		/// <summary>
		/// The player's RoundWins become the Wins of the results.
		/// </summary>
		public BackendMatchPlayerResults(BackendMatchPlayer player) : this(player.ID, player.RoundWins) { }

		public BackendMatchPlayerResults(string playerId, int wins) {
			PlayerID = playerId;
			Wins = wins;
		}
	}
}
