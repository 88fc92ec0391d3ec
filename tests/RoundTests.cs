using System.Linq;
using I2.Loc;
using LetrzBackend;
using PlayFab;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The word round: dictionary, keyboard, word field, scoring, boosters, clock, Blitz levels.
public class RoundTests
{
	/// <summary>
	/// xUnit builds a new instance for every test, so each test starts from a reset host.
	/// </summary>
	public RoundTests() { TestHost.Reset(); }

	static readonly BackendDictionaryLanguages English = BackendDictionaryLanguages.English;

	// The player logs in as the program does (splash to main menu), starts a turn of a match against an opponent or a
	// Blitz game on the backend with these letters, and goes to the round as StartRound does; returns when the intro ended.
	static GameManager EnterRound(BackendGameModes mode, string letters, params BackendBoosterTypes[] boosters)
	{
		SceneManager.LoadScene("Splash");
		Assert.True(TestHost.RunToScene("MainMenu"));
		// RunToScene may return between the load and the switch's closing animation: let the switch end
		EngineHost.RunFrames(10);
		Assert.True(EngineHost.RunUntil(() => !SceneSwitchManager.instance.visuals.waitForMe, 20000));
		EngineHost.RunFrames(2);
		// Only the first two characters become the round's given letters, so letters needs at
		// least two or Substring throws.
		string[] pair = { letters.Substring(0, 1), letters.Substring(1, 1) };
		bool started = false;
		if (mode == BackendGameModes.BlitzSingleplayer)
		{
			BackendSingleplayerGame game = null;
			BackendPlayer.Instance.CreateSingleplayerGame(new BackendPlayer.CreateSingleplayerGameParameters { GameMode = mode, DictionaryLanguage = English }, g => game = g);
			Assert.True(EngineHost.RunUntil(() => game != null));
			game.StartGame(new BackendSingleplayerGame.StartGameParameters { Letters = pair }, () => started = true);
			LetrzPersistentData.Instance.SingleplayerGame = game;
		}
		else
		{
			PlayFabAccount opponent = PlayFabTitle.CreateAccount("opponent");
			BackendMatch match = null;
			BackendPlayer.Instance.CreateMatch(new BackendPlayer.CreateMatchParameters(opponent.PlayFabId) { GameMode = mode, DictionaryLanguage = English }, m => match = m);
			Assert.True(EngineHost.RunUntil(() => match != null));
			match.StartTurn(new BackendMatch.StartTurnParameters(pair) { Boosters = boosters }, () => started = true);
			LetrzPersistentData.Instance.MultiplayerMatch = match;
		}
		Assert.True(EngineHost.RunUntil(() => started));
		WordDictionaryData.StartLoadingDictionary(English);
		EngineHost.RunFrames(1);
		Assert.True(EngineHost.RunUntil(() => !WordDictionaryData.IsProcessingWordList));
		// the switch animation is timed by the wall clock (a frame lasts 1 ms of it): meanwhile game time runs as slowly
		EngineHost.FrameStep = 0.001f;
		SceneSwitchManager.instance.SceneSwitch("GameRound");
		Assert.True(TestHost.RunToScene("GameRound"));
		EngineHost.RunFrames(10);
		Assert.True(EngineHost.RunUntil(() => !SceneSwitchManager.instance.visuals.waitForMe, 20000));
		// From here a frame is 1/30 s of game time, so the tests count 30 frames per second of
		// round clock.
		EngineHost.FrameStep = 1f / 30f;
		GameManager round = Object.FindObjectOfType<GameManager>();
		// The intro has ended once the full-screen block is hidden; only then do the keys and
		// slots take input.
		Assert.True(EngineHost.RunUntil(() => !round.fullScreenBlock.activeSelf));
		return round;
	}

	static WordfieldLetterVisuals[] Slots => Object.FindObjectOfType<WordfieldVisuals>().letters;
	/// <summary>
	/// There are twelve slots and an empty one shows "."; the given letters sit in slots 4 and 7.
	/// </summary>
	static string Board => string.Concat(Slots.Select(s => s.letterTXT.text));
	static KeyboardLetterVisuals[] Keys => Object.FindObjectOfType<KeyboardManager>().GetComponentsInChildren<KeyboardLetterVisuals>();
	/// <summary>
	/// First throws when no key shows that letter, so a word may use only letters the keyboard has.
	/// </summary>
	static KeyboardLetterVisuals Key(string letter) => Keys.First(k => k.letterTXT.text == letter);

