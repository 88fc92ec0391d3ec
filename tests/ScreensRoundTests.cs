/*
 * Drives the round start and round end scenes from the player's side: each test boots from the
 * splash to the main menu, sets up a match or single-player game, then clicks the scenes' buttons
 * and checks the shown texts against what the server stored. Opponent turns go straight through
 * CloudScript calls under the other account, while this player's turns go through the game's own
 * UI and backend classes. Call runs a backend request to its callback, Open refreshes the menu
 * list and opens one match row, and ToScene waits until a scene switch has fully ended before a
 * test looks at the new scene. MyTurnOnServer reads the stored match JSON back, so tests can check
 * what a button actually sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LetrzBackend;
using PlayFab;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The StartRound and EndRound scenes, built as the scenes hold them (example/Scenes.StartRound.cs,
// Scenes.EndRound.cs), driven through their buttons against the PlayFab stand-in; the opponent plays through CloudScript.
public class ScreensRoundTests
{
	/// <summary>
	/// Every test starts from a reset engine, title and scenes, since xUnit builds a new instance
	/// of this class for each Fact.
	/// </summary>
	public ScreensRoundTests() { TestHost.Reset(); }

	static BackendPlayer Me => BackendPlayer.Instance;

	// The start: splash, guest account, main menu.
	static void StartGame()
	{
		SceneManager.LoadScene("Splash");
		ToScene("MainMenu");
	}

	// The scene is loaded and its switch is over: the closing animation starts three frames after the load (another
	// switch asked before it ends is ignored).
	static void ToScene(string name)
	{
		Assert.True(TestHost.RunToScene(name));
		// Four frames carry the wait past the three-frame delay, so the closing animation has
		// begun before waitForMe is polled; polling earlier could see it still false and return
		// too soon.
		EngineHost.RunFrames(4);
		Assert.True(EngineHost.RunUntil(() => !SceneSwitchManager.instance.visuals.waitForMe));
		EngineHost.RunFrames(1);
	}

	static PlayFabAccount Opponent(string name)
	{
		PlayFabAccount account = PlayFabTitle.CreateAccount("device-" + name);
		account.DisplayName = name;
		return account;
	}

	// Runs a backend call to its answer.
	static void Call(Action<Backend.BackendDelegate, Backend.ErrorDelegate> call)
	{
		bool done = false;
		// Success sets the flag, and any error fails the test at once with its description, so a
		// test never waits on a failed request.
		call(() => done = true, e => Assert.Fail("backend error " + e));
		// RunUntil giving up before the answer arrives fails this assertion.
		Assert.True(EngineHost.RunUntil(() => done));
	}

	static BackendMatch CreateMatch(PlayFabAccount other, BackendGameModes mode)
	{
		BackendMatch match = null;
		// The match is always in English, so the letter pairs and words checked later come from
		// the English lists.
		var parameters = new BackendPlayer.CreateMatchParameters(other.PlayFabId) { GameMode = mode, DictionaryLanguage = BackendDictionaryLanguages.English };
		// The callback stores the created match before signalling done, so the value is set by the
		// time Call returns.
		Call((ok, err) => Me.CreateMatch(parameters, m => { match = m; ok(); }, err));
		return match;
	}

	// On the main menu: the list refreshed as its pull to refresh does, then the match against that opponent opened.
	static BackendMatch Open(string opponent, string scene)
	{
		// The matches are fetched first and FillList then rebuilds the rows from that fresh list,
		// so a match created or changed since the menu opened gets its row.
		Call((ok, err) => Me.GetMatches(ok, err));
		Shown<MainMenuListVisuals>().FillList();
		EngineHost.RunFrames(1);
		// Single needs exactly one row whose text is the opponent's name; no row, or two, fails
		// the test. That row's right button opens the match.
		UnityEngine.Object.FindObjectsOfType<MainMenuListItem>().Single(row => row.content.text == opponent).rightButton.onClick.Invoke();
		ToScene(scene);
		// Opening a match stores it in the persistent data that the next scenes read, so this
		// returns the match those scenes show.
		return LetrzPersistentData.Instance.MultiplayerMatch;
	}

	// The opponent's whole turn, as its own app plays it.
	static void OpponentPlays(PlayFabAccount other, string matchId, int score, string words)
	{
		// The opponent's turn always uses the letters E and R and no boosters, so only E and R are
		// highlighted in its words.
		var args = new Dictionary<string, string> { { "groupId", matchId }, { "letters", "ER" }, { "boosters", "[]" } };
		Assert.Null(PlayFabTitle.ExecuteCloudScriptAs(other.PlayFabId, "startTurn", args).Error);
		// words is a JSON array of word and score pairs, e.g. [["ROSE",18],["ERA",12]] with a
		// score of 30.
		args = new Dictionary<string, string> { { "groupId", matchId }, { "score", score.ToString() }, { "words", words } };
		Assert.Null(PlayFabTitle.ExecuteCloudScriptAs(other.PlayFabId, "submitTurn", args).Error);
	}

	static JsonObject MyTurnOnServer(string matchId)
	{
		// The whole match is one JSON string under the key match in the shared group named by the
		// match ID.
		var match = (JsonObject)PlayFabSimpleJson.DeserializeObject(PlayFabTitle.SharedGroups[matchId]["match"].Value);
		// Player IDs sorted ordinally give each player's index into the cr array; with IDs B7 and
		// 4C, 4C sorts first and owns entry 0.
		var ids = ((JsonObject)match["ps"]).Keys.OrderBy(k => k, StringComparer.Ordinal).ToList();
		// The result is this player's turn in the current round: the tests read l as its letters,
		// b its booster codes, s its score and w its words.
		return (JsonObject)((JsonArray)match["cr"])[ids.IndexOf(Me.ID)];
	}

	static void Click(Component parent, string path = null)
	{
		(path == null ? parent.transform : parent.transform.Find(path)).GetComponent<Button>().onClick.Invoke();
		// path is relative to the parent's transform; with no path the parent itself carries the
		// Button. Two frames let the click's handlers run and any popup they open appear.
		EngineHost.RunFrames(2);
	}

	/// <summary>
	/// With firstToRounds at 1 the first round won ends the match; a round won pays 10 coins and a
	/// match won 50, the +10 and +50 the end screens show.
	/// </summary>
	static void FirstToOneRound() => PlayFabTitle.SetTitleData("MatchSettings", "{\"expireHours\":72,\"matchWinCoins\":50,\"roundWinCoins\":10,\"firstToRounds\":1}");

	/// <summary>
	/// A turn's own letters appear in the top-word texts wrapped in this color tag; every other
	/// letter stays plain.
	/// </summary>
	static string Hi(string letter) => "<color=#F17B00FF>" + letter + "</color>";

	static T Shown<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

	/// <summary>
	/// Only popups under the popup parent count, so an empty array means every popup is closed.
	/// </summary>
	static PopupVisuals[] Popups() => PopupManager.instance.popupParent.GetComponentsInChildren<PopupVisuals>();

	/// <summary>
	/// Each booster type has exactly one toggle on the start screen; Single fails otherwise.
	/// </summary>
	static BoosterToggle Toggle(StartRoundManager manager, BackendBoosterTypes type) => manager.boosters.Single(b => b.type == type);

	[Fact]
	public void StartRound_Classic_BoostersCostCoins_AtMostThree_StartTurnPaysAndGoesToGameRound()
	{
		StartGame();
		PlayFabAccount olga = Opponent("Olga");
		CreateMatch(olga, BackendGameModes.ClassicMultiplayer);
		BackendMatch match = Open("Olga", "StartRound");

		var manager = Shown<StartRoundManager>();
		StartRoundVisuals visuals = manager.visuals;
		Assert.Equal("Your turn", Shown<HeaderVisuals>().label.text);
		Assert.Equal("You", visuals.myName.text);
		Assert.Equal("Olga", visuals.theirName.text);
		Assert.Equal("Round 1", visuals.header.text);
		// The currency text shows the total price of the selected boosters, so it starts at 0.
		Assert.Equal("0", visuals.currency.text);
		Assert.Equal("No booster selected.", visuals.boosterDescription.text);
		Assert.True(manager.boostersPanel.activeInHierarchy);
		Assert.False(manager.gameModeManagersContainer.transform.Find("SelectLetters").gameObject.activeSelf);

		Click(Toggle(manager, BackendBoosterTypes.DoubleWordValue));
		// Double word value costs 30, and selecting it shows its description.
		Assert.Equal("30", visuals.currency.text);
		Assert.Equal("Double word value: your next word counts twice.", visuals.boosterDescription.text);
		Click(Toggle(manager, BackendBoosterTypes.ExtraTime));
		Click(Toggle(manager, BackendBoosterTypes.KeyboardBonus));
		// Extra time and keyboard bonus add 20 each: 30 + 20 + 20 = 70.
		Assert.Equal("70", visuals.currency.text);
		Assert.True(Toggle(manager, BackendBoosterTypes.KeyboardBonus).toggleOn.activeSelf);

		// a fourth booster is refused
		Click(Toggle(manager, BackendBoosterTypes.WordfieldBonus));
		// The fourth toggle opens exactly one popup and leaves that toggle off and the total at
		// 70.
		PopupVisuals popup = Assert.Single(Popups());
		Assert.Equal("Too many boosters", popup.header.text);
		Click(popup.buttonA);
		Assert.False(Toggle(manager, BackendBoosterTypes.WordfieldBonus).State);
		Assert.False(Toggle(manager, BackendBoosterTypes.WordfieldBonus).toggleOn.activeSelf);
		Assert.Equal("70", visuals.currency.text);

		Click(Toggle(manager, BackendBoosterTypes.ExtraTime));
		// Turning extra time off gives back its 20, 70 - 20 = 50, and the description goes back to
		// the empty text.
		Assert.Equal("50", visuals.currency.text);
		Assert.Equal("No booster selected.", visuals.boosterDescription.text);

		Click(visuals, "BoostersPanel/StartButton");
		ToScene("GameRound");
		JsonObject turn = MyTurnOnServer(match.ID);
		// Only the two kept boosters reach the server, as two codes compared after sorting.
		Assert.Equal(new[] { "DL", "DW" }, ((JsonArray)turn["b"]).Select(b => b.ToString()).OrderBy(b => b));
		// Starting the turn charges the 50 both on the server and in the client's coin count, from
		// the 100 the account starts with.
		Assert.Equal(50, PlayFabTitle.GetCoins(Me.ID));
		Assert.Equal(50, Me.Coins.Value);
		string letters = turn["l"].ToString();
		DoubleLetter pairs = Resources.Load<DoubleLetter>("DoubleLetter-EN");
		// The letters drawn for the turn must be a listed English pair with at least the minimum
		// number of words.
		Assert.Contains(pairs.combos, c => c.letters == letters && c.words >= pairs.minimumWords);
		// The client holds the same letters the server stored.
		Assert.Equal(letters, string.Concat(LetrzPersistentData.Instance.MultiplayerMatch.MyTurnLetters));
	}

	[Fact]
	public void StartRound_NotEnoughCoins_OffersTheStore_RefusedBoosterGivesItsSlotBack_CancelToMainMenu()
	{
		StartGame();
		// Setting 70 coins on the account and reading them back makes the client's count 70 before
		// the start screen opens.
		PlayFabTitle.FindAccount(Me.ID).Coins = 70;
		Call((ok, err) => Me.GetCurrentCoins(ok, err));
		CreateMatch(Opponent("Olga"), BackendGameModes.ClassicMultiplayer);
		BackendMatch match = Open("Olga", "StartRound");
		var manager = Shown<StartRoundManager>();

		Click(Toggle(manager, BackendBoosterTypes.DoubleWordValue));
		Click(Toggle(manager, BackendBoosterTypes.FreeWords));
		Click(Toggle(manager, BackendBoosterTypes.ExtraTime));
		// Double word value and free words cost 30 + 30 = 60, leaving 10 of 70, so extra time at
		// 20 is refused with a popup.
		PopupVisuals popup = Assert.Single(Popups());
		Assert.Equal("Not enough coins", popup.header.text);
		Assert.False(Toggle(manager, BackendBoosterTypes.ExtraTime).State);
		Assert.Equal("60", manager.visuals.currency.text);
		Click(popup.buttonA);
		// The popup's first button replaces it with the store popup, whose Back button closes it.
		var store = Assert.IsType<PopupScrollVisuals>(Assert.Single(Popups()));
		Assert.Equal("Store", store.header.text);
		Assert.Equal("Back", store.buttonALabel.text);
		Click(store.buttonA);
		Assert.Empty(Popups());

		// the refused booster took no slot: three boosters still fit
		Click(Toggle(manager, BackendBoosterTypes.FreeWords));
		Click(Toggle(manager, BackendBoosterTypes.ExtraTime));
		Click(Toggle(manager, BackendBoosterTypes.KeyboardBonus));
		Assert.Empty(Popups());
		// Free words off gives back 30, and extra time and keyboard bonus add 20 each: 30 + 20 +
		// 20 = 70, exactly the coins held, so no popup opens.
		Assert.Equal("70", manager.visuals.currency.text);

		Click(manager.visuals, "CancelButton");
		ToScene("MainMenu");
		// Cancel starts no turn, so the coins stay at 70 and the stored turn has no sd entry.
		Assert.Equal(70, PlayFabTitle.GetCoins(Me.ID));
		Assert.False(MyTurnOnServer(match.ID).ContainsKey("sd"));
	}

	[Fact]
	public void StartRound_SelectLetters_FirstPlayerChoosesTheLetters_SecondPlaysThemWithBoostersOnly()
	{
		StartGame();
		// Paul started a match against me and played his turn: my turn has his letters, no letters to choose
		PlayFabAccount paul = Opponent("Paul");
		// gameModeId SL makes the other account's match a select-letters one, created by that
		// account with this player on the other side.
		var args = new Dictionary<string, string> { { "otherId", Me.ID }, { "gameModeId", "SL" }, { "matchLanguageId", "EN" } };
		string paulsMatch = ((JsonObject)PlayFabTitle.ExecuteCloudScriptAs(paul.PlayFabId, "createMatch", args).FunctionResult)["matchId"].ToString();
		// The creator plays first, so this player's turn arrives with its letters already set.
		OpponentPlays(paul, paulsMatch, 20, "[[\"HERO\",20]]");
		Open("Paul", "StartRound");
		var manager = Shown<StartRoundManager>();
		// The true argument finds the letter chooser even though its object is inactive.
		var choose = manager.gameModeManagersContainer.GetComponentInChildren<StartRoundSelectLettersManager>(true);
		// As second player in select-letters only the booster panel shows, and its back button
		// leaves the scene.
		Assert.True(manager.boostersPanel.activeSelf);
		Assert.False(choose.gameObject.activeSelf);
		// back from the boosters leaves the round
		Shown<HeaderVisuals>().backButton.onClick.Invoke();
		ToScene("MainMenu");

		CreateMatch(Opponent("Olga"), BackendGameModes.SelectLettersMultiplayer);
		BackendMatch match = Open("Olga", "StartRound");
		manager = Shown<StartRoundManager>();
		choose = Shown<StartRoundSelectLettersManager>();
		// As first player the letter chooser shows first, with the booster panel hidden.
		Assert.False(manager.boostersPanel.activeSelf);
		// Before any choice the turn's start parameters already hold the two letters the scrollers
		// show.
		Assert.Equal(manager.multiplayerStartTurnParams.Letters, new[] { choose.SelectedLetter1, choose.SelectedLetter2 });
		choose.letterScroller1.ClickedLetterItem(choose.letterScroller1.itemsContainer.Find("Q").gameObject);
		choose.letterScroller2.ClickedLetterItem(choose.letterScroller2.itemsContainer.Find("U").gameObject);
		// Thirty frames let the first scroller settle on Q.
		EngineHost.RunFrames(30);
		// The expected position is 1 - 16/25 = 0.36, compared to three decimals.
		Assert.Equal(1f - 16f / 25f, choose.letterScroller1.scrollRect.verticalNormalizedPosition, 3);
		Click(choose, "ContinueButton");
		Assert.True(manager.boostersPanel.activeSelf);
		Assert.False(choose.gameObject.activeSelf);
		// back from the boosters returns to the letters
		Shown<HeaderVisuals>().backButton.onClick.Invoke();
		EngineHost.RunFrames(2);
		Assert.False(manager.boostersPanel.activeSelf);
		Assert.True(choose.gameObject.activeSelf);
		// Back from the boosters stays in the StartRound scene here, unlike for the second player.
		Assert.Equal("StartRound", SceneManager.GetActiveScene().name);
		Click(choose, "ContinueButton");

		Click(manager.visuals, "BoostersPanel/StartButton");
		ToScene("GameRound");
		// The letters sent with the turn are the chosen pair.
		Assert.Equal("QU", MyTurnOnServer(match.ID)["l"].ToString());
	}

	[Fact]
	public void Blitz_StartRoundStartsTheGame_EndRoundEndsItAndShowsScoreAndWords_ContinueToMainMenu()
	{
		StartGame();
		// The creation callback switches to StartRound itself once the game exists.
		CreateMatchUtility.CreateSingleplayerGame(BackendGameModes.BlitzSingleplayer, BackendDictionaryLanguages.English,
			() => SceneSwitchManager.instance.SceneSwitch("StartRound", BackendGameModes.BlitzSingleplayer, true));
		ToScene("StartRound");
		var manager = Shown<StartRoundManager>();
		var demo = Shown<StartRoundBlitzTutorial>();
		Assert.False(manager.boostersPanel.activeSelf);
		// Ninety frames let the blitz demo play long enough to score.
		EngineHost.RunFrames(90);
		Assert.NotEqual("0", demo.score.text);

		Click(demo, "ContinueButton");
		ToScene("GameRound");
		BackendSingleplayerGame game = LetrzPersistentData.Instance.SingleplayerGame;
		JsonObject onServer = PlayFabTitle.SingleplayerGames[game.ID];
		// A blitz game gets two letters, stored the same on server and client.
		Assert.Equal(2, game.Letters.Length);
		Assert.Equal(game.Letters, onServer["letters"].ToString());

		// the round ends as GameManager ends it: score and words (best first) in the game
		string a = game.Letters.Substring(0, 1), b = game.Letters.Substring(1, 1), x = "QXZ".First(c => !game.Letters.Contains(c)).ToString();
		// x is the first of Q, X and Z that is not a game letter, so in the word a + x + b only a
		// and b are highlighted and in xx nothing is.
		game.Score = 42;
		game.PlayedWords = new[] { new BackendSingleplayerGame.WordData((a + x + b).ToLower(), 24), new BackendSingleplayerGame.WordData(x + x, 18) };
		SceneSwitchManager.instance.SceneSwitch("EndRound");
		ToScene("EndRound");
		var results = Shown<EndRoundBlitzVisuals>();
		Assert.NotNull(results);
		Assert.Equal("You", results.userName.text);
		Assert.Equal("42", results.score.text);
		// Words are shown uppercased, one per line, in the order given.
		Assert.Equal(Hi(a) + x + Hi(b) + "\n" + x + x, results.topWords.text);
		Assert.Equal("42", onServer["score"].ToString());
		Assert.Equal(2, ((JsonArray)onServer["words"]).Count);
		// Ending the game on the server records a play time of 30.
		Assert.Equal("30", onServer["playTime"].ToString());
		Assert.NotNull(onServer["ended"]);
		// A blitz end shows only its own results view, not the multiplayer round results.
		Assert.Null(Shown<RoundResultsVisuals>());

		Click(results, "ContinueButton");
		ToScene("MainMenu");
	}

	[Fact]
	public void EndRound_SubmitFailsThenRetried_Waiting_OpenedAfterTheOpponent_RoundWonThenMatchWon_ToStartRound()
	{
		// Set before the start, so one round won ends this match.
		FirstToOneRound();
		StartGame();
		PlayFabAccount olga = Opponent("Olga");
		BackendMatch match = CreateMatch(olga, BackendGameModes.ClassicMultiplayer);

		// the round ends as GameManager ends it: score and words (best first) in the round data
		LetrzPersistentData.Instance.MultiplayerMatch = match;
		// The round data is filled in without any turn started on the server, so the submit on
		// EndRound fails.
		LetrzPersistentData.Instance.MultiplayerRoundData = new BackendMatchRoundPlayerData
		{
			Score = 42,
			PlayedWords = new[] { new BackendMatchRoundPlayerData.WordData("house", 24), new BackendMatchRoundPlayerData.WordData("horse", 18) }
		};
		SceneSwitchManager.instance.SceneSwitch("EndRound");
		ToScene("EndRound");
		// the server has no started turn to take the score (its start got lost): only Retry is offered, and once the
		// turn is known there, Retry sends the score
		PopupVisuals popup = Assert.Single(Popups());
		Assert.Equal("Could not send your turn", popup.header.text);
		Assert.Equal("Retry", popup.buttonALabel.text);
		Assert.False(popup.buttonB.gameObject.activeSelf);
		// Starting the turn now, with letters O and S and extra time at 20 coins, gives the server
		// a turn to take the score.
		Call((ok, err) => match.StartTurn(new BackendMatch.StartTurnParameters(new[] { "O", "S" }) { Boosters = new[] { BackendBoosterTypes.ExtraTime } }, ok, err));
		Click(popup.buttonA);
		RoundResultsVisuals results = null;
		// results is assigned inside the wait, so it holds the view once it appears.
		Assert.True(EngineHost.RunUntil(() => (results = Shown<RoundResultsVisuals>()) != null));

		JsonObject turn = MyTurnOnServer(match.ID);
		Assert.Equal("42", turn["s"].ToString());
		Assert.Equal("HOUSE", ((JsonArray)((JsonArray)turn["w"])[0])[0].ToString().ToUpper());
		Assert.Equal("Waiting for your opponent", results.topHeader.text);
		Assert.Equal("Waiting for your opponent", Shown<HeaderVisuals>().label.text);
		Assert.True(results.waitingForOpponentContainer.activeSelf);
		Assert.False(results.opponentResultsContainer.activeSelf);
		Assert.Equal("42", results.myScore.text);
		// O and S are highlighted in both words; R in HORSE is not a turn letter and stays plain.
		Assert.Equal("H" + Hi("O") + "U" + Hi("S") + "E\nH" + Hi("O") + "R" + Hi("S") + "E", results.myTopWords.text);
		// Only the booster bought with the turn shows as active.
		Assert.Equal(new[] { BackendBoosterTypes.ExtraTime }, results.myBoosters.Where(b => b.gameObject.activeSelf).Select(b => b.type));
		Click(results, "ContinueButton");
		ToScene("MainMenu");

		// Olga plays less with her own letters; the match opened again shows the round and then the match
		OpponentPlays(olga, match.ID, 30, "[[\"ROSE\",18],[\"ERA\",12]]");
		// With both turns in, opening the match goes straight to EndRound.
		Open("Olga", "EndRound");
		results = Shown<RoundResultsVisuals>();
		Assert.Equal("You won the round!", results.topHeader.text);
		Assert.True(results.youWinContainer.activeSelf);
		Assert.False(results.otherWinContainer.activeSelf);
		// +10 is roundWinCoins from the match settings.
		Assert.Equal("+10", results.winRewardsText.text);
		Assert.True(results.opponentResultsContainer.activeSelf);
		Assert.Equal("Olga", results.theirName.text);
		Assert.Equal("42", results.myScore.text);
		Assert.Equal("30", results.otherScore.text);
		// The opponent's letters are E and R, so ROSE marks its E and ERA both its E and R.
		Assert.Equal("ROS" + Hi("E") + "\n" + Hi("E") + Hi("R") + "A", results.otherTopWords.text);
		Assert.Empty(results.otherBoosters.Where(b => b.gameObject.activeSelf));
		Click(results, "ContinueButton");

		var matchResults = Shown<MatchResultsVisuals>();
		Assert.NotNull(matchResults);
		Assert.Equal("You won the match!", matchResults.topHeader.text);
		Assert.Equal("1", matchResults.myScore.text);
		Assert.Equal("0", matchResults.otherScore.text);
		Assert.Equal("+50", matchResults.winRewardsText.text);
		Assert.True(matchResults.winRewardsContainer.activeSelf);
		// 100 at start, 20 for extra time, 10 for the round and 50 for the match: 100 - 20 + 10 +
		// 50 = 140.
		Assert.Equal(100 - 20 + 10 + 50, PlayFabTitle.GetCoins(Me.ID));
		Click(matchResults, "ContinueButton");
		ToScene("StartRound");
	}

	[Fact]
	public void EndRound_SubmittedAfterTheOpponent_TieToNextRound_ThenLostRoundAndMatch()
	{
		FirstToOneRound();
		StartGame();
		PlayFabAccount olga = Opponent("Olga");
		string id = CreateMatch(olga, BackendGameModes.ClassicMultiplayer).ID;
		// The opponent moves first with 0 points and no words.
		OpponentPlays(olga, id, 0, "[]");

		// my round runs out without a word: 0 against 0
		Open("Olga", "StartRound");
		Click(Shown<StartRoundVisuals>(), "BoostersPanel/StartButton");
		ToScene("GameRound");
		// ToScene waits for the round to end by itself and switch to EndRound; RunToScene allows
		// up to 20000 frames for that.
		ToScene("EndRound");
		var results = Shown<RoundResultsVisuals>();
		// 0 against 0 gives nobody the round, so a match needing one round won goes on.
		Assert.Equal("It's a tie!", results.topHeader.text);
		Assert.False(results.youWinContainer.activeSelf);
		Assert.False(results.otherWinContainer.activeSelf);
		Assert.Equal("0", results.myScore.text);
		Assert.Equal("0", results.otherScore.text);
		Click(results, "ContinueButton");
		ToScene("StartRound");
		// A tie still counts as a round played, so the next start shows Round 2.
		Assert.Equal("Round 2", Shown<StartRoundVisuals>().header.text);

		// The opponent's 12 beats this player's 0 in round 2.
		OpponentPlays(olga, id, 12, "[[\"ROSE\",12]]");
		Click(Shown<StartRoundVisuals>(), "BoostersPanel/StartButton");
		ToScene("GameRound");
		ToScene("EndRound");
		results = Shown<RoundResultsVisuals>();
		Assert.Equal("You lost the round", results.topHeader.text);
		Assert.True(results.otherWinContainer.activeSelf);
		Assert.False(results.winRewardsContainer.activeSelf);
		Assert.Equal("12", results.otherScore.text);
		Click(results, "ContinueButton");

		var matchResults = Shown<MatchResultsVisuals>();
		Assert.Equal("You lost the match", matchResults.topHeader.text);
		Assert.Equal("0", matchResults.myScore.text);
		Assert.Equal("1", matchResults.otherScore.text);
		Assert.True(matchResults.otherWinContainer.activeSelf);
		Assert.False(matchResults.winRewardsContainer.activeSelf);
		// The opponent's coins: 100 at start, no boosters, 10 for the round and 50 for the match,
		// 160.
		Assert.Equal(100 + 10 + 50, PlayFabTitle.GetCoins(olga.PlayFabId));
		Click(matchResults, "ContinueButton");
		ToScene("StartRound");
		// After the match has ended the start screen shows Round 1 again.
		Assert.Equal("Round 1", Shown<StartRoundVisuals>().header.text);
	}

	[Fact]
	public void Forfeit_TheOpponentGivesUp_TheMatchOpensOnTheRoundAndMatchWon()
	{
		StartGame();
		PlayFabAccount olga = Opponent("Olga");
		string id = CreateMatch(olga, BackendGameModes.ClassicMultiplayer).ID;
		// This player's own turn of 42 is played through CloudScript under its own account.
		OpponentPlays(PlayFabTitle.FindAccount(Me.ID), id, 42, "[[\"HOUSE\",24],[\"HORSE\",18]]");
		// The opponent forfeits before playing its turn.
		Assert.Null(PlayFabTitle.ExecuteCloudScriptAs(olga.PlayFabId, "forfeitMatch", new Dictionary<string, string> { { "groupId", id } }).Error);

		Open("Olga", "EndRound");
		var results = Shown<RoundResultsVisuals>();
		// The forfeit shows as a round won 42 to 0, then a match won 1 to 0.
		Assert.Equal(("You won the round!", "42", "0"), (results.topHeader.text, results.myScore.text, results.otherScore.text));
		Click(results, "ContinueButton");
		var matchResults = Shown<MatchResultsVisuals>();
		Assert.Equal(("You won the match!", "1", "0"), (matchResults.topHeader.text, matchResults.myScore.text, matchResults.otherScore.text));
		Assert.DoesNotContain(EngineHost.Logs, l => l.Contains("Exception"));
	}
}
