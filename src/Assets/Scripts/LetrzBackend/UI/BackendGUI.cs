/*
 * Immediate-mode debug panel for driving the backend by hand. It lets you log in, list matches and
 * create friend and random matches. For each match it can start and submit turns, and forfeit,
 * reactivate or delete the match. Each button sets workingOn before its call and each callback
 * clears it, and Busy, derived from it, hides most actions while a call is pending. The error
 * string doubles as a message slot for results: when set, it overlays the whole screen with a
 * Dismiss button, otherwise a pending workingOn overlays its label. Escape in Update also clears
 * the message.
 */
using System;
using UnityEngine;
using LetrzBackend;
using UnityEngine.UI;

namespace LetrzBackend.UI
{
	// -------------------------------------------------------------------------------------
	public class BackendGUI : MonoBehaviour
	{
		// private
		// -------------------------------------------------------------------------------------
		private string id;
		/// <summary>
		/// Opponent id typed for a friend match.
		/// </summary>
		private string otherId;
		/// <summary>
		/// Label of the call in progress; null or empty means idle.
		/// </summary>
		private string workingOn;
		/// <summary>
		/// Shown in the overlay until dismissed; holds backend errors and also plain status text
		/// such as turn results.
		/// </summary>
		private string error;
        private Vector2 matchesPos;
        /// <summary>
        /// Score and booster count typed for the next turn; one pair is shared by every match
        /// shown, not kept per match.
        /// </summary>
        private int score;
        private int boosters;

        // -------------------------------------------------------------------------------------
        private bool Busy
		{
			get { return !String.IsNullOrEmpty(workingOn); }
		}

		// -------------------------------------------------------------------------------------
		void Start()
		{
			this.id = "RANDOM-ID";
			this.otherId = String.Empty;

            if (Application.isMobilePlatform)
            {
                // Runs the screen at a quarter of its size on each axis, so IMGUI's fixed-pixel
                // controls come out four times larger: 1080x1920 becomes 270x480 in fullscreen.
                Screen.SetResolution(Screen.width / 4, Screen.height / 4, true);
            }
        }