	// a tap on each letter's key: its button runs the listener the key prefab carries
	static void Type(string word) { foreach (char c in word) Key(c.ToString()).button.onClick.Invoke(); }

	static PointerEventData Pointer(Vector3 at) => new PointerEventData(null) { position = at };

	/// <summary>
	/// The key gets begin, drag and end in that order, as the event system would send them.
	/// </summary>
	static void Drag(string letter, Vector3 to)
	{
		KeyboardLetterVisuals key = Key(letter);
		key.OnBeginDrag(Pointer(key.transform.position));
		key.OnDrag(Pointer(to));
		key.OnEndDrag(Pointer(to));
	}

	static string PlayerScore => Object.FindObjectOfType<PlayersVisuals>().playerScore.text;

	[Fact]
	public void PlayARoundOfAMatch()
	{
		string started = null;
		// The handler is removed in finally because the event is static and would otherwise fire
		// into later tests.
		GameManager.StartGame onStart = (a, b) => started = a + b;
		GameManager.OnStartGame += onStart;
		GameManager round;
		try { round = EnterRound(BackendGameModes.ClassicMultiplayer, "OL"); }
		finally { GameManager.OnStartGame -= onStart; }
		Button check = round.checkButton;
		Assert.Equal("OL", started);
		PlayersVisuals players = Object.FindObjectOfType<PlayersVisuals>();
		// Before any word the score is 0 and the opponent's score shows "-".
		Assert.Equal(new[] { "0", "Guest", "-" }, new[] { players.playerScore.text, players.otherName.text, players.otherScore.text });
		Assert.Equal("English", Object.FindObjectOfType<DictionaryLabel>().label.text);
		Assert.Equal("....O..L....", Board);
		Assert.False(check.interactable);

		// typing builds the word around the two letters; the check button follows the dictionary
		Type("GOL");
		Assert.Equal("...GOL......", Board);
		Assert.False(check.interactable);
		Type("D");
		Assert.Equal("...GOLD.....", Board);
		Assert.True(check.interactable);
		Object.FindObjectOfType<KeyboardManager>().backspace.button.onClick.Invoke();
		Assert.Equal("...GOL......", Board);
		Assert.False(check.interactable);
		Type("D");
		check.onClick.Invoke();
		Assert.Equal("6", PlayerScore); // G2 O1 L1 D2
		Assert.Equal("....O..L....", Board);

		// the same word again scores nothing
		Type("GOLD");
		check.onClick.Invoke();
		Assert.Equal("6", PlayerScore);

		// dragging onto a slot, tapping a letter off, clearing
		Drag("C", Slots[3].transform.position);
		Drag("D", Slots[8].transform.position);
		Assert.Equal("...CO..LD...", Board);
		Assert.True(check.interactable);
		// Dropped 300 units above the slot row the letter lands on no slot, so the board is
		// unchanged.
		Drag("X", Slots[9].transform.position + new Vector3(0, 300, 0));
		Assert.Equal("...CO..LD...", Board);
		// Slot 8 holds the typed D and comes off; slot 4 holds the given O, which stays put.
		Slots[8].OnPointerClick(Pointer(Slots[8].transform.position));
		Slots[4].OnPointerClick(Pointer(Slots[4].transform.position));
		Assert.Equal("...CO..L....", Board);
		Assert.False(check.interactable);
		Object.FindObjectsOfType<Button>().First(b => b.gameObject.name == "ClearButton").onClick.Invoke();
		Assert.Equal("....O..L....", Board);
		Assert.Contains("Log: Analytics.CustomEvent: DeletedWord {Type=Button}", EngineHost.Logs);
		Type("COLD");
		check.onClick.Invoke();
		// 6 from GOLD plus 7 from COLD.
		Assert.Equal("13", PlayerScore); // C3 O1 L1 D2

		// the clock counts down with the frame loop
		Text clock = round.clockVisuals.clock;
		string before = clock.text;
		// 300 frames at 1/30 s are 10 s of round time.
		EngineHost.RunFrames(30 * 10);
		Assert.NotEqual(before, clock.text);
		Assert.InRange(round.SecondsRemaining, 49f, 50.5f);

		// at zero the score and words (best first) go to the round data and the round ends
		Assert.True(TestHost.RunToScene("EndRound"));
		BackendMatchRoundPlayerData result = LetrzPersistentData.Instance.MultiplayerRoundData;
		Assert.Equal(13, result.Score);
		// COLD (7) comes before GOLD (6) because the words are ordered by score.
		Assert.Equal(new[] { "COLD 7", "GOLD 6" }, result.PlayedWords.Select(w => w.Word + " " + w.Score));
	}

