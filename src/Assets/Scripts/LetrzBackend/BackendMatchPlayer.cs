using System;

namespace LetrzBackend {
	/// <summary>
	/// A player of a match (the "ps" entry of the match data) with the user data of that player.
	/// </summary>
	[Serializable]
	public class BackendMatchPlayer : BackendUserData {
		/// <summary>Number of the match being played.</summary>
		public int Match;
		/// <summary>Rounds played in the current match.</summary>
		public int Round;
		/// <summary>Rounds won in the current match.</summary>
		public int RoundWins;
		/// <summary>Matches won.</summary>
		public int MatchWins;

		/// <summary>
		/// The id goes to the base user data. Match, Round, RoundWins and MatchWins start at zero
		/// until they are filled in.
		/// </summary>
		public BackendMatchPlayer(string id) : base(id) { }
	}
}
