/*
 * Keeps the client's copy of one match, which lives under the "match" key of a PlayFab shared
 * group, and runs the match's server actions. GetData fetches that key and Update parses its
 * compact JSON into players, rounds and previous match results, then fills each player's profile
 * before success is reported. StartTurn, SubmitTurn, ForfeitMatch, DeleteMatch and ReactivateMatch
 * call a CloudScript function with groupId set to ID. Apart from DeleteMatch, they apply any
 * returned "match" and "playerStats" to this object and to BackendPlayer.Instance before calling
 * the handlers, and several then push a notification to OtherPlayer. Players are ordered by sorted
 * player ID, and round and result arrays are read by that same index, so Update fills Players
 * before it parses any round. The read-only properties work out from this state whose turn it is,
 * the turn's letters and boosters, and whether result screens are due.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;

using Random = UnityEngine.Random;
using Debug = UnityEngine.Debug;

namespace LetrzBackend
{
	[Serializable]
	public class BackendMatch : IDisposable
	{
		/// <summary>
		/// Error code checked in StartTurn's callback; when the server reports it, the turn is
		/// treated as ended with a score of 0, and the other player is notified and analytics are
		/// logged.
		/// </summary>
		private const int TurnNotCompletedErrorCode = (int)BackendError.CustomErrors.TurnAlreadyStarted;

		// Helper class for getting parameters for the StartTurn method
		[Serializable]
		public class StartTurnParameters
		{
			/// <summary>
			/// Optional: when null or empty, StartTurn sends the serialized empty string array as
			/// "boosters".
			/// </summary>
			public BackendBoosterTypes[] Boosters;
			/// <summary>
			/// StartTurn reads only indices 0 and 1 and joins them into one string, so at least two
			/// entries are needed.
			/// </summary>
			public string[] Letters;
			public StartTurnParameters(string[]letters)
			{
				Letters = letters;
			}
			/// <summary>
			/// Picks two different random uppercase letters: codes 65 to 90 give 'A' to 'Z', each
			/// draw takes a random index with Random.Range (int overload, upper bound exclusive),
			/// and removing the drawn letter stops the second draw from repeating it. For example,
			/// drawing index 0 gives "A" and leaves 25 letters, B to Z, for the next draw.
			/// </summary>
			public StartTurnParameters()
			{
				var letters = new List<char>();
				for ( int i = 65; i <= 90; i++ )
				{
					letters.Add( ((char)i) );
				}
				Letters = new string[2];
				for ( int i = 0, n = Letters.Length; i < n; i++ )
				{
					int index = Random.Range( 0, letters.Count );
					Letters[i] = letters[index].ToString();
					letters.RemoveAt( index );
				}
			}
		}

		/// <summary>
		/// Shared group id, used to fetch the match data and sent as "groupId" to every CloudScript
		/// call.
		/// </summary>
		public string ID;
		public bool IsActive;
		public int FirstToRounds;
		public BackendDictionaryLanguages DictionaryLanguage;
		public BackendGameModes GameMode;
		public string CreationType;
		/// <summary>
		/// Starts as an empty array rather than null so the lookup properties can loop over it
		/// before the first load.
		/// </summary>
		public BackendMatchPlayer[] Players = new BackendMatchPlayer[0];
		public BackendMatchRound CurrentRound = new BackendMatchRound();
		public BackendMatchRound PreviousRound;
		public BackendMatchResults PreviousMatch;
		/// <summary>
		/// Index into Players (sorted ID order) read from "pt"; CheckPlayersTurn uses it only when
		/// it lies within the array.
		/// </summary>
		public int TurnBasedPlayerTurn;

		// Always stored as UTC time.
		// If local time is desired, use ToLocalTime()
		public DateTime LastUpdated;

		// Helper class for getting results from the SubmitTurn method
		[Serializable]
		public class SubmitTurnResult
		{
			public bool RoundOver;
			public bool MatchOver;
			public SubmitTurnResult() {}

			/// <summary>
			/// Each flag stays false when the function result is null or lacks its key; when
			/// present, the value is cast straight to bool.
			/// </summary>
			public static SubmitTurnResult FromCloudScriptExecutionFunctionResult(JsonObject functionResult)
			{
				var result = new SubmitTurnResult();

				result.RoundOver = false;
				if ( functionResult != null && functionResult.ContainsKey( "roundOver" ) )
				{
					result.RoundOver = (bool)functionResult["roundOver"];
				}
				result.MatchOver = false;
				if ( functionResult != null && functionResult.ContainsKey( "matchOver" ) )
				{
					result.MatchOver = (bool)functionResult["matchOver"];
				}

				return result;
			}
		}

		public delegate void SubmitTurnDelegate(SubmitTurnResult result);

		public BackendMatch()
		{
			
		}

		public BackendMatch(string id)
		{
			ID = id;
		}

		/// <summary>
		/// Parses the JSON at once through Update; IsLoaded and IsLoading are left untouched.
		/// </summary>
		public BackendMatch(string id, string json) : this(id)
		{
			Update(json);
		}

		// Loading
		public bool IsLoading { get; private set; }
		public bool IsLoaded { get; private set; }
		public BackendError LoadingError { get; private set; }

		/// <summary>
		/// Disposes each player, then drops the references; afterwards Players is null, so members
		/// that read Players.Length can no longer be used on this instance.
		/// </summary>
		public virtual void Dispose()
		{
			if (Players != null)
			{
				foreach (var player in Players)
				{
					player.Dispose();
				}
			}
			Players = null;
			
			CurrentRound = null;
			PreviousRound = null;
			PreviousMatch = null;
			
			LoadingError = null;
		}

		/// <summary>
		/// Merges a compact JSON payload into the fields: only keys that are present overwrite
		/// values, so fields missing from the payload keep what they held. Round and previous-match
		/// data are parsed only inside the "ps" block because they need the sorted player IDs built
		/// there.
		/// </summary>
		private void Update( string json )
		{
			if ( Debug.isDebugBuild )
			{
				Debug.LogWarning( json );
			}
			var matchDataDict = (JsonObject)PlayFabSimpleJson.DeserializeObject( json );

			if ( matchDataDict.ContainsKey( "a" ) )
			{
				// Compares the lowercased string form, so both a JSON true and the string "true"
				// set IsActive.
				IsActive = matchDataDict["a"].ToString().ToLower() == "true";
			}
			if ( matchDataDict.ContainsKey( "r" ) )
			{
				FirstToRounds = Convert.ToInt32( matchDataDict["r"] );
			}
			if ( matchDataDict.ContainsKey( "t" ) )
			{
				GameMode = BackendGameModesUtils.FromShortString(matchDataDict["t"].ToString());
			}
			if ( matchDataDict.ContainsKey( "m" ) )
			{
				CreationType = matchDataDict["m"].ToString();
			}
			if ( matchDataDict.ContainsKey( "l" ) )
			{
				DictionaryLanguage = BackendDictionaryLanguagesUtils.FromShortString(matchDataDict["l"].ToString());
			}
			if ( matchDataDict.ContainsKey( "pt" ) )
			{
				TurnBasedPlayerTurn = Convert.ToInt32( matchDataDict["pt"] );
			}
			if ( matchDataDict.ContainsKey( "ps" ) )
			{
				var playersDict = (JsonObject)matchDataDict["ps"];
				// The array is rebuilt only when the player count changes; with the same count,
				// the existing player objects and any data copied into them stay in place.
				if ( Players == null || Players.Length != playersDict.Count )
				{
					Players = new BackendMatchPlayer[playersDict.Count];
				}
				// Sorting fixes the order that every index-based array depends on: entry i of
				// Players, of each round and of the previous match results all belong to
				// playerIds[i]. For example, keys "X9" and "A1" put "A1" at index 0.
				var playerIds = new List<string>( playersDict.Keys );
				playerIds.Sort();
				for ( int i = 0; i < playerIds.Count; i++ )
				{
					var playerId = playerIds[i];
					var playerData = (JsonObject)playersDict[playerId];
					// An entry already at index i is reused and updated in place; a new player is
					// created only for an empty slot.
					var player = Players[i] ?? new BackendMatchPlayer(playerId);
					if ( playerData.ContainsKey( "m" ) )
					{
						player.Match = Convert.ToInt32( playerData["m"] );
					}
					if ( playerData.ContainsKey( "r" ) )
					{
						player.Round = Convert.ToInt32( playerData["r"] );
					}
					if ( playerData.ContainsKey( "rw" ) )
					{
						player.RoundWins = Convert.ToInt32( playerData["rw"] );
					}
					if ( playerData.ContainsKey( "mw" ) )
					{
						player.MatchWins = Convert.ToInt32( playerData["mw"] );
					}
					Players[i] = player;
				}

				// Process rounds
				if ( matchDataDict.ContainsKey( "cr" ) && matchDataDict["cr"] is JsonArray )
				{
					// Each "cr" array replaces CurrentRound with a freshly parsed round; if "cr"
					// is missing or not an array, the previous CurrentRound is kept.
					var roundJSON = (JsonArray)matchDataDict["cr"];
					CurrentRound = new BackendMatchRound();
					ProcessRoundJSON(roundJSON, playerIds, ref CurrentRound);
				}
				if ( matchDataDict.ContainsKey( "pr" ) && matchDataDict["pr"] is JsonArray )
				{
					var roundJSON = (JsonArray)matchDataDict["pr"];
					if ( roundJSON != null )
					{
						PreviousRound = new BackendMatchRound();
						ProcessRoundJSON( roundJSON, playerIds, ref PreviousRound );
					}
				}

				if ( matchDataDict.ContainsKey( "pm" ) && matchDataDict["pm"] is JsonArray )
				{
					var matchJSON = (JsonArray)matchDataDict["pm"];
					if ( matchJSON != null )
					{
						PreviousMatch = new BackendMatchResults();
						ProcessMatchJSON( matchJSON, playerIds, ref PreviousMatch );
					}
				}
			}
		}

		/// <summary>
		/// Entry i of the array is matched to playerIds[i], so the array may not have more entries
		/// than there are players. Fields the JSON lacks keep their defaults, but PlayedWords and
		/// Boosters are always set to arrays, which are empty when the keys are absent.
		/// </summary>
		private void ProcessRoundJSON(JsonArray json, List<string> playerIds, ref BackendMatchRound round)
		{
			round.Players = new BackendMatchRoundPlayerData[json.Count];
			for ( int i = 0; i < json.Count; i++ )
			{
				var playerDataDict = (JsonObject)json[i];
				var playerData = new BackendMatchRoundPlayerData();
				playerData.PlayerID = playerIds[i];
				if ( playerDataDict.ContainsKey( "s" ) )
				{
					playerData.Score = Convert.ToInt32( playerDataDict["s"] );
				}
				if (playerDataDict.ContainsKey( "l" ))
				{
					playerData.Letters = playerDataDict["l"].ToString();
				}
				if ( playerDataDict.ContainsKey( "ed" ) )
				{
					// "ed" and "sd" hold Unix timestamps, converted through
					// Backend.UnixTimeStampToDateTime.
					playerData.EndDateTime = Backend.UnixTimeStampToDateTime( Convert.ToDouble( playerDataDict["ed"] ) );
				}
				if ( playerDataDict.ContainsKey( "sd" ) )
				{
					playerData.StartDateTime = Backend.UnixTimeStampToDateTime( Convert.ToDouble( playerDataDict["sd"] ) );
				}
				playerData.PlayedWords = new BackendMatchRoundPlayerData.WordData[0];
				if ( playerDataDict.ContainsKey( "w" ) && playerDataDict["w"] is JsonArray )
				{
					var playedWords = (JsonArray)playerDataDict["w"];
					playerData.PlayedWords = new BackendMatchRoundPlayerData.WordData[playedWords.Count];
					for ( int j = 0; j < playedWords.Count; j++ )
					{
						// Each played word is a two-element array [word, score]; entries that are
						// not arrays leave their slot at its default value.
						if ( playedWords[j] is JsonArray )
						{
							var word = (JsonArray)playedWords[j];
							if ( word != null )
							{
								playerData.PlayedWords[j] = new BackendMatchRoundPlayerData.WordData()
								{
									Word = word[0].ToString(),
									Score = Convert.ToInt32( word[1].ToString() )
								};
							}
						}
					}
				}
				playerData.Boosters = new BackendBoosterTypes[0];
				if ( playerDataDict.ContainsKey( "b" ) && playerDataDict["b"] is JsonArray )
				{
					var boosters = (JsonArray)playerDataDict["b"];
					playerData.Boosters = new BackendBoosterTypes[boosters.Count];
					for ( int j = 0; j < boosters.Count; j++ )
					{
						// A booster string that BoosterTypeFromShortString rejects with an
						// exception is skipped, leaving that slot at the enum's default value.
						try
						{
							playerData.Boosters[j] = BackendBoosters.BoosterTypeFromShortString( boosters[j].ToString() );
						}
						catch {}
					}
				}

				round.Players[i] = playerData;
			}
		}

		/// <summary>
		/// Uses the same index mapping to player IDs as ProcessRoundJSON; only "rw" is read, into
		/// Wins.
		/// </summary>
		private void ProcessMatchJSON(JsonArray json, List<string> playerIds, ref BackendMatchResults results)
		{
			results.Results = new BackendMatchPlayerResults[json.Count];
			for ( int i = 0; i < json.Count; i++ )
			{
				var playerMatchData = (JsonObject)json[i];
				var playerData = new BackendMatchPlayerResults();
				playerData.PlayerID = playerIds[i];
				if ( playerMatchData.ContainsKey( "rw" ) )
				{
					playerData.Wins = Convert.ToInt32( playerMatchData["rw"] );
				}
				results.Results[i] = playerData;
			}
		}

		/// <summary>
		/// Resets the loading state and asks for only the "match" key. A missing key yields
		/// MatchNotFound and removes this match from BackendPlayer's list, and a parse failure
		/// yields MatchNotSupported. On success, each player's profile is filled in and
		/// successHandler runs once all of them have reported. A transport failure goes to the
		/// final callback.
		/// </summary>
		public virtual void GetData(Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
		{
			IsLoaded = false;
			IsLoading = true;
			LoadingError = null;

			var request = new GetSharedGroupDataRequest
			{
				SharedGroupId = ID,
				GetMembers = false,
				Keys = new List<string>(new []{"match"})
			};
			PlayFabClientAPI.GetSharedGroupData(request, (result) =>
			{
				if ( Debug.isDebugBuild )
				{
					Debug.Log( PlayFabSimpleJson.SerializeObject( result ) );
				}
				IsLoading = false;
				// IsLoaded turns true as soon as the group data arrives, before Update runs and
				// before the player profiles are filled.
				IsLoaded = true;
				if ( result.Data.ContainsKey("match") )
				{
					try
					{
						// Any exception thrown while parsing, such as a bad cast or malformed
						// JSON, is reported as MatchNotSupported, and the method returns before
						// LastUpdated or the players are touched.
						Update( result.Data["match"].Value );
					}
					catch ( Exception e )
					{
						IsLoaded = false;
						LoadingError = new BackendError(BackendError.CustomErrors.MatchNotSupported.ToString(), "Match not supported");
						if (errorHandler != null) errorHandler(LoadingError);
						return;
					}
					// LastUpdated comes from the shared group entry's own timestamp, and is set
					// only after a successful parse.
					LastUpdated = result.Data["match"].LastUpdated;
				}
				else
				{
					IsLoaded = false;
					IsLoading = false;
					LoadingError = new BackendError(BackendError.CustomErrors.MatchNotFound.ToString(), "Match not found");

					// Delete reference in match list
					BackendPlayer.Instance.RemoveMatchFromArray( this );

					if (errorHandler != null) errorHandler(LoadingError);
					return;
				}

				// Counts finished players and fires successHandler only when the count reaches
				// Players.Length. The local player is copied at once and the others arrive through
				// GetUserData, which may use its cache. With two players, the local copy makes the
				// count 1 and the remote callback makes it 2, which fires success. With an empty
				// Players array the loop body never runs, so successHandler is not called.
				int loadedPlayers = 0;
				Action onPlayerLoaded = () =>
				{
					loadedPlayers++;
					if (loadedPlayers >= Players.Length)
					{
						if (successHandler != null) successHandler();
					}
				};
				for ( int i = 0; i < Players.Length; i++ )
				{
					var player = Players[i];
					if ( BackendPlayer.Instance != null &&
						player.ID == BackendPlayer.Instance.ID )
					{
						BackendPlayer.Instance.CopyTo( player );
						onPlayerLoaded();
					}
					else
					{
						Backend.Instance.GetUserData( player.ID, (BackendUserData userData) => {
							userData.CopyTo( player );
							onPlayerLoaded();
						}, (BackendError userError) => {
							IsLoaded = false;
							IsLoading = false;
							LoadingError = userError;
							if (errorHandler != null)
							{
								// The handler is cleared before it is invoked, so if several
								// profile requests fail, errorHandler runs only for the first
								// failure, while every failure still updates LoadingError.
								var tempHandler = errorHandler;
								errorHandler = null;
								tempHandler( userError );
							}
						}, retrieveFromCache:true);
					}
				}
			}, (PlayFabError error) => {
				if ( Debug.isDebugBuild )
				{
					Debug.Log( error.ToString() );
				}
				IsLoaded = false;
				IsLoading = false;
				LoadingError = new BackendError(error);
				if (errorHandler != null) errorHandler(LoadingError);
			});
		}

		/// <summary>
		/// Sends the two letters joined into one string, for example "Q" and "M" as "QM", and the
		/// boosters as a JSON array of their short strings. The returned match, coins and
		/// playerStats are applied before the error check, so server state is taken in even when an
		/// error is reported.
		/// </summary>
		public virtual void StartTurn(StartTurnParameters parameters, Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
		{
			var request = new ExecuteCloudScriptRequest
			{
				FunctionName = "startTurn",
				FunctionParameter = new Dictionary<string, string>()
				{
					{ "groupId", ID },
					{ "letters", string.Format( "{0}{1}", parameters.Letters[0], parameters.Letters[1] ) },
				}
			};


			string[] boosters = new string[0];
			if ( parameters.Boosters != null && parameters.Boosters.Length > 0 )
			{
				boosters = new string[parameters.Boosters.Length];

				for ( int i = 0; i < boosters.Length; i++ )
				{
					boosters[i] = BackendBoosters.BoosterTypeToShortString( parameters.Boosters[i] );
				}
			}

			((Dictionary<string, string>)request.FunctionParameter).Add( "boosters", PlayFabSimpleJson.SerializeObject( boosters ) );

			PlayFabClientAPI.ExecuteCloudScript( request, (ExecuteCloudScriptResult res) =>
			{
				var _data = (JsonObject)res.FunctionResult;
				if ( Debug.isDebugBuild )
				{
					Debug.Log( PlayFabSimpleJson.SerializeObject( _data ) );
				}

				if ( _data != null )
				{
					if ( _data.ContainsKey( "match" ) )
					{
						Update( _data["match"].ToString() );
						// LastUpdated is taken from
						// BackendPlayer.Instance.MatchesCurrentServerTime, whose Value is read
						// directly and so has to be set at this point.
						LastUpdated = BackendPlayer.Instance.MatchesCurrentServerTime.Value;
					}
					if ( _data.ContainsKey( "coins" ) )
					{
						BackendPlayer.Instance.Coins.Value = Convert.ToInt32( _data["coins"] );
					}
					if (_data.ContainsKey("playerStats"))
					{
						BackendPlayer.Instance.Stats.Update( _data["playerStats"].ToString() );
					}
				}

				var error = Backend.GetErrorFromCloudScriptExecution( res );
				if ( error != null )
				{
					if ( errorHandler != null ) errorHandler( error );
					// On this error code, errorHandler has already run; a zero-score turn is then
					// announced to the other player (as RoundOver if the result says so) and
					// EndTurn is logged with turnCompleted false. successHandler is not called on
					// this path.
					if ( error.ErrorCode == TurnNotCompletedErrorCode )
					{
						var roundPlayer = new BackendMatchRoundPlayerData() { Score = 0 };
						HandleSubmitTurnPushNotification( roundPlayer, SubmitTurnResult.FromCloudScriptExecutionFunctionResult( _data ) );
						
						UnityEngine.Analytics.Analytics.CustomEvent( "EndTurn", new Dictionary<string, object>
						{
							{ "gameMode", BackendGameModesUtils.ToShortString( GameMode ) },
							{ "turnCompleted", false}
						} );
					}
				}
				else
				{
					if ( successHandler != null ) successHandler();
				}
			}, (PlayFabError err) =>
			{
				if ( Debug.isDebugBuild )
				{
					Debug.LogError( err.ToString() );
				}
				if ( errorHandler != null ) errorHandler( new BackendError(err) );
			});
		}

		/// <summary>
		/// Sends the score and the words as a JSON array of [word, score] pairs, for example one
		/// word "CAT" worth 5 gives [["CAT",5]], or "[]" when there are none. Coins and playerStats
		/// are applied whether or not an error is reported, but the returned match is applied only
		/// on success.
		/// </summary>
		public virtual void SubmitTurn(BackendMatchRoundPlayerData roundData, SubmitTurnDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
		{
			var request = new ExecuteCloudScriptRequest
			{
				FunctionName = "submitTurn",
				FunctionParameter = new Dictionary<string, string>()
				{
					{ "groupId", ID },
					{ "score", roundData.Score.ToString() },
				}
			};

			if ( roundData.PlayedWords != null && roundData.PlayedWords.Length > 0 )
			{
				List<object[]> words = new List<object[]>();
				for ( int i = 0, n = roundData.PlayedWords.Length; i < n; i++ )
				{
					words.Add( new object[]{ roundData.PlayedWords[i].Word, roundData.PlayedWords[i].Score} );
				}
				((Dictionary<string, string>)request.FunctionParameter).Add( "words", PlayFabSimpleJson.SerializeObject( words ) );
			}
			else
			{
				((Dictionary<string, string>)request.FunctionParameter).Add( "words", "[]" );
			}

			PlayFabClientAPI.ExecuteCloudScript(request, (ExecuteCloudScriptResult res) => {
				if ( Debug.isDebugBuild )
				{
					Debug.Log( PlayFabSimpleJson.SerializeObject( res ) );
				}

				Backend.LogResultLogs( res.Logs );
				var _data = (JsonObject)res.FunctionResult;
				if ( _data != null )
				{
					if ( _data.ContainsKey("coins") )
					{
						BackendPlayer.Instance.Coins.Value = Convert.ToInt32( _data["coins"] );
					}
					if (_data.ContainsKey("playerStats"))
					{
						BackendPlayer.Instance.Stats.Update( _data["playerStats"].ToString() );
					}
				}

				var error = Backend.GetErrorFromCloudScriptExecution( res );
				if ( error != null )
				{
					if ( errorHandler != null ) errorHandler( error );
				}
				else
				{
					if ( _data != null )
					{
						if (_data.ContainsKey("match"))
						{
							Update( _data["match"].ToString() );
							LastUpdated = BackendPlayer.Instance.MatchesCurrentServerTime.Value;
						}
					}

					// Built from the same function result as the state updates above;
					// successHandler runs first, then the push notification, then analytics.
					var submitTurnResult = SubmitTurnResult.FromCloudScriptExecutionFunctionResult(_data);


					if ( successHandler != null ) successHandler( submitTurnResult );
					HandleSubmitTurnPushNotification( roundData, submitTurnResult );

					var analytics = new Dictionary<string, object>();
					{
						analytics.Add("score", roundData.Score.ToString());
						if (submitTurnResult.RoundOver)
						{
							// Depends on Update having set PreviousRound from the returned match
							// so that it holds the round that just ended.
							if (PreviousRound.CheckIfPlayerWon(MyPlayer))
								analytics.Add("haveWon", true);
							else
								analytics.Add("haveWon", false);
						}
						analytics.Add("turnCompleted", true);
					}
					UnityEngine.Analytics.Analytics.CustomEvent( "EndTurn", analytics );

					// EndMatch is logged in addition to EndTurn, and only when the server reports
					// the match as over.
					if (submitTurnResult.MatchOver)
						UnityEngine.Analytics.Analytics.CustomEvent( "EndMatch" );
				}
			}, (PlayFabError err) =>
			{
				if ( Debug.isDebugBuild )
				{
					Debug.LogError( err.ToString() );
				}
				if ( errorHandler != null ) errorHandler( new BackendError(err) );
			});
		}

		/// <summary>
		/// Sends MoveSubmitted, or RoundOver when the round ended, to OtherPlayer, with {"matchId":
		/// ID} as the JSON extra data and this match plus the round data as build input.
		/// </summary>
		private void HandleSubmitTurnPushNotification(BackendMatchRoundPlayerData roundData, SubmitTurnResult submitTurnResult)
		{
			var pushType = BackendPushNotificationTypes.MoveSubmitted;

			if ( submitTurnResult.RoundOver )
			{
				pushType = BackendPushNotificationTypes.RoundOver;
			}

			BackendPushNotificationBuildData pushData = new BackendPushNotificationBuildData();
			pushData.Match = this;
			pushData.RoundData = roundData;
			
			var pushExtraData = new Dictionary<string, string>()
			{
				{ "matchId", ID }
			};
			BackendPushNotifications.SendNotification( pushType, pushData, OtherPlayer, PlayFabSimpleJson.SerializeObject( pushExtraData ) );
		}

		/// <summary>
		/// Applies the returned match and playerStats, which coins are not read from here, before
		/// the error check; on success, calls successHandler and then sends MatchForfeit to
		/// OtherPlayer.
		/// </summary>
		public virtual void ForfeitMatch(Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
		{
			var request = new ExecuteCloudScriptRequest
			{
				FunctionName = "forfeitMatch",
				FunctionParameter = new Dictionary<string, string>()
				{
					{ "groupId", ID }
				}
			};

			PlayFabClientAPI.ExecuteCloudScript(request, (ExecuteCloudScriptResult res) => {
				var _data = (JsonObject)res.FunctionResult;
				if ( Debug.isDebugBuild )
				{
					Debug.LogError( "Forfeited: " + PlayFabSimpleJson.SerializeObject( _data ) );
				}
				if ( _data != null )
				{
					if (_data.ContainsKey("match"))
					{
						Update( _data["match"].ToString() );
						LastUpdated = BackendPlayer.Instance.MatchesCurrentServerTime.Value;
					}
					if (_data.ContainsKey("playerStats"))
					{
						BackendPlayer.Instance.Stats.Update( _data["playerStats"].ToString() );
					}
				}

				var error = Backend.GetErrorFromCloudScriptExecution( res );
				if ( error != null )
				{
					if ( errorHandler != null ) errorHandler( error );
				}
				else
				{
					if ( successHandler != null ) successHandler();

					// Push Notification
					var pushData = new Dictionary<string, string>()
					{
						{ "matchId", ID }
					};
					BackendPushNotificationBuildData pushNotificationBuildData = new BackendPushNotificationBuildData();
					pushNotificationBuildData.Match = this;
					BackendPushNotifications.SendNotification( BackendPushNotificationTypes.MatchForfeit, pushNotificationBuildData, OtherPlayer, PlayFabSimpleJson.SerializeObject( pushData ) );
				}
			}, (PlayFabError err) =>
			{
				if ( Debug.isDebugBuild )
				{
					Debug.LogError( err.ToString() );
				}
				if ( errorHandler != null ) errorHandler( new BackendError(err) );
			});
		}

		/// <summary>
		/// Reads nothing back from the result except errors. On success, the match leaves
		/// BackendPlayer's list before successHandler runs, and the MatchDeleted push still uses
		/// this instance's ID and players afterwards.
		/// </summary>
		public virtual void DeleteMatch(Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
		{
			var request = new ExecuteCloudScriptRequest
			{
				FunctionName = "deleteMatch",
				FunctionParameter = new Dictionary<string, string>()
				{
					{ "groupId", ID }
				}
			};

			PlayFabClientAPI.ExecuteCloudScript(request, (ExecuteCloudScriptResult res) => {
				var _data = (JsonObject)res.FunctionResult;
				if ( Debug.isDebugBuild )
				{
					Debug.LogError( "Deleted: " + PlayFabSimpleJson.SerializeObject( _data ) );
				}
				var error = Backend.GetErrorFromCloudScriptExecution( res );
				if ( error != null )
				{
					if ( errorHandler != null ) errorHandler( error );
				}
				else
				{
					// Get rid of local copy of match
					// - it would be restored if player went offline straight afterwards
					//   because local data would be cached by Backend
					BackendPlayer.Instance.RemoveMatchFromArray( this );

					if ( successHandler != null ) successHandler();

					// Push Notification
					var pushData = new Dictionary<string, string>()
					{
						{ "matchId", ID }
					};
					BackendPushNotificationBuildData data = new BackendPushNotificationBuildData();
					data.Match = this;
					BackendPushNotifications.SendNotification( BackendPushNotificationTypes.MatchDeleted, data, OtherPlayer, PlayFabSimpleJson.SerializeObject( pushData ) );
				}
			}, (PlayFabError err) =>
			{
				if ( Debug.isDebugBuild )
				{
					Debug.LogError( err.ToString() );
				}
				if ( errorHandler != null ) errorHandler( new BackendError(err) );
			});
		}

		/// <summary>
		/// Same flow as ForfeitMatch: the returned match and playerStats are applied before the
		/// error check, then on success the handler runs and MatchReactivated is pushed to
		/// OtherPlayer.
		/// </summary>
		public virtual void ReactivateMatch(Backend.BackendDelegate successHandler = null, Backend.ErrorDelegate errorHandler = null)
		{
			var request = new ExecuteCloudScriptRequest
			{
				FunctionName = "reactivateMatch",
				FunctionParameter = new Dictionary<string, string>()
				{
					{ "groupId", ID }
				}
			};

			PlayFabClientAPI.ExecuteCloudScript(request, (ExecuteCloudScriptResult res) => {
				var _data = (JsonObject)res.FunctionResult;
				if ( Debug.isDebugBuild )
				{
					Debug.LogError( "Reactivated: " + PlayFabSimpleJson.SerializeObject( _data ) );
				}
				if ( _data != null )
				{
					if (_data.ContainsKey("match"))
					{
						Update( _data["match"].ToString() );
						LastUpdated = BackendPlayer.Instance.MatchesCurrentServerTime.Value;
					}
					if (_data.ContainsKey("playerStats"))
					{
						BackendPlayer.Instance.Stats.Update( _data["playerStats"].ToString() );
					}
				}
				var error = Backend.GetErrorFromCloudScriptExecution( res );
				if ( error != null )
				{
					if ( errorHandler != null )
						errorHandler( error );
				}
				else
				{
					if ( successHandler != null )
						successHandler();

					// Push Notification
					var pushData = new Dictionary<string, string>()
					{
						{ "matchId", ID }
					};
					BackendPushNotificationBuildData data = new BackendPushNotificationBuildData();
					data.Match = this;
					BackendPushNotifications.SendNotification( BackendPushNotificationTypes.MatchReactivated, data, OtherPlayer, PlayFabSimpleJson.SerializeObject( pushData ) );
				}
			}, (PlayFabError err) =>
			{
				if ( Debug.isDebugBuild )
				{
					Debug.LogError( err.ToString() );
				}
				if ( errorHandler != null ) errorHandler( new BackendError(err) );
			});
		}

		public bool IsTurnBased
		{
			get
			{
				return BackendGameModesUtils.IsTurnBased( GameMode );
			}
		}

		/// <summary>
		/// Linear search against Backend.Instance.Player.ID; returns null when the local player is
		/// not in this match.
		/// </summary>
		public BackendMatchPlayer MyPlayer
		{
			get
			{
				for ( int i = 0; i < Players.Length; i++ )
				{
					if ( Players[i].ID == Backend.Instance.Player.ID )
					{
						return Players[i];
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Returns the first player whose ID differs from the local one; null when every player is
		/// the local player or Players is empty.
		/// </summary>
		public BackendMatchPlayer OtherPlayer
		{
			get
			{
				for ( int i = 0; i < Players.Length; i++ )
				{
					if ( Players[i].ID != Backend.Instance.Player.ID )
					{
						return Players[i];
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Matches by ID; null when no player has it.
		/// </summary>
		public BackendMatchPlayer GetPlayer( string id )
		{
			for ( int i = 0; i < Players.Length; i++ )
			{
				if ( Players[i].ID == id )
				{
					return Players[i];
				}
			}
			return null;
		}

		public bool OthersTurn
		{
			get
			{
				return CheckPlayersTurn( OtherPlayer );
			}
		}

		public bool MyTurn
		{
			get
			{
				return CheckPlayersTurn( MyPlayer );
			}
		}

		/// <summary>
		/// Prefers the current round's EndDateTime and falls back to StartDateTime; null when there
		/// is no current round, no entry for the player, or neither time is set.
		/// </summary>
		public DateTime? MyPlayerLastPlayed
		{
			get
			{
				DateTime? dateTime = null;
				if ( CurrentRound != null )
				{
					var roundPlayer = MyPlayerCurrentRoundData;
					if ( roundPlayer != null )
					{
						dateTime = roundPlayer.EndDateTime;
						if ( !dateTime.HasValue )
						{
							dateTime = roundPlayer.StartDateTime;
						}
					}
				}

				return dateTime;
			}
		}

		public DateTime? OtherPlayerLastPlayed
		{
			get
			{
				DateTime? dateTime = null;
				if ( CurrentRound != null )
				{
					var roundPlayer = OtherPlayerCurrentRoundData;
					if ( roundPlayer != null )
					{
						dateTime = roundPlayer.EndDateTime;
						if ( !dateTime.HasValue )
						{
							dateTime = roundPlayer.StartDateTime;
						}
					}
				}

				return dateTime;
			}
		}

		/// <summary>
		/// In turn-based matches with an in-range index, compares the player at that index by
		/// reference. Otherwise, finds the lowest Round among all players and treats the player as
		/// due when they are not ahead of it: with rounds 2 and 3 the lowest is 2, so the player on
		/// 2 gets true and the one on 3 false. Equal rounds give true for both, and an empty
		/// Players array leaves the minimum at int.MaxValue.
		/// </summary>
		public bool CheckPlayersTurn( BackendMatchPlayer player )
		{
			if ( IsTurnBased )
			{
				if ( TurnBasedPlayerTurn >= 0 &&
					TurnBasedPlayerTurn < Players.Length )
				{
					return Players[TurnBasedPlayerTurn] == player;
				}
			}

			int round = int.MaxValue;
			for ( int i = 0; i < Players.Length; i++ )
			{
				if ( Players[i].Round <= round )
				{
					round = Players[i].Round;
				}
			}
			return player.Round <= round;
		}

		/// <summary>
		/// Splits the stored letters string into its first two characters; null when no letters are
		/// stored.
		/// </summary>
		public string[] MyTurnLetters
		{
			get
			{
				var lettersStr = GetPlayersTurnLetters( MyPlayer );
				if ( !string.IsNullOrEmpty( lettersStr ) )
				{
					return new string[] { lettersStr[0].ToString(), lettersStr[1].ToString() };
				}
				return null;
			}
		}

		public BackendBoosterTypes[] MyTurnBoosters
		{
			get
			{
				return GetPlayersBoosters( MyPlayer );
			}
		}

		/// <summary>
		/// Returns the Letters of the player's current-round entry, or null when there is no
		/// current round.
		/// </summary>
		public string GetPlayersTurnLetters( BackendMatchPlayer player )
		{
			if ( CurrentRound != null )
			{
				var roundData = CurrentRound.GetDataOfPlayer( player );
				return roundData.Letters;
			}
			return null;
		}

		/// <summary>
		/// Same lookup as GetPlayersTurnLetters, returning the round entry's Boosters array
		/// instead.
		/// </summary>
		public BackendBoosterTypes[] GetPlayersBoosters( BackendMatchPlayer player )
		{
			if ( CurrentRound != null )
			{
				var roundData = CurrentRound.GetDataOfPlayer( player );
				return roundData.Boosters;
			}
			return null;
		}

		/// <summary>
		/// These four properties return null when the round they read is null, and otherwise
		/// whatever GetDataOfPlayer finds.
		/// </summary>
		public BackendMatchRoundPlayerData MyPlayerCurrentRoundData
		{
			get
			{
				if ( CurrentRound != null )
				{
					return CurrentRound.GetDataOfPlayer( MyPlayer );
				}
				return null;
			}
		}

		public BackendMatchRoundPlayerData MyPlayerPreviousRoundData
		{
			get
			{
				if ( PreviousRound != null )
				{
					return PreviousRound.GetDataOfPlayer( MyPlayer );
				}
				return null;
			}
		}

		public BackendMatchRoundPlayerData OtherPlayerCurrentRoundData
		{
			get
			{
				if ( CurrentRound != null )
				{
					return CurrentRound.GetDataOfPlayer( OtherPlayer );
				}
				return null;
			}
		}

		public BackendMatchRoundPlayerData OtherPlayerPreviousRoundData
		{
			get
			{
				if ( PreviousRound != null )
				{
					return PreviousRound.GetDataOfPlayer( OtherPlayer );
				}
				return null;
			}
		}

		/// <summary>
		/// Needs a previous round with at least one player entry. In turn-based matches, the answer
		/// comes from MyPlayerCurrentRoundData: true while the local player has no EndDateTime in
		/// the current round. Otherwise it is true when the given player is due to play by
		/// CheckPlayersTurn.
		/// </summary>
		public bool CheckIfPlayerShouldSeeRoundResults( BackendMatchPlayer player )
		{
			bool haveRoundResults = PreviousRound != null && PreviousRound.Players.Length > 0;
			
			// Enable round results screen for player if:
			// - The match is turn-based and the player has already taken a turn
			//   - We have to do this differently on turn-based matches since we cannot rely on the player's round
			//     because the server is always setting the turn to +1, instantly
			// - OR the match is not turn-based, and the player has not recently played
			if ( IsTurnBased )
			{
				bool playerHasTakenTurn = MyPlayerCurrentRoundData != null && MyPlayerCurrentRoundData.EndDateTime != null;
				return haveRoundResults && !playerHasTakenTurn;
			}
			else
			{
				return CheckPlayersTurn( player ) && haveRoundResults;
			}
		}

		/// <summary>
		/// Looks the player up again by ID and treats Round 0 as the start of a new match; previous
		/// match results must exist with at least one entry.
		/// </summary>
		public bool CheckIfPlayerShouldSeeMatchResults(BackendMatchPlayer player)
		{
			bool haveMatchResults = PreviousMatch != null && PreviousMatch.Results.Length > 0;
			bool playerIsOnNewRound = GetPlayer( player.ID ).Round == 0;

			if (IsTurnBased)
			{
				// Doing it the simple way for turn-based matches
				// because it is more reliable for simultaneous rounds:
				// - player is on round 0
				// - AND Previous match results exist
				return playerIsOnNewRound && haveMatchResults;
			}
			else
			{
				// Doing it the complex way for not turn based matches
				// because each players' rounds are necessary 
				// to detect if other player can play or not:
				// - this player has played the latest round
				// - AND the round they played is now 0
				// - AND Previous match results exist
				return CheckPlayersTurn( player ) &&
					playerIsOnNewRound &&
					haveMatchResults;
			}
		}
	}
}