	[Fact]
	public void DictionaryLoadsTheSavedLanguageElseTheAppLanguage()
	{
		BackendDictionaryLanguages Load()
		{
			new GameObject("Splash").AddComponent<SplashStartDictionary>();
			EngineHost.RunFrames(1);
			Assert.True(EngineHost.RunUntil(() => !WordDictionaryData.IsProcessingWordList));
			return WordDictionaryData.LoadedLanguage;
		}
		// The word check goes through the scrambler asset loaded from Resources.
		bool Listed(string word) => WordDictionaryData.IsWordInWordlist(Resources.Load<LetrzScrambler>("LetrzScrambler"), word);

		// the saved language wins over the app's
		PlayerPrefs.SetInt("WORDLIST_LANGUAGE_CODE", (int)BackendDictionaryLanguages.Dutch);
		Assert.Equal(BackendDictionaryLanguages.Dutch, Load());
		Assert.True(Listed("HUIS"));
		Assert.False(Listed("HOUSE"));

		// nothing saved: the app's language
		TestHost.Reset();
		Assert.Equal(English, Load());
		Assert.True(Listed("HOUSE"));
		Assert.True(Listed("SCHOOL"));
		Assert.False(Listed("HUIS"));
		Assert.False(Listed("GOL"));
		TestHost.Reset();
		LocalizationManager.CurrentLanguage = "Dutch";
		Assert.Equal(BackendDictionaryLanguages.Dutch, Load());
		Assert.True(Listed("SCHOOL"));
		// Once the app language has chosen the dictionary, its code is saved for the next start.
		Assert.Equal((int)BackendDictionaryLanguages.Dutch, PlayerPrefs.GetInt("WORDLIST_LANGUAGE_CODE", -1));
	}

	[Fact]
	public void BoostersOfTheTurnApplyInTheRound()
	{
		GameManager round = EnterRound(BackendGameModes.ClassicMultiplayer, "OL", BackendBoosterTypes.DoubleWordValue,
			BackendBoosterTypes.ExtraTime, BackendBoosterTypes.KeyboardBonus, BackendBoosterTypes.WordfieldBonus);
		Button check = round.checkButton;
		PlayersVisuals players = Object.FindObjectOfType<PlayersVisuals>();
		// The booster icons keep their own order, not the order the boosters were given to the
		// turn.
		Assert.Equal(new[] { BackendBoosterTypes.DoubleWordValue, BackendBoosterTypes.KeyboardBonus, BackendBoosterTypes.ExtraTime, BackendBoosterTypes.WordfieldBonus },
			players.myBoostersVisuals.Where(b => b.gameObject.activeSelf).Select(b => b.type));
		Assert.DoesNotContain(players.otherBoostersVisuals, b => b.gameObject.activeSelf);
		Assert.False(Object.FindObjectOfType<BlitzGameVisuals>().visualsContainers[0].activeSelf);

		// ExtraTime adds its seconds to the round's; DoubleWordValue doubles each word
		Assert.True(round.SecondsRemaining > round.RoundLength + 25);
		Type("GOLD");
		check.onClick.Invoke();
		// GOLD's 6 doubled by DoubleWordValue.
		Assert.Equal("12", PlayerScore);

		// after its delay one key and one slot light up: that key's letter counts double, that slot triple
		EngineHost.RunFrames(30 * 5 + 10);
		KeyboardLetterVisuals[] keys = Keys.Where(k => k.outline.activeSelf).ToArray();
		int slot = System.Array.FindIndex(Slots, l => l.outline.enabled);
		Assert.Single(keys);
		Assert.Single(Slots, l => l.outline.enabled);
		Assert.Equal(Color.green, Slots[slot].background.color);
		string bonus = keys[0].letterTXT.text;
		int Value(string letter) => int.Parse(Key(letter).valueTXT.text);
		// The bonus key's letter goes into an end slot that is not the tripled one, so only its ×2
		// shows.
		int free = slot == 0 ? 11 : 0;
		Drag(bonus, Slots[free].transform.position);
		Assert.Equal((Value(bonus) * 2).ToString(), Slots[free].valueTXT.text);
		string other = bonus == "Q" ? "Z" : "Q";
		// Slots 4 and 7 already hold O and L; any other bonus slot gets Q or Z, whichever is not
		// the bonus letter.
		if (slot != 4 && slot != 7) Drag(other, Slots[slot].transform.position);
		string onSlot = Slots[slot].letterTXT.text;
		// The tripled slot shows ×3, or ×6 when its letter is also the bonus key's.
		Assert.Equal((Value(onSlot) * (onSlot == bonus ? 6 : 3)).ToString(), Slots[slot].valueTXT.text);
		round.GetComponent<WordManager>().ClearBoard(true);

		Type("COLD");
		int expected = 0;
		for (int i = 0; i < Slots.Length; i++)
		{
			string l = Slots[i].letterTXT.text;
			// Each letter counts ×2 if it is the bonus letter and ×3 if it sits on the bonus slot.
			if (l != ".") expected += Value(l) * (l == bonus ? 2 : 1) * (i == slot ? 3 : 1);
		}
		check.onClick.Invoke();
		// The earlier 12 plus COLD's bonus value, doubled by DoubleWordValue.
		Assert.Equal((12 + 2 * expected).ToString(), PlayerScore);

		// the bonus ends after its duration
		EngineHost.RunFrames(30 * 11);
		Assert.DoesNotContain(Keys, k => k.outline.activeSelf);
		Assert.DoesNotContain(Slots, l => l.outline.enabled);
	}