		// -------------------------------------------------------------------------------------
		void OnGUI()
		{
			GUILayout.BeginArea(new Rect(0f, 0f, Screen.width, Screen.height));

			if(!Backend.Instance.LoggedIn)
			{
				GUILayout.Label("LoginID:");
				// The typed id goes to LoginAnonymous as the custom id, with createAccount passed
				// as true.
				this.id = GUILayout.TextField(this.id);

				// The button is evaluated first so it is drawn every pass; a click while Busy is
				// ignored.
				if(GUILayout.Button("LOG IN") && !Busy)
				{
					this.workingOn = "Loggin in";
					Backend.Instance.LoginAnonymous(this.id, true, () =>
					{
						this.workingOn = null;

					}, (err) =>
					{
						this.workingOn = null;
						this.error = err.ToString();
					});
				}
			}
			else
			{
				GUILayout.Label("Logged in as: " + BackendPlayer.Instance.DisplayName + ", Coins: " + BackendPlayer.Instance.Coins);
				GUILayout.TextField(BackendPlayer.Instance.ID);

				GUILayout.Label("Matches:");

				// When clicked, the rest of the match UI is skipped for this pass.
				if(GUILayout.Button("Refresh Matches"))
				{
					this.workingOn = "Refreshing";
					BackendPlayer.Instance.GetMatches(() =>
					{
						this.workingOn = null;
					}, err =>
					{
						this.workingOn = null;
						this.error = err.ToString();
					});
				}
				else if(!Busy)
				{
                    GUILayout.BeginVertical("box");
					if(!Busy)
					{
						GUILayout.Label("Create new match");
						this.otherId = GUILayout.TextField(this.otherId);

						if(GUILayout.Button("CREATE MATCH"))
						{
							this.workingOn = "Creating match";
							// Friend match against otherId with a fixed game mode and the Dutch
							// dictionary; the match passed to the callback is not used here.
							BackendPlayer.Instance.CreateMatch(new BackendPlayer.CreateMatchParameters(this.otherId)
                            {
                                GameMode = BackendGameModes.ClassicMultiplayer,
                                MatchCreationID = "FRD",
                                DictionaryLanguage = BackendDictionaryLanguages.Dutch
                            }, match =>
							{
								this.workingOn = null;
							}, (err) =>
							{
								this.workingOn = null;
								this.error = err.ToString();
							});
						}
					}
					GUILayout.EndVertical();

                    GUILayout.BeginVertical("box");
                    // Re-checked because the CREATE MATCH button above may have set workingOn
                    // earlier in this pass; with a callback that answers later, this section stays
                    // hidden until it clears.
                    if (!Busy)
                    {
                        GUILayout.Label("Create new random match");

                        if (GUILayout.Button("CREATE MATCH"))
                        {
                            this.workingOn = "Creating random match";
                            // DictionaryLanguage is set both in the constructor and in the
                            // initializer, to the same value.
                            BackendPlayer.Instance.CreateRandomMatch(new BackendPlayer.CreateRandomMatchParameters(BackendDictionaryLanguages.Dutch, BackendGameModes.ClassicMultiplayer)
                            {
                                DictionaryLanguage = BackendDictionaryLanguages.Dutch
                            }, match =>
                            {
                                this.workingOn = null;

                                // A null match on success is read as being queued rather than
                                // paired.
                                if (match == null)
                                {
                                    this.error = "Added to the queue";
                                }
                                else
                                {
                                    this.error = "New random match, yoohoo!";
                                }
                            }, (err) =>
                            {
                                this.workingOn = null;
                                this.error = err.ToString();
                            });
                        }
                    }
                    GUILayout.EndVertical();

                    this.matchesPos = GUILayout.BeginScrollView(this.matchesPos, "box");
					// Matches must not be null here; an empty array shows the placeholder instead
					// of the list.
					if(BackendPlayer.Instance.Matches.Length == 0)
					{
						GUILayout.Label("No matches");
					}
					else
					{
						foreach(BackendMatch match in BackendPlayer.Instance.Matches)
						{
							GUILayout.BeginVertical("box");

							GUILayout.BeginHorizontal();
							// Rich text tags in the label bold the turn marker.
							GUILayout.Label(match.OtherPlayer.ID + ": " + match.OtherPlayer.DisplayName + "; <b>" + (match.MyTurn ? "MY TURN" : "OTHERS TURN") + "</b>");
							GUILayout.FlexibleSpace();
							// Active matches offer only Forfeit; inactive ones offer Reactivate
							// and delete.
							if(match.IsActive)
							{
								if(GUILayout.Button("Forfeit"))
								{
									this.workingOn = "Forfeiting match...";
									match.ForfeitMatch(() =>
									{
										this.workingOn = null;
									}, (err) =>
									{
										this.error = err.ToString();
										this.workingOn = null;
									});
								}
							}
							else
							{
								if(GUILayout.Button("Reactivate"))
								{
									this.workingOn = "Reactivating match...";
									match.ReactivateMatch(() =>
									{
										this.workingOn = null;
									}, (err) =>
									{
										this.error = err.ToString();
										this.workingOn = null;
									});
								}
								if(GUILayout.Button("X"))
								{
									this.workingOn = "Deleting match...";
									match.DeleteMatch(() =>
									{
										this.workingOn = null;
									}, (err) =>
									{
										this.error = err.ToString();
										this.workingOn = null;
									});
								}
							}
							GUILayout.EndHorizontal();

							GUILayout.BeginVertical();
							if(!match.IsActive)
							{
								GUILayout.Label("<b>MATCH IS INACTIVE</b>");
							}
							GUILayout.Label(String.Format("Current round: {0}", match.MyPlayer.Round));
							GUILayout.Label(String.Format("Rounds: Me: {0} - Other: {1}", match.MyPlayer.RoundWins, match.OtherPlayer.RoundWins));
							GUILayout.Label(String.Format("Matches: Me: {0} - Other: {1}", match.MyPlayer.MatchWins, match.OtherPlayer.MatchWins));
							// Shows the time elapsed since LastUpdated as a TimeSpan, so it grows
							// every frame until the match is refreshed.
							GUILayout.Label(String.Format("Last Updated: {0}", DateTime.UtcNow - match.LastUpdated));

							if(match.MyTurn)
							{
								if(match.CheckIfPlayerShouldSeeRoundResults(match.MyPlayer))
								{
									GUILayout.Label("<b>PLAYER SHOULD SEE ROUND RESULTS</b>");
								}
									
								if(match.CheckIfPlayerShouldSeeMatchResults(match.MyPlayer))
								{
									GUILayout.Label("<b>PLAYER SHOULD SEE MATCH RESULTS</b>");
								}

								GUILayout.BeginVertical();

								GUILayout.BeginHorizontal();
								string scoreS = this.score.ToString();
								GUILayout.Label("Score:");
								// Text that does not parse leaves score as it was, so the field
								// snaps back next pass: typing 12a after 12 shows 12 again.
								scoreS = GUILayout.TextField(scoreS);
								int scoreI;
								if(Int32.TryParse(scoreS, out scoreI)) this.score = scoreI;

								string boostersS = this.boosters.ToString();

								GUILayout.EndHorizontal();
								GUILayout.BeginHorizontal();
								GUILayout.Label("Boosters:");
								boostersS = GUILayout.TextField(boostersS);
								int boostersI;
								if(Int32.TryParse(boostersS, out boostersI)) this.boosters = boostersI;
								GUILayout.EndHorizontal();

								// A value in StartDateTime for my round data is shown as the turn
								// having started; the START TURN button is still offered.
								var start = match.CurrentRound.GetDataOfPlayer(match.MyPlayer).StartDateTime;
                                if (start.HasValue) GUILayout.Label("TURN STARTED ALREADY");

                                if (GUILayout.Button("START TURN"))
                                {
                                    this.workingOn = "Starting turn";
                                    // The booster count is clamped to 0..3, and each slot gets a
                                    // random value from 0 to 4, since integer Range excludes its
                                    // upper bound. Entering 5 as the booster count gives three
                                    // random boosters.
                                    var boosters = new BackendBoosterTypes[Mathf.Clamp(this.boosters, 0, 3)];
                                    for (int i = 0; i < boosters.Length; i++)
                                    {
                                        boosters[i] = (BackendBoosterTypes)UnityEngine.Random.Range(0, 5);
                                    }
                                    match.StartTurn(new BackendMatch.StartTurnParameters()
                                    {
                                        Boosters = boosters
                                    }, () =>
                                    {
                                        this.workingOn = null;
                                        this.error = "TURN START";
                                    }, (err) =>
                                    {
                                        this.error = err.ToString();
                                        this.workingOn = null;
                                    });
                                }

                                if (GUILayout.Button("SUBMIT TURN"))
								{
									this.workingOn = "Submitting turn";
									// Only the score comes from the field; the words and boosters
									// sent are fixed test values.
									match.SubmitTurn(new BackendMatchRoundPlayerData()
                                    {
                                        Score = this.score,
                                        PlayedWords = new BackendMatchRoundPlayerData.WordData[]
                                        {
                                            new BackendMatchRoundPlayerData.WordData("AWESOMENESS", 200),
                                            new BackendMatchRoundPlayerData.WordData("ORDINARY", 100),
                                            new BackendMatchRoundPlayerData.WordData("SIMPLE", 50),
                                        },
                                        Boosters = new BackendBoosterTypes[]
                                        {
                                            BackendBoosterTypes.KeyboardBonus,
                                            BackendBoosterTypes.ExtraTime,
                                            BackendBoosterTypes.WordfieldBonus
                                        }

                                    }, (result) =>
									{
										this.workingOn = null;
										this.error = "TURN SUBMIT, RoundOver: " + result.RoundOver + ", MatchOver: " + result.MatchOver;
									}, (err) =>
									{
										this.error = err.ToString();
										this.workingOn = null;
									});
								}

								GUILayout.EndVertical();
							}

							// These two close the details block and then the match box opened at
							// the start of the row; both run whether or not it is my turn.
							GUILayout.EndVertical();
							GUILayout.EndVertical();
						}
					}
					GUILayout.EndScrollView();

				}
			}


			GUILayout.EndArea();

			// Drawn after the main area, in a second full-screen area, so it lies on top; a
			// message takes precedence over the busy label.
			if(!String.IsNullOrEmpty(error))
			{
				GUILayout.BeginArea(new Rect(0f, 0f, Screen.width, Screen.height));
				
				GUILayout.BeginVertical("box");
				GUILayout.BeginVertical("box");
				
				GUILayout.FlexibleSpace();
				GUILayout.Label(error);

				// Dismiss clears only the message; if workingOn is still set, its label shows on
				// the next pass.
				if(GUILayout.Button("Dismiss"))
				{
					this.error = null;
				}
				
				GUILayout.FlexibleSpace();
				GUILayout.EndVertical();
				GUILayout.EndVertical();

				GUILayout.EndArea();
			}
			else if(!String.IsNullOrEmpty(workingOn))
			{
				GUILayout.BeginArea(new Rect(0f, 0f, Screen.width, Screen.height));

				GUILayout.BeginVertical("box");
				GUILayout.BeginVertical("box");

				GUILayout.FlexibleSpace();
				GUILayout.Label(workingOn);
				GUILayout.FlexibleSpace();
				GUILayout.EndVertical();
				GUILayout.EndVertical();

				GUILayout.EndArea();
			}
		}

        void Update()
        {
            // Escape clears the message the same way as Dismiss.
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                this.error = null;
            }
        }
	}

}
