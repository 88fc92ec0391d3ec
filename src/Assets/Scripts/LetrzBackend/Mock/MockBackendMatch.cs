/*
 * Serializable match whose turn calls answer from Inspector fields instead of a server, so a match
 * placed in the mock player's list can be driven from the editor. StartTurn and SubmitTurn pick
 * success or failure from their flags. DeleteMatch removes the match from the current player's
 * list. Forfeit, reactivate and data refresh report success without changing any match state.
 */
using System;
using LetrzBackend;
using static LetrzBackend.Backend;
using UnityEngine;

namespace LetrzBackend.Mock
{
	// -------------------------------------------------------------------------------------
	[Serializable]
	public class MockBackendMatch : BackendMatch
	{
		// public
		// -------------------------------------------------------------------------------------
		[Header("Methods")]
		public bool startTurnSuccessful;
		/// <summary>
		/// Passed to the error handler when startTurnSuccessful is off.
		/// </summary>
		public BackendError startTurnError;
		[Space(8f)] public bool submitTurnSuccessful;
		/// <summary>
		/// Handed to the success handler as-is; its RoundOver and MatchOver values are what callers
		/// see.
		/// </summary>
		public SubmitTurnResult submitTurnResult;
		public BackendError submitTurnError;

		public override void SubmitTurn(BackendMatchRoundPlayerData roundData, SubmitTurnDelegate successHandler = null, ErrorDelegate errorHandler = null)
		{
			if (this.submitTurnSuccessful)
			{
				if (successHandler != null)
					successHandler(this.submitTurnResult);
			}
			else
			{
				if (errorHandler != null)
					errorHandler(this.submitTurnError);
			}
		}

		// -------------------------------------------------------------------------------------
		public override void DeleteMatch(BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
		{
			// Removal comes before the callback, so the handler and the next GUI draw already see
			// the list without this match; errorHandler is never called.
			BackendPlayer.Instance.RemoveMatchFromArray(this);

			if (successHandler != null)
				successHandler();
		}

		// -------------------------------------------------------------------------------------
		public override void ForfeitMatch(BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
		{
			// Always succeeds; no match state is changed here.
			if (successHandler != null)
				successHandler();
		}

		// -------------------------------------------------------------------------------------
		public override void ReactivateMatch(BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
		{
			if (successHandler != null)
				successHandler();
		}

		// -------------------------------------------------------------------------------------
		public override void StartTurn(StartTurnParameters parameters, BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
		{
			// The parameters, including any boosters, are ignored; only the flag decides the
			// outcome.
			if (this.startTurnSuccessful)
			{
				if (successHandler != null)
					successHandler();
			}
			else
			{
				if (errorHandler != null)
					errorHandler(this.startTurnError);
			}
		}

		// -------------------------------------------------------------------------------------
		public override void GetData(BackendDelegate successHandler = null, ErrorDelegate errorHandler = null)
		{
			// Reports success without reloading anything.
			if (successHandler != null)
				successHandler();
		}
	}
}