	[Fact]
	public void HoldingTheClockSkipsTime()
	{
		GameManager round = EnterRound(BackendGameModes.ClassicMultiplayer, "OL");
		SkipTimeScript clock = Object.FindObjectOfType<SkipTimeScript>();
		Type("GOLD");
		round.checkButton.onClick.Invoke();

		// held, the clock drains faster each frame; released early, the round goes on
		float before = round.SecondsRemaining;
		clock.OnPointerDown(Pointer(clock.transform.position));
		EngineHost.RunFrames(16);
		Assert.Equal(Color.red, clock.clockBG.color);
		clock.OnPointerUp(Pointer(clock.transform.position));
		Assert.Equal(Color.white, clock.clockBG.color);
		Assert.InRange(before - round.SecondsRemaining, 4.9f, 5.3f); // (1+…+16)/30 s skipped, 16/30 s played
		// 16 frames skip about 4.53 s, which is logged in whole seconds as 4.
		Assert.Contains("Log: Analytics.CustomEvent: SkippedTime {Time=4, Forfeit=False}", EngineHost.Logs);
		EngineHost.RunFrames(30);
		Assert.Equal("GameRound", SceneManager.GetActiveScene().name);

		// held to the end, the round is over with what was scored
		clock.OnPointerDown(Pointer(clock.transform.position));
		Assert.True(EngineHost.RunUntil(() => round.SecondsRemaining <= 0, 200));
		// The clock is still held after zero, so the release counts as a forfeit.
		EngineHost.RunFrames(5);
		clock.OnPointerUp(Pointer(clock.transform.position));
		Assert.Contains(EngineHost.Logs, l => l.StartsWith("Log: Analytics.CustomEvent: SkippedTime") && l.EndsWith("Forfeit=True}"));
		Assert.Equal("0:00", round.clockVisuals.clock.text);
		Assert.True(TestHost.RunToScene("EndRound"));
		// Only GOLD's 6 was scored before the skip.
		Assert.Equal(6, LetrzPersistentData.Instance.MultiplayerRoundData.Score);
	}

	/// <summary>
	/// These settings give a 30 s round, a first level-up at 10 points worth 10 s, later scores ×2
	/// up to 15, and later seconds ×0.25 but at least 5.
	/// </summary>
	const string BlitzSettings = "{\"gameTime\":30,\"levelUpScore\":10,\"levelUpScoreMin\":10,\"levelUpScoreMax\":15,\"levelUpScoreMultiplier\":2,"
		+ "\"levelUpSeconds\":10,\"levelUpSecondsMin\":5,\"levelUpSecondsMax\":12,\"levelUpSecondsMultiplier\":0.25}";

