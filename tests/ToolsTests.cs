/*
 * Runs the editor and debug tools through the entry points the editor or a debug scene would use,
 * and checks what they produce: the word-list scrambler and the file it writes, the letter and
 * letter-pair counters, the immediate-mode GUI testers that drive mock players or the server by
 * clicking labelled buttons, and the mock backend and mock game data that start scenes directly.
 * File-writing tools run inside a temporary working directory that is removed afterwards. GUI
 * tests type into numbered fields and click buttons by label, then read back the labels drawn in
 * the last GUI pass. Components are mostly added to an inactive object, set up, then activated, so
 * their settings are in place before they wake.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LetrzBackend;
using LetrzBackend.Mock;
using LetrzBackend.UI;
using LetrzBackend.Utils;
using PlayFab;
using PlayFab.Json;
using UnityEngine;
using Xunit;

// The editor and debug tools, each run through its own entry point as the editor or a debug scene runs it.
public class ToolsTests
{
	/// <summary>
	/// Each test starts from a reset engine, title and scenes.
	/// </summary>
	public ToolsTests() { TestHost.Reset(); }

	// The tools write their files beside the editor's working directory: here a temporary one.
	static void InTempDir(Action<string> body)
	{
		// The temporary directory is created and the old working directory kept before switching,
		// so it can be restored.
		string old = Directory.GetCurrentDirectory(), dir = Directory.CreateTempSubdirectory("letrz-tools").FullName;
		Directory.SetCurrentDirectory(dir);
		// The finally restores the working directory and deletes the temporary one with its
		// contents even when an assertion inside body throws.
		try { body(dir); }
		finally { Directory.SetCurrentDirectory(old); Directory.Delete(dir, true); }
	}

	[Fact]
	public void EncryptWordList_WritesTheScrambledListTheDictionaryLoads()
	{
		LetrzScrambler scrambler = Resources.Load<LetrzScrambler>("LetrzScrambler");
		// One word per key: prefixes of a 12-letter word give lengths 1 to keys.Length, which
		// needs keys.Length to be at most 12.
		for (int n = 1; n <= scrambler.keys.Length; n++)
		{
			string word = "ONTVANGSTHAL".Substring(0, n), scrambled = scrambler.Scramble(word);
			// A scrambled word is one character longer than the word, and its first n characters
			// differ from it.
			Assert.Equal(word.Length + 1, scrambled.Length);
			Assert.NotEqual(word, scrambled.Substring(0, n));
			// The key read back from a scrambled word is the one at index length - 1, e.g. key 2
			// for a three-letter word.
			Assert.Equal(scrambler.keys[n - 1].character, scrambler.GetKey(scrambled).character);
			Assert.Equal(word, scrambler.Unscramble(scrambled));
		}

		InTempDir(dir =>
		{
			EncryptWordList tool = new GameObject("Encrypt").AddComponent<EncryptWordList>();
			// With no text asset set, Encrypt logs an error.
			tool.Encrypt();
			Assert.Contains("Error: No text asset found", EngineHost.Logs);
			// The list mixes case, leading and trailing spaces, CRLF and LF endings and an empty
			// line.
			TextAsset list = new TextAsset(" aap\r\nBoom\n\nonbegrijpelijkheid\nontvangsthal\nkat \nzee");
			list.name = "WordList-NL";
			tool.textAsset = list;
			tool.Encrypt();
			// With no scrambler set, Encrypt logs another error.
			Assert.Contains("Error: No scrambler found", EngineHost.Logs);

			// The file goes under Assets/Resources of the working directory, named with the suffix
			// that follows WordList- in the asset's name.
			string file = Path.Combine(dir, "Assets", "Resources", "WordList-encrypted-NL.txt");
			// Expected: each word trimmed and uppercased, the empty line dropped and the 18-letter
			// word left out, in the list's order.
			string[] expected = { "AAP", "BOOM", "ONTVANGSTHAL", "KAT", "ZEE" };
			tool.scrambler = scrambler;
			tool.Encrypt();
			// A successful run clears the text asset.
			Assert.Null(tool.textAsset);
			// The file holds scrambled words joined by the scrambler's delimiter, each unscrambled
			// on its own.
			Assert.Equal(expected, File.ReadAllText(file).Split(scrambler.delimiter).Select(scrambler.Unscramble));

			tool.textAsset = list;
			tool.shuffleWordList = true;
			tool.Encrypt();
			string[] shuffled = File.ReadAllText(file).Split(scrambler.delimiter).Select(scrambler.Unscramble).ToArray();
			// With shuffling on, the same five words come out in another order.
			Assert.NotEqual(expected, shuffled);
			Assert.Equal(expected.OrderBy(w => w), shuffled.OrderBy(w => w));
		});
	}

	[Fact]
	public void CountTools_WriteTheLetterAndLetterPairCountsOfTheirLists()
	{
		InTempDir(dir =>
		{
			Keyboard keyboard = Resources.Load<Keyboard>("Keyboard-NL");
			GameObject tools = new GameObject("Count");
			// The keyboard is set while the object is inactive, so both counters have it when they
			// wake on activation.
			tools.SetActive(false);
			tools.AddComponent<WordDictionaryCountLetter>().keyboard = keyboard;
			tools.AddComponent<WordDictionaryCountLetterCombo>().keyboard = keyboard;
			tools.SetActive(true);
			// The letters are those of the first layout, without the backspace key.
			string[] letters = keyboard.layouts[0].letters.Where(l => !l.backspace).Select(l => l.letter).ToArray();
			// The combo file is complete with a header line plus one line per ordered letter pair,
			// e.g. 1 + 26 * 26 = 677 lines for 26 letters; 2000 is the wait's limit.
			Assert.True(EngineHost.RunUntil(() => File.Exists("LetterCombos.txt") && File.ReadAllLines("LetterCombos.txt").Length == 1 + letters.Length * letters.Length, 2000));

			string[] dutch = Resources.Load<TextAsset>("NederlandsVanDale2017").text.Split('\n');
			string[] amounts = File.ReadAllLines("LetterAmount.txt");
			Assert.Equal("LetterAmount:", amounts[0]);
			// Each letter's line gives how often its first character occurs in the whole Dutch
			// list, so a letter found twice in one word adds 2.
			foreach (string l in letters)
				Assert.Contains(l + "," + dutch.Sum(w => w.Count(c => c == l[0])), amounts);
			Assert.Equal(10, keyboard.layouts[0].letters[0].value); // the keyboard's letter scores stay as they were

			string[] english = Resources.Load<TextAsset>("English-Merriam-Webster-2-14").text.Split('\n');
			string[] combos = File.ReadAllLines("LetterCombos.txt");
			Assert.Equal("LETTERCOMBINATIES:", combos[0]);
			// A pair ab counts the English words in which b occurs after the first a; the search
			// starts past that a, so any hit is above 0, and for a equal to b the letter must
			// occur twice.
			foreach (string a in letters)
				foreach (string b in letters)
					Assert.Contains(a + b + "," + english.Count(w => w.IndexOf(a[0]) >= 0 && w.IndexOf(b[0], w.IndexOf(a[0]) + 1) > 0), combos);
		});
	}

	// Labels drawn in the last OnGUI pass, from the first one that is `first` on.
	static List<string> LabelsFrom(string first) => EngineHost.GUILabels.Skip(EngineHost.GUILabels.IndexOf(first)).ToList();

	[Fact]
	public void BackendMatchTester_TwoMockPlayersPlayAMatchToItsEnd()
	{
		// Application.isEditor is set to true first, so the tester runs as it would inside the
		// editor.
		Application.isEditor = true;
		GameObject host = new GameObject("BackendMatchTester");
		host.SetActive(false);
		BackendMatchTester tester = host.AddComponent<BackendMatchTester>();
		// Both mock players get their IDs and empty match lists while the host is inactive, before
		// the tester wakes.
		tester._Player.ID = "A";
		tester._Player.MockMatches = new MockBackendMatch[0];
		tester.playerB.ID = "B";
		tester.playerB.MockMatches = new MockBackendMatch[0];
		host.SetActive(true);
		EngineHost.RunFrames(2);
		EngineHost.ClickGUI("Create Match");
		EngineHost.RunFrames(3);
		// After creating the match, both players show their turn for round 1.
		Assert.Equal(2, EngineHost.GUILabels.Count(l => l == "My Turn, round: 1"));

		void Round(int a, int b)
		{
			// Field 0 holds player A's score and field 1 player B's; the two Make Move clicks
			// submit one player's move each.
			EngineHost.TypeGUI(0, a.ToString());
			EngineHost.TypeGUI(1, b.ToString());
			EngineHost.RunFrames(1);
			EngineHost.ClickGUI("Make Move");
			EngineHost.ClickGUI("Make Move");
			EngineHost.RunFrames(3);
		}
		Round(50, 30);
		// 50 against 30: A gets the winner labels and B the loser labels, each with its own score
		// first.
		Assert.Equal(new[] { "WINNER", "Your score: 50", "Other score: 30" }, LabelsFrom("WINNER").Take(3));
		Assert.Equal(new[] { "LOSER", "Your score: 30", "Other score: 50" }, LabelsFrom("LOSER").Take(3));
		Assert.Contains("Round Wins: 1", EngineHost.GUILabels);
		// 40 against 40 shows TIE! for both players.
		Round(40, 40);
		Assert.Equal(2, EngineHost.GUILabels.Count(l => l == "TIE!"));
		Round(10, 60);
		Round(70, 20);
		// After 50-30, a tie, 10-60 and 70-20, A has two round wins and B one, and no match result
		// is shown yet.
		Assert.Equal(new[] { "Round Wins: 2", "Round Wins: 1" }, EngineHost.GUILabels.Where(l => l.StartsWith("Round Wins")));
		Assert.DoesNotContain(EngineHost.GUILabels, l => l.Contains("MATCH RESULTS"));

		// A moves first and waits across frames; B's move (A's disabled button takes the first click) ends the match
		EngineHost.TypeGUI(0, "90");
		EngineHost.RunFrames(1);
		EngineHost.ClickGUI("Make Move");
		EngineHost.RunFrames(30);
		// A's move is recorded for round 5, the tie counting as a round, and B's turn for that
		// round is still open.
		Assert.Equal(new[] { "Move made for round: 5", "Score: 90" }, LabelsFrom("Move made for round: 5").Take(2));
		Assert.Contains("My Turn, round: 5", EngineHost.GUILabels);
		EngineHost.TypeGUI(1, "10");
		EngineHost.RunFrames(1);
		EngineHost.ClickGUI("Make Move");
		EngineHost.ClickGUI("Make Move");
		EngineHost.RunFrames(3);
		// B's 10 against A's 90 gives A a third round win, 3 to 1, and the match results appear
		// for both.
		Assert.Equal(new[] { "MATCH WINNER", "My wins: 3", "Other wins: 1" }, LabelsFrom("MATCH WINNER").Take(3));
		Assert.Equal(new[] { "MATCH LOSER", "My wins: 1", "Other wins: 3" }, LabelsFrom("MATCH LOSER").Take(3));
		// With the match over, round wins go back to 0 for both and A has one match win.
		Assert.Equal(new[] { "Round Wins: 0", "Match Wins: 1", "Round Wins: 0", "Match Wins: 0" }, EngineHost.GUILabels.Where(l => l.Contains(" Wins: ")));
		Assert.DoesNotContain(EngineHost.Logs, l => l.Contains("Exception"));
	}

	/// <summary>
	/// Twenty frames give an action's backend calls and the redrawn GUI time to finish.
	/// </summary>
	static void Step(Action act) { act(); EngineHost.RunFrames(20); }

	static bool Shown(string prefix) => EngineHost.GUILabels.Any(l => l != null && l.StartsWith(prefix));

	/// <summary>
	/// Pairs the arguments as key, value, key, value; a trailing odd argument is ignored.
	/// </summary>
	static Dictionary<string, string> Args(params string[] kv) => Enumerable.Range(0, kv.Length / 2).ToDictionary(i => kv[2 * i], i => kv[2 * i + 1]);

	[Fact]
	public void BackendGUI_LogsInAndPlaysMatchesOnTheServer()
	{
		PlayFabAccount bob = PlayFabTitle.CreateAccount("bob"), carol = PlayFabTitle.CreateAccount("carol");
		bob.DisplayName = "Bob";
		new GameObject("BackendGUI").AddComponent<BackendGUI>();
		EngineHost.RunFrames(2);
		List<string> labels = EngineHost.GUILabels;
		// Before logging in, the GUI draws only the login field's label and its button.
		Assert.Equal(new[] { "LoginID:", "LOG IN" }, labels);
		Step(() => { EngineHost.TypeGUI(0, "alice"); EngineHost.ClickGUI("LOG IN"); });
		// Logging in with a new custom ID creates that account on the title.
		PlayFabAccount alice = PlayFabTitle.FindAccountByCustomId("alice");
		// The new account has no display name and 100 coins.
		Assert.Contains("Logged in as: , Coins: 100", labels);
		Assert.Contains("No matches", labels);

		// a match with another player's id; the same again is refused by the server: the error is shown until dismissed
		Step(() => { EngineHost.TypeGUI(1, bob.PlayFabId); EngineHost.ClickGUI("CREATE MATCH"); });
		Assert.Contains(bob.PlayFabId + ": Bob; <b>MY TURN</b>", labels);
		// A second match with the same player is refused by the server with MatchAlreadyPresent.
		Step(() => EngineHost.ClickGUI("CREATE MATCH"));
		Assert.Contains(labels, l => l.Contains("Error: MatchAlreadyPresent"));
		Step(() => EngineHost.ClickGUI("Dismiss"));
		Assert.DoesNotContain("Dismiss", labels);

		// a random match: queued first; once another player joins the queue, refreshing shows the match
		Step(() => EngineHost.ClickGUI("CREATE MATCH", 1));
		// The second CREATE MATCH button asks for a random match, which waits in the queue until
		// another player joins.
		Assert.Contains("Added to the queue", labels);
		// Escape closes the queue message.
		Step(() => EngineHost.PressKey(KeyCode.Escape));
		Assert.DoesNotContain("Added to the queue", labels);
		// Another account joins the queue for NL and CL, which pairs it with the waiting player.
		PlayFabTitle.ExecuteCloudScriptAs(carol.PlayFabId, "createRandomMatch", Args("languageId", "NL", "gameModeId", "CL"));
		Step(() => EngineHost.ClickGUI("Refresh Matches"));
		// Refreshing lists both matches, the queued one against an account without a display name.
		Assert.Equal(new[] { bob.PlayFabId + ": Bob; <b>MY TURN</b>", carol.PlayFabId + ": ; <b>MY TURN</b>" }, labels.Where(l => l.Contains("TURN</b>")));

		// a turn with two boosters bought and a score, on the first match; the other player's turn ends the round
		string matchId = BackendPlayer.Instance.Matches[0].ID;
		// Field 3 holds the number of boosters to buy, here 2; starting the turn spends coins,
		// which the login line then shows.
		Step(() => { EngineHost.TypeGUI(3, "2"); EngineHost.ClickGUI("START TURN"); });
		Assert.Contains("TURN START", labels);
		Assert.True(PlayFabTitle.GetCoins(alice.PlayFabId) < 100);
		Assert.Contains("Logged in as: , Coins: " + PlayFabTitle.GetCoins(alice.PlayFabId), labels);
		Step(() => { EngineHost.ClickGUI("Dismiss"); EngineHost.TypeGUI(2, "120"); EngineHost.ClickGUI("SUBMIT TURN"); });
		// A score of 120 alone ends neither round nor match; the stored match now holds s:120 and
		// the row shows the other player's turn.
		Assert.Contains("TURN SUBMIT, RoundOver: False, MatchOver: False", labels);
		Assert.Contains("\"s\":120", PlayFabTitle.SharedGroups[matchId]["match"].Value);
		Assert.Contains(bob.PlayFabId + ": Bob; <b>OTHERS TURN</b>", labels);
		// The other account's own start and a submit of 80 end the round, which this player wins
		// 120 to 80.
		PlayFabTitle.ExecuteCloudScriptAs(bob.PlayFabId, "startTurn", Args("groupId", matchId, "letters", "AB", "boosters", "[]"));
		PlayFabTitle.ExecuteCloudScriptAs(bob.PlayFabId, "submitTurn", Args("groupId", matchId, "score", "80", "words", "[]"));
		Step(() => { EngineHost.ClickGUI("Dismiss"); EngineHost.ClickGUI("Refresh Matches"); });
		Assert.Equal(new[] { "Rounds: Me: 1 - Other: 0", "<b>PLAYER SHOULD SEE ROUND RESULTS</b>" }, labels.Where(l => l.Contains("Me: 1") || l.Contains("ROUND RESULTS")));

		// forfeit, reactivate, forfeit again and delete the match listed first
		string first = BackendPlayer.Instance.Matches[0].ID, second = BackendPlayer.Instance.Matches[1].ID;
		// Forfeiting the first listed match marks it inactive, shows Reactivate and X beside it
		// and counts the match for the other side.
		Step(() => EngineHost.ClickGUI("Forfeit"));
		Assert.Equal(new[] { "Reactivate", "X", "<b>MATCH IS INACTIVE</b>", "Forfeit" }, labels.Where(l => l == "Reactivate" || l == "X" || l == "Forfeit" || l.Contains("INACTIVE")));
		Assert.Contains("Matches: Me: 0 - Other: 1", labels);
		// Reactivate clears the inactive mark.
		Step(() => EngineHost.ClickGUI("Reactivate"));
		Assert.DoesNotContain("<b>MATCH IS INACTIVE</b>", labels);
		Step(() => EngineHost.ClickGUI("Forfeit"));
		// X deletes the forfeited match: one row is left, the second match, and the account's
		// matches data no longer holds the first ID.
		Step(() => EngineHost.ClickGUI("X"));
		Assert.Single(labels, l => l.Contains("TURN</b>"));
		Assert.Equal(second, BackendPlayer.Instance.Matches.Single().ID);
		Assert.DoesNotContain(first, alice.ReadOnlyData["matches"].Value);
	}

	[Fact]
	public void BackendMatchViewer_RetrievesTwoPlayersNamesAndTheirMatchByGameMode()
	{
		PlayFabAccount alice = PlayFabTitle.CreateAccount("alice"), bob = PlayFabTitle.CreateAccount("bob");
		alice.DisplayName = "Alice";
		bob.DisplayName = "Bob";
		// One player creates a classic English match and the other plays a turn of 70, so the
		// stored round has a score to read.
		var created = (JsonObject)PlayFabTitle.ExecuteCloudScriptAs(alice.PlayFabId, "createMatch", Args("otherId", bob.PlayFabId, "gameModeId", "CL", "matchLanguageId", "EN")).FunctionResult;
		string matchId = created["matchId"].ToString();
		PlayFabTitle.ExecuteCloudScriptAs(bob.PlayFabId, "startTurn", Args("groupId", matchId, "letters", "AB", "boosters", "[]"));
		PlayFabTitle.ExecuteCloudScriptAs(bob.PlayFabId, "submitTurn", Args("groupId", matchId, "score", "70", "words", "[]"));
		BackendMatchViewer viewer = new GameObject("BackendMatchViewer").AddComponent<BackendMatchViewer>();
		EngineHost.RunFrames(1);

		// both names asked at once: the second is refused while the first one logs in, and asked again
		Step(() => { EngineHost.TypeGUI(0, alice.PlayFabId); EngineHost.TypeGUI(1, bob.PlayFabId); EngineHost.ClickGUI("Retrieve DisplayName", 0); EngineHost.ClickGUI("Retrieve DisplayName", 1); });
		// The first request succeeds, while the second is refused with LoginInProgress.
		Assert.Equal("Alice", viewer.playerA.name);
		Assert.True(Shown("Error: LoginInProgress"));
		Step(() => EngineHost.ClickGUI("Retrieve DisplayName", 1));
		Assert.Equal(new[] { "Alice", "Bob" }, EngineHost.GUILabels.Where(l => l == "Alice" || l == "Bob"));
		// The viewer's requests run in its own session under the custom ID matchviewer.
		Assert.Equal("matchviewer", PlayFabTitle.Session.CustomId);

		// the match of the chosen game mode; another game mode has none
		Step(() => { EngineHost.ClickGUI("SelectLettersMultiplayer"); EngineHost.ClickGUI("Retrieve Data"); });
		// Asked for the select-letters mode, the viewer finds no shared group for these two
		// players.
		Assert.True(Shown("Error: InvalidSharedGroupId"));
		Step(() => { EngineHost.ClickGUI("ClassicMultiplayer"); EngineHost.ClickGUI("Retrieve Data"); });
		Assert.Contains("GameMode: ClassicMultiplayer", EngineHost.GUILabels);
		Assert.False(Shown("Error"));
		// In classic mode the loaded match has the created ID, its language, the second player's
		// name and its score of 70.
		Assert.Equal(matchId, viewer.match.ID);
		Assert.Equal(BackendDictionaryLanguages.English, viewer.match.DictionaryLanguage);
		Assert.Equal("Bob", viewer.match.GetPlayer(bob.PlayFabId).DisplayName);
		Assert.Equal(70, viewer.match.CurrentRound.GetDataOfPlayer(bob.PlayFabId).Score);
	}

	// The editor's mock backend: a scene object set up in the Inspector, woken with its scene
	static MockBackend MockBackendInScene(Action<MockBackend> inspector)
	{
		GameObject host = new GameObject("MockBackend");
		host.SetActive(false);
		MockBackend mock = host.AddComponent<MockBackend>();
		// The callback sets fields while the object is inactive, as Inspector values are in place
		// before it wakes.
		inspector(mock);
		host.SetActive(true);
		return mock;
	}

	[Fact]
	public void MockBackend_AnswersEachCallWithItsConfiguredSuccessOrError()
	{
		// outside the editor the mock steps aside for the real backend
		MockBackend outside = MockBackendInScene(m => { });
		// Outside the editor the mock switches its own object off, and Backend.Instance stays
		// another backend.
		Assert.False(outside.gameObject.activeSelf);
		Assert.IsNotType<MockBackend>(Backend.Instance);
		// A reset clears that run before the editor one.
		TestHost.Reset();

		Application.isEditor = true;
		BackendError denied = new BackendError("Denied", "as set in the Inspector");
		// The match fails StartTurn with the configured error and answers SubmitTurn with a
		// round-over result.
		MockBackendMatch match = new MockBackendMatch { ID = "m1", startTurnError = denied, submitTurnSuccessful = true, submitTurnResult = new BackendMatch.SubmitTurnResult { RoundOver = true } };
		MockBackend mock = MockBackendInScene(m =>
		{
			m._Player.ID = "me";
			m._Player.MockMatches = new[] { match };
			m._Player.createMatchSuccessful = m._Player.createMatchNewMatch = m._Player.getMatchesSuccessful = true;
			m._Player.createRandomMatchError = denied;
			m._Player.MockFriends.getFriendsSuccessful = m._Player.MockFriends.addFriendSuccessful = true;
			m._Player.MockFriends.removeFriendError = denied;
			m.LoginAnonymousSuccessful = m.GetUserDataSuccessful = m.GetPlayerIDsFromFacebookIDsSuccessful = true;
			m.GetUserDataResult = new BackendUserData("them") { DisplayName = "Them" };
			m.LoginWithFacebookError = denied;
		});
		// In the editor the mock becomes the backend, and its configured player and match are the
		// live ones.
		Assert.Same(mock, Backend.Instance);
		Assert.Equal("me", BackendPlayer.Instance.ID);
		Assert.Same(match, BackendPlayer.Instance.Matches.Single());

		// answers collects success texts and error codes in the order the callbacks fire.
		List<string> answers = new List<string>();
		Backend.ErrorDelegate error = e => answers.Add(e.ErrorCodeString);
		BackendPlayerFriends friends = BackendPlayer.Instance.Friends;
		Backend.Instance.LoginAnonymous("me", true, () => answers.Add("logged in"), error);
		Backend.Instance.LoginWithFacebook("fbtoken-1", true, () => answers.Add("facebook"), error);
		Backend.Instance.GetUserData("them", u => answers.Add(u.DisplayName), error);
		// Each Facebook ID maps to the player's own ID, hence me,me for two IDs.
		Backend.Instance.GetPlayerIDsFromFacebookIDs(new List<string> { "f1", "f2" }, (fb, ids) => answers.Add(string.Join(",", ids)), error);
		// createMatchNewMatch makes CreateMatch answer with a match rather than null.
		BackendPlayer.Instance.CreateMatch(new BackendPlayer.CreateMatchParameters("them"), m => answers.Add(m == null ? "queued" : "match"), error);
		BackendPlayer.Instance.CreateRandomMatch(new BackendPlayer.CreateRandomMatchParameters(), m => answers.Add("random"), error);
		BackendPlayer.Instance.GetMatches(() => answers.Add("matches " + BackendPlayer.Instance.MatchesLastUpdated.HasValue), error);
		friends.GetFriends(() => answers.Add("friends dirty " + friends.IsDirty), error);
		// Getting friends leaves the list clean, while adding one marks it dirty.
		friends.AddFriend(BackendPlayerFriends.AddFriendType.PlayFabID, "them", () => answers.Add("friends dirty " + friends.IsDirty), error);
		friends.RemoveFriend(null, () => answers.Add("removed"), error);
		match.StartTurn(new BackendMatch.StartTurnParameters(), () => answers.Add("turn started"), error);
		match.SubmitTurn(new BackendMatchRoundPlayerData(), r => answers.Add("round over " + r.RoundOver), error);
		match.DeleteMatch(() => answers.Add("deleted, matches left " + BackendPlayer.Instance.Matches.Length), error);
		MockBackendSingleplayerGame game = new MockBackendSingleplayerGame { startGameSuccessful = true, endGameError = denied };
		game.StartGame(new BackendSingleplayerGame.StartGameParameters(), () => answers.Add("game started"), error);
		game.EndGame(new BackendSingleplayerGame.EndGameParameters(30), () => answers.Add("game ended"), error);
		// The list is compared without running a frame, so every mock call answered before
		// returning, in call order: 15 answers for 15 calls.
		Assert.Equal(new[] { "logged in", "Denied", "Them", "me,me", "match", "Denied", "matches True", "friends dirty False", "friends dirty True",
			"Denied", "Denied", "round over True", "deleted, matches left 0", "game started", "Denied" }, answers);
		// The mock touched no PlayFab account and logged no error.
		Assert.Empty(PlayFabTitle.Accounts);
		Assert.DoesNotContain(EngineHost.Logs, l => l.StartsWith("Error"));
	}

	// The GameRound scene opened in the editor with a mock backend and mock game data beside it; returns the board once the intro ended
	static string PlayGameRoundWith(Action<MockLetrzMatchData> inspector)
	{
		Application.isEditor = true;
		// The mock backend's player is me, matching the first player of the mock match.
		MockBackendInScene(m => m._Player.ID = "me");
		GameObject host = new GameObject("MockLetrzMatchData");
		host.SetActive(false);
		inspector(host.AddComponent<MockLetrzMatchData>());
		host.SetActive(true);
		UnityEngine.SceneManagement.SceneManager.LoadScene("GameRound");
		GameManager round = null;
		// The round is ready once its GameManager exists and the full-screen block is gone.
		Assert.True(EngineHost.RunUntil(() => (round = UnityEngine.Object.FindObjectOfType<GameManager>()) != null && !round.fullScreenBlock.activeSelf));
		Assert.DoesNotContain(EngineHost.Logs, l => l.Contains("Exception"));
		// The board's letter texts joined, with any dot removed.
		return string.Concat(UnityEngine.Object.FindObjectOfType<WordfieldVisuals>().letters.Select(l => l.letterTXT.text)).Replace(".", "");
	}

	[Fact]
	public void MockLetrzMatchData_HandsAMockMatchOrBlitzGameToAGameRoundStartedDirectly()
	{
		// A mock match whose current round gives me the letters QZ and no boosters puts QZ on the
		// board and the other player's name in the players view.
		Assert.Equal("QZ", PlayGameRoundWith(data =>
		{
			data._Match.DictionaryLanguage = BackendDictionaryLanguages.English;
			data._Match.Players = new[] { new BackendMatchPlayer("me"), new BackendMatchPlayer("them") { DisplayName = "Them" } };
			data._Match.CurrentRound.Players = new[] { new BackendMatchRoundPlayerData("me") { Letters = "QZ", Boosters = new BackendBoosterTypes[0] }, new BackendMatchRoundPlayerData("them") };
		}));
		Assert.Equal("Them", UnityEngine.Object.FindObjectOfType<PlayersVisuals>().otherName.text);
		Assert.IsType<MockBackendMatch>(LetrzPersistentData.Instance.MultiplayerMatch);

		// Reset before the second scene, so the first mock backend and data do not remain.
		TestHost.Reset();
		Assert.Equal("XK", PlayGameRoundWith(data =>
		{
			// isSingleplayer makes the data hand a blitz game to the round instead, whose letters
			// XK reach the board.
			data.isSingleplayer = true;
			data._SingleplayerGame.GameMode = BackendGameModes.BlitzSingleplayer;
			data._SingleplayerGame.DictionaryLanguage = BackendDictionaryLanguages.English;
			data._SingleplayerGame.Letters = "XK";
		}));
		Assert.IsType<MockBackendSingleplayerGame>(LetrzPersistentData.Instance.SingleplayerGame);
	}
}