	[Fact]
	public void BlitzLevelsAddSeconds()
	{
		PlayFabTitle.SetTitleData("BlitzSettings", BlitzSettings);
		GameManager round = EnterRound(BackendGameModes.BlitzSingleplayer, "OL");
		BlitzGameManager blitz = Object.FindObjectOfType<BlitzGameManager>();
		BlitzGameVisuals visuals = Object.FindObjectOfType<BlitzGameVisuals>();
		Assert.Equal(30, round.RoundLength);
		Assert.True(visuals.visualsContainers[0].activeSelf);
		Assert.False(Object.FindObjectOfType<PlayersVisuals>().theirContainer.activeSelf);

		// 12 points pass the level-up score of 10: +10 s, level 1; next score 10×2 clamped to 15, next seconds 10×0.25 raised to 5
		float before = round.SecondsRemaining;
		Type("FOLLOW");
		round.checkButton.onClick.Invoke();
		Assert.Equal(1, blitz.Level.Value);
		Assert.Equal(10f, round.SecondsRemaining - before, 3);
		Assert.Equal(15f, blitz.LevelUpScore);
		Assert.Equal(5f, blitz.LevelUpSeconds);
		// FOLLOW's 12 points are 2 over the 10 needed, out of the next 15.
		Assert.Equal(2f / 15, blitz.LevelProgress.Value, 4);
		EngineHost.RunFrames(30);
		Assert.Equal("+10", visuals.levelUpSeconds.secondsLabel.text);

		Type("SCHOOL"); // 11: 13 of 15
		round.checkButton.onClick.Invoke();
		Assert.Equal(1, blitz.Level.Value);
		before = round.SecondsRemaining;
		Type("HOLD"); // 8: 21, level 2 with 6 over
		round.checkButton.onClick.Invoke();
		Assert.Equal(2, blitz.Level.Value);
		Assert.Equal(5f, round.SecondsRemaining - before, 3);
		Assert.Equal(6f / 15, blitz.LevelProgress.Value, 4);
		// The bar's target is the level plus the progress fraction: 2 + 6/15.
		Assert.Equal(2f + 6f / 15, visuals.progressBar.TargetProgress, 4);

		// at zero the Blitz game holds the score, the words best first and the play time
		Assert.True(TestHost.RunToScene("EndRound"));
		BackendSingleplayerGame game = LetrzPersistentData.Instance.SingleplayerGame;
		// 12 + 11 + 8.
		Assert.Equal(31, game.Score);
		Assert.Equal(new[] { "FOLLOW", "SCHOOL", "HOLD" }, game.PlayedWords.Select(w => w.Word));
		// The play time counts the won seconds: 30 + 10 + 5.
		Assert.Equal(45, LetrzPersistentData.Instance.SingleplayerEndGameParameters.PlayTimeInSeconds);
	}

	[Fact]
	public void FinalSecondsBackAndLowerCase()
	{
		PlayFabTitle.SetTitleData("BlitzSettings", BlitzSettings);
		GameManager round = EnterRound(BackendGameModes.BlitzSingleplayer, "OL");
		Image clockFace = round.clockVisuals.clockBG;

		// the back key and the header's back are swallowed during the round
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFrames(2);
		HeaderManager.NavigateBack();
		EngineHost.RunFrames(2);
		Assert.DoesNotContain("Log: Application.Quit", EngineHost.Logs);
		// Neither back press starts a scene switch.
		Assert.False(SceneSwitchManager.instance.visuals.waitForMe);

		// a keyboard with lower-case letters: the word is checked upper-cased
		foreach (Keyboard.Letter letter in Keyboard.Current.layouts[0].letters) letter.letter = letter.letter.ToLower();

		// below the final seconds the clock blinks; time won back stops it and the time's-up music it would start
		Assert.True(EngineHost.RunUntil(() => round.SecondsRemaining < 9.5f, 1000));
		// The clock face turns red within 30 frames of dropping below the final seconds.
		Assert.True(EngineHost.RunUntil(() => clockFace.color == Color.red, 30));
		Type("FOLLOW");
		Assert.True(round.checkButton.interactable);
		round.checkButton.onClick.Invoke();
		EngineHost.RunFrames(60);
		// FOLLOW's 12 points pass the level-up score, and the 10 s won lift the clock out of the
		// final seconds.
		Assert.Equal(Color.white, clockFace.color);
		Assert.False(GarraliaAudioManager.AudioManager.IsTrackPlaying("INTRO"));
		Assert.True(EngineHost.RunUntil(() => round.SecondsRemaining < 8f, 1000));
		EngineHost.RunFrames(60);
		// Once the clock drops again below the final seconds, the outro clip plays on the INTRO
		// track.
		Assert.True(GarraliaAudioManager.AudioManager.IsClipPlayingOnTrack(round.outroClip, "INTRO"));
		Assert.True(TestHost.RunToScene("EndRound"));
		// The word is saved as typed, in lower case.
		Assert.Equal("follow", LetrzPersistentData.Instance.SingleplayerGame.PlayedWords.Single().Word);
	}
}
