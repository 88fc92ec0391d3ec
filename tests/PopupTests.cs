/*
 * Drives the game's popups, header, localization, store, sharing, scene switch and audio through
 * its own managers inside a test engine host. It then checks what ends up under the popup parent,
 * in text fields, in the host's logs and in the fake PlayFab accounts. Most tests build the
 * managers, sometimes log in a guest and build a header, trigger a UI action, then advance frames
 * with EngineHost.RunFrames or RunUntil, because effects and backend answers land on later frames.
 * Helpers find popups by their visuals component, read their texts in a fixed order, and click
 * buttons or rows the way the player would. Static back handlers registered by a test are removed
 * in finally blocks or right after use.
 */
using System.Collections.Generic;
using System.Linq;
using GarraliaAudioManager;
using I2.Loc;
using LetrzBackend;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Popups, header, localization, icons, share, store, scene switch and screen audio, through the game's own classes.
public class PopupTests
{
	/// <summary>
	/// xUnit builds a new instance for every test, so this reset runs before each test and each one
	/// starts from the host's reset state.
	/// </summary>
	public PopupTests() { TestHost.Reset(); }

	// The managers the Splash scene holds (example/Scenes.cs), without the splash screen that would log in and switch scenes.
	static void Managers()
	{
		// The popup, scene-switch and other managers come from here; the three frames give them
		// time to start before a test drives them.
		Scenes.Managers();
		EngineHost.RunFrames(3);
	}

	/// <summary>
	/// The search only looks under PopupManager.instance.popupParent, so Managers must run first.
	/// GetComponentsInChildren skips inactive objects by default, so a hidden popup counts as
	/// closed.
	/// </summary>
	static T[] Shown<T>() where T : Component => PopupManager.instance.popupParent.GetComponentsInChildren<T>();
	/// <summary>
	/// Single throws on zero or several matches, so every use also asserts that exactly one popup
	/// of that kind is shown.
	/// </summary>
	static T Single<T>() where T : Component => Shown<T>().Single();
	/// <summary>
	/// Returns header, body, button A label, then button B label, or null when button B is
	/// inactive. For example, a one-button popup reads {title, body, label, null}, which lets an
	/// assertion prove the second button is hidden.
	/// </summary>
	static string[] Texts(PopupVisuals p) => new[] { p.header.text, p.body.text, p.buttonALabel.text, p.buttonB.gameObject.activeSelf ? p.buttonBLabel.text : null };
	/// <summary>
	/// Header rows get a "#" prefix and button rows don't, so "#Singleplayer" is a header and
	/// "Blitz" a button. Indices in this array are the ones ClickRow takes, headers included.
	/// </summary>
	static string[] Rows(PopupScrollVisuals p) => p.scrollItemsContainer.GetComponentsInChildren<PopupScrollHeaderVisuals>().Select(r => (r is PopupScrollButtonVisuals ? "" : "#") + r.label.text).ToArray();

	// a scroll popup's rows have no Button: the prefab's click binding calls Button_Click
	static void ClickRow(int index) => ((PopupScrollButtonVisuals)Single<PopupScrollVisuals>().scrollItemsContainer.GetComponentsInChildren<PopupScrollHeaderVisuals>()[index]).Button_Click();

	/// <summary>
	/// Invoking onClick directly runs the listeners without any raycast or interactable check. The
	/// following frame lets work queued for the next frame, such as a replacement popup, take
	/// place.
	/// </summary>
	static void Click(Button button)
	{
		button.onClick.Invoke();
		EngineHost.RunFrames(1);
	}

	// Runs frames until a popup with this title is shown (backend answers come on later frames).
	static PopupVisuals Await(string title)
	{
		// RunUntil reports whether the condition came true, so a title that never appears fails
		// here with its name in the message.
		Assert.True(EngineHost.RunUntil(() => Shown<PopupVisuals>().Any(p => p.header.text == title)), "no popup " + title);
		// Fails if two shown popups carry the same title.
		return Shown<PopupVisuals>().Single(p => p.header.text == title);
	}

	// A scene's header, as the scenes that hold one build it.
	static HeaderVisuals Header()
	{
		// The header is built in code: HeaderManager's visuals field points at the HeaderVisuals
		// on the same object, and the static HeaderManager calls in the tests then show up on it.
		GameObject header = new GameObject("Header");
		header.AddComponent<HeaderManager>().visuals = header.AddComponent<HeaderVisuals>();
		return header.GetComponent<HeaderVisuals>();
	}

	// A guest with a name, logged in as the game logs in.
	static PlayFabAccount LogIn(string name)
	{
		// The account is created under the same "me" id that LoginAnonymous is given, so the login
		// lands on this account and its display name; a null name gives a nameless guest.
		PlayFabAccount account = PlayFabTitle.CreateAccount("me");
		account.DisplayName = name;
		bool done = false;
		Backend.Instance.LoginAnonymous("me", false, () => done = true);
		// Both the login callback and a loaded store are awaited, because the store tests read
		// coins and items right after logging in.
		Assert.True(EngineHost.RunUntil(() => done && Backend.Instance.Store.IsLoaded));
		return account;
	}

	static PlayFabAccount Bob()
	{
		// This is a second account that never logs in; tests use it as a friend to add and as a
		// match opponent.
		PlayFabAccount bob = PlayFabTitle.CreateAccount("bob");
		bob.DisplayName = "Bob";
		return bob;
	}

	// The EndRound scene for what LetrzPersistentData holds; a screen's share button is pressed as the player presses it.
	static void Share(Component screen) => Click(screen.GetComponentsInChildren<Button>().Single(b => b.name == "ShareButton"));

	// A Blitz game played to this score, handed to the EndRound scene as the round hands it.
	static EndRoundBlitzVisuals EndBlitz(int score)
	{
		BackendSingleplayerGame game = null;
		// The game is created through BackendPlayer as the round creates it, and arrives in a
		// callback on a later frame.
		BackendPlayer.Instance.CreateSingleplayerGame(new BackendPlayer.CreateSingleplayerGameParameters
			{ GameMode = BackendGameModes.BlitzSingleplayer, DictionaryLanguage = BackendDictionaryLanguages.English }, g => game = g);
		Assert.True(EngineHost.RunUntil(() => game != null));
		game.Score = score;
		// The EndRound scene reads the game and its end parameters from LetrzPersistentData, so
		// both are set before the load.
		LetrzPersistentData.Instance.SingleplayerGame = game;
		LetrzPersistentData.Instance.SingleplayerEndGameParameters = new BackendSingleplayerGame.EndGameParameters(60);
		SceneManager.LoadScene("EndRound");
		// One more frame after the visuals appear gives the screen time to fill its texts.
		Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<EndRoundBlitzVisuals>() != null));
		EngineHost.RunFrames(1);
		return Object.FindObjectOfType<EndRoundBlitzVisuals>();
	}

	/// <summary>
	/// Pairs a flat list into keys and values: Args("groupId", id, "score", "30") gives {groupId:
	/// id, score: "30"}. A repeated key keeps the later value, and an odd count reads past the end
	/// and throws.
	/// </summary>
	static Dictionary<string, string> Args(params string[] kv)
	{
		Dictionary<string, string> args = new Dictionary<string, string>();
		for (int i = 0; i < kv.Length; i += 2)
			args[kv[i]] = kv[i + 1];
		return args;
	}

	[Fact]
	public void StandardPopup_ShowsTranslatedTexts_AndItsButtonRunsTheCallbackAndCloses()
	{
		Managers();
		// The language is switched after the managers exist, and the popup's texts come out in
		// Dutch.
		LocalizationManager.CurrentLanguage = "Dutch";
		bool cancelled = false;
		// Button A is the "not now" button, so clicking it runs the cancel callback passed as the
		// second argument.
		FacebookUtility.AskForLinkAccount(null, () => cancelled = true);
		Assert.Equal(new[] { "Facebook koppelen", "Koppel je Facebook-account om met je vrienden te spelen.", "Niet nu", "Koppelen" },
			Texts(Single<PopupVisuals>()));
		Click(Single<PopupVisuals>().buttonA);
		Assert.True(cancelled);
		Assert.Empty(Shown<PopupVisuals>());

		// one button: the second is hidden
		AppVersionUtility.ShowAppVersionInvalidError();
		// This popup has no second action, so button B is inactive and its slot reads null.
		Assert.Equal(new[] { "Update nodig", "Deze versie van Letrz is te oud. Werk de app bij.", "Bijwerken", null }, Texts(Single<PopupVisuals>()));
		Click(Single<PopupVisuals>().buttonA);
		// The host logs Application.Quit instead of quitting, which is how the update button's
		// effect shows.
		Assert.Contains("Log: Application.Quit", EngineHost.Logs);
		Assert.Empty(Shown<PopupVisuals>());
	}

	[Fact]
	public void LoadingPopup_OpensOnce_SpinsAndCloses()
	{
		Managers();
		PopupManager.instance.CreateLoadingPopup();
		// A second request while one is open adds no panel; Single below would fail on two.
		PopupManager.instance.CreateLoadingPopup();
		LoadingPanelVisuals loading = Single<LoadingPanelVisuals>();
		Assert.True(loading.loadingPanel.activeSelf);
		EngineHost.RunFrames(5);
		// After five frames the icon has turned away from zero, showing the spinner is animated
		// per frame.
		Assert.NotEqual(0f, loading.loadingIcon.eulerAngles.z);

		PopupManager.instance.DestroyLoadingPopup();
		// Unity destroys objects at the end of the frame, so the panel is only gone after a frame
		// has run.
		EngineHost.RunFrames(1);
		Assert.Empty(Shown<LoadingPanelVisuals>());
		PopupManager.instance.CreateLoadingPopup();
		// Once the old panel is gone, a new request opens one again.
		Assert.Single(Shown<LoadingPanelVisuals>());
	}

	[Fact]
	public void ScrollPopup_ListsHeadersAndButtons_AndAButtonRunsItsItem()
	{
		Managers();
		CreateMatchUtility.ShowGameModesSelection();
		PopupScrollVisuals popup = Single<PopupScrollVisuals>();
		Assert.Equal(new[] { "New game", "Choose a game mode.", "Cancel", null }, Texts(popup));
		// Rows hold two headers and three buttons, so ClickRow(1) below hits "Blitz", the first
		// button after the "#Singleplayer" header.
		Assert.Equal(new[] { "#Singleplayer", "Blitz", "#Multiplayer", "Classic", "Select letters" }, Rows(popup));

		// Blitz asks for the dictionary next; the first popup closes
		ClickRow(1);
		// The dictionary popup replaces the mode popup a frame later; Single then proves the first
		// one has closed.
		EngineHost.RunFrames(1);
		popup = Single<PopupScrollVisuals>();
		Assert.Equal("Choose a dictionary", popup.header.text);
		Assert.Equal(new[] { "Dutch", "English" }, Rows(popup));
		Assert.Equal(new[] { "FlagDutch", "FlagEnglish" }, popup.scrollItemsContainer.GetComponentsInChildren<PopupScrollButtonVisuals>().Select(r => r.icon.sprite.name));
	}

	[Fact]
	public void InputPopup_HandsBackTheTypedText()
	{
		Managers();
		PlayFabAccount me = LogIn("Anna");
		PlayFabAccount bob = Bob();
		new GameObject("FriendsMenu").AddComponent<FriendsMenuManager>().SelectAddNewFriend();
		// Index 2 is "Name", and the list has no headers.
		Assert.Equal(new[] { "Facebook", "Email address", "Name" }, Rows(Single<PopupScrollVisuals>()));
		ClickRow(2);
		EngineHost.RunFrames(1);

		PopupInputVisuals input = Single<PopupInputVisuals>();
		Assert.Equal(new[] { "Add by name", "Enter the name of your friend.", "Cancel", "Continue" }, Texts(input));
		Assert.Equal("Name", input.inputPlaceholder.text);
		input.input.text = "Bob";
		// Button B confirms with the typed text; the friend request goes to the backend and its
		// answer popup comes frames later.
		Click(input.buttonB);
		Await("Friend added");
		// The friend list holds exactly the second account's id, found from the typed display
		// name.
		Assert.Equal(new[] { bob.PlayFabId }, me.Friends);
	}

	[Fact]
	public void EmailPopup_RefusesPasswordsThatDiffer_ThenRegisters()
	{
		Managers();
		bool registered = false;
		EmailUtility.RegisterAccount(() => registered = true, null);
		PopupEmailInputVisuals form = Single<PopupEmailInputVisuals>();
		Assert.Equal("Create account", form.header.text);
		Assert.Equal("Repeat password", form.passwordCheckPlaceholder.text);
		form.emailInput.text = "anna@example.com";
		form.passwordInput.text = "secret1";
		form.passwordCheckInput.text = "secret2";
		Click(form.buttonB);

		// Differing passwords are caught before any backend call, so no account exists under that
		// address.
		Assert.Equal("Passwords differ", Single<PopupVisuals>().header.text);
		Assert.Null(PlayFabTitle.FindAccountByEmail("anna@example.com"));
		Click(Single<PopupVisuals>().buttonA);
		form = Single<PopupEmailInputVisuals>();
		// Closing the error brings the form back with all three fields as typed, so the player
		// only fixes the repeat field.
		Assert.Equal(new[] { "anna@example.com", "secret1", "secret2" }, new[] { form.emailInput.text, form.passwordInput.text, form.passwordCheckInput.text });

		form.passwordCheckInput.text = "secret1";
		Click(form.buttonB);
		Assert.True(EngineHost.RunUntil(() => registered));
		Assert.Equal("secret1", PlayFabTitle.FindAccountByEmail("anna@example.com").Password);
		// After a successful registration neither a popup nor the loading panel is left under the
		// popup parent.
		Assert.DoesNotContain(Shown<Component>(), c => c is PopupVisuals || c is LoadingPanelVisuals);
	}

	[Fact]
	public void HeaderBack_RunsTheLastRegisteredHandlerFirst_ElseGoesToMainMenu()
	{
		Managers();
		HeaderVisuals header = Header();
		List<string> calls = new List<string>();
		// This handler returns false, meaning it did not handle the back, so navigation goes on
		// past it.
		HeaderManager.BackDelegate own = () => { calls.Add("own"); return false; };
		// OnBack is static, so the finally block removes the handler and later tests don't run it.
		HeaderManager.OnBack += own;
		try
		{
			SettingsPanelManager settings = new GameObject("Settings").AddComponent<SettingsPanelManager>();
			settings.OpenPanel();
			Assert.Equal("Settings", header.label.text);
			Assert.True(header.backIcon.activeSelf);

			// The settings panel's handler, registered after the own one, runs first and closes
			// the panel, so the own handler is never reached.
			Click(header.backButton);
			Assert.False(settings.gameObject.activeSelf);
			Assert.Empty(calls);
			// With the panel closed, the own handler runs, returns false, and the header falls
			// back to the main menu.
			Click(header.backButton);
			Assert.Equal(new[] { "own" }, calls);
		}
		finally { HeaderManager.OnBack -= own; }
		Assert.True(TestHost.RunToScene("MainMenu"));
	}

	[Fact]
	public void EscapeKey_GoesBackThroughTheHeaderBackButton()
	{
		Managers();
		HeaderVisuals header = Header();
		// The test event system reports the header's back button as hit, so the Escape key can go
		// through that button.
		new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>().RaycastHits.Add(header.backButton.gameObject);
		SettingsPanelManager settings = new GameObject("Settings").AddComponent<SettingsPanelManager>();
		settings.OpenPanel();

		// a handler of the Escape key itself comes first
		BackButton.BackDelegate modal = () => true;
		BackButton.OnBack += modal;
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFrames(1);
		// The handler is removed right after its frame so the next presses reach the header.
		BackButton.OnBack -= modal;
		Assert.True(settings.gameObject.activeSelf);

		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFrames(1);
		Assert.False(settings.gameObject.activeSelf);
		// The third press leaves for the main menu through the header's fallback instead of
		// quitting.
		EngineHost.PressKey(KeyCode.Escape);
		Assert.True(TestHost.RunToScene("MainMenu"));
		Assert.DoesNotContain("Log: Application.Quit", EngineHost.Logs);
	}

	[Fact]
	public void EscapeKey_WithoutAHeader_QuitsTheApp()
	{
		Managers();
		// With no header in the scene, Escape ends in Application.Quit, as logged by the host.
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFrames(1);
		Assert.Contains("Log: Application.Quit", EngineHost.Logs);
	}

	[Fact]
	public void Store_ShopButtonListsTheItems_AnUnpaidPurchaseCreditsNothing()
	{
		Managers();
		PlayFabAccount me = LogIn("Anna");
		HeaderVisuals header = Header();
		// With currency on, the header shows the account's coins, 100 for a new guest here.
		HeaderManager.UpdateSettings(new HeaderSettings { Icon = HeaderIconsTypes.Hamburger, currency = true });
		EngineHost.RunFrames(1);
		Assert.Equal("100", header.currencyText.text);

		Click(header.shopButton);
		Assert.Equal(new[] { "Store", null, "Close", null }, Texts(Single<PopupScrollVisuals>()));
		Assert.Equal(new[] { "Remove ads", "200 coins", "600 coins", "1500 coins" }, Rows(Single<PopupScrollVisuals>()));
		// Store rows have no headers, so index 1 is "200 coins". No paid answer was queued, so the
		// purchase fails.
		ClickRow(1);
		EngineHost.RunFrames(30);
		Assert.Equal("Purchase failed", Single<PopupVisuals>().header.text);
		Assert.Empty(Shown<LoadingPanelVisuals>());
		// The account, BackendPlayer and the header text all still read 100, so a failed purchase
		// credits nothing anywhere.
		Assert.Equal(100, me.Coins);
		Assert.Equal(100, (int)BackendPlayer.Instance.Coins);
		Assert.Equal("100", header.currencyText.text);
	}

	[Fact]
	public void Store_PaidPurchaseCreditsTheCoins()
	{
		Managers();
		PlayFabAccount me = LogIn("Anna");
		HeaderVisuals header = Header();
		HeaderManager.UpdateSettings(new HeaderSettings { Icon = HeaderIconsTypes.Hamburger, currency = true });
		Click(header.shopButton);

		// Only the next purchase is answered as paid.
		UnityEngine.Purchasing.StoreController.AnswerNextPurchasePaid();
		// Index 2 is "600 coins"; the loading panel covers the wait for the store and backend.
		ClickRow(2);
		Assert.Single(Shown<LoadingPanelVisuals>());
		Await("Thank you");
		EngineHost.RunFrames(1);
		Assert.Empty(Shown<LoadingPanelVisuals>());
		// 100 starting coins plus 600 bought gives 700 in the account, in BackendPlayer and in the
		// header.
		Assert.Equal(700, me.Coins);
		Assert.Equal(700, (int)BackendPlayer.Instance.Coins);
		Assert.Equal("700", header.currencyText.text);
	}

	[Fact]
	public void Localization_LanguagesSwitchingTermsAndAMissingTerm()
	{
		// Two languages are loaded, English first, and English is current when the test starts.
		Assert.Equal(new[] { "English", "Dutch" }, LocalizationManager.Sources.SelectMany(s => s.mLanguages).Select(l => l.Name));
		Assert.Equal("en", LocalizationManager.CurrentLanguageCode);
		Assert.Equal("English", BackendDictionaryLanguages.English.ToLocalizedString());

		LocalizationManager.CurrentLanguage = "Dutch";
		Assert.Equal("nl", LocalizationManager.CurrentLanguageCode);
		Assert.Equal("Engels", BackendDictionaryLanguages.English.ToLocalizedString());
		Assert.Equal("Dutch", LocalizationManager.GetLanguageFromCode("nl", true));
		// The splash dictionary loader reads the current localization language, so it asks for the
		// Dutch word list.
		new GameObject("Splash").AddComponent<SplashStartDictionary>();
		EngineHost.RunFrames(1);
		Assert.Contains("Log: [WordList] Loading language Dutch", EngineHost.Logs);

		// a term the file lacks: the error falls back to the default message of its prefix
		Assert.Null(LocalizationManager.GetTranslation("Store/Purchase/Errors/NoSuchError-Title"));
		// With no term for NoSuchError, the message falls back to the default title and body under
		// the "Store/Purchase/Errors/" prefix.
		new BackendError { ErrorCodeString = "NoSuchError" }.GetLocalizedMessage("Store/Purchase/Errors/", out string title, out string body);
		Assert.Equal("Aankoop mislukt", title);
		Assert.StartsWith("De aankoop is niet voltooid.", body);
	}

	[Fact]
	public void Share_RoundMatchAndBlitzResults_AndInviteAFriend()
	{
		Managers();
		PlayFabAccount me = LogIn("Anna");
		PlayFabAccount bob = Bob();
		// The match is created directly through the cloud script as the logged-in player against
		// the second account, and its id is read from the result's "matchId".
		string id = (string)((PlayFab.Json.JsonObject)PlayFabTitle.ExecuteCloudScriptAs(me.PlayFabId, "createMatch",
			Args("otherId", bob.PlayFabId, "gameModeId", "CL", "matchLanguageId", "EN", "matchCreationId", "FRD")).FunctionResult)["matchId"];
		// Three rounds, 30–10, 25–20 and 40–5, are all won by the logged-in player, giving the 3-0
		// match and the last round's 40.
		foreach (var (player, score) in new[] { (me, 30), (bob, 10), (me, 25), (bob, 20), (me, 40), (bob, 5) })
		{
			// Each turn is started before it is submitted, and turns alternate between the players
			// in the order listed.
			PlayFabTitle.ExecuteCloudScriptAs(player.PlayFabId, "startTurn", Args("groupId", id, "letters", "AB", "boosters", "[]"));
			PlayFabTitle.ExecuteCloudScriptAs(player.PlayFabId, "submitTurn", Args("groupId", id, "score", score.ToString(), "words", "[]"));
		}
		bool loaded = false;
		BackendPlayer.Instance.GetMatches(() => loaded = true);
		Assert.True(EngineHost.RunUntil(() => loaded));
		// GetMatches fills BackendPlayer.Matches; the single match there is what EndRound shows.
		LetrzPersistentData.Instance.MultiplayerMatch = BackendPlayer.Instance.Matches.Single();

		// opened from the main menu: the round's results, then the match's
		SceneManager.LoadScene("EndRound");
		EngineHost.RunFrames(5);
		RoundResultsVisuals round = Object.FindObjectOfType<RoundResultsVisuals>();
		Assert.Equal("40", round.myScore.text);
		Share(round);
		Assert.Equal("Anna scored 40 in a round of Letrz. Can you beat that?", NativeShare.LastText);
		// Each share also logs an analytics event naming what was shared.
		Assert.Contains("Log: Analytics.CustomEvent: ShareEvent {ShareVia=Unknown, ShareType=ROUND}", EngineHost.Logs);
		// Continuing from the round results opens the match results screen, whose share button is
		// pressed next.
		round.Button_Continue();
		EngineHost.RunFrames(1);
		Share(Object.FindObjectOfType<MatchResultsVisuals>());
		Assert.Equal("Anna finished a Letrz match 3-0. Play a match with me!", NativeShare.LastText);

		Share(EndBlitz(87));
		Assert.Equal("Anna scored 87 in Letrz Blitz. Can you beat that?", NativeShare.LastText);

		// a friend not found by email address is invited
		new GameObject("FriendsMenu").AddComponent<FriendsMenuManager>().AddNewFriendViaEmailAddress();
		Single<PopupInputVisuals>().input.text = "carl@example.com";
		Click(Single<PopupInputVisuals>().buttonB);
		PopupVisuals notFound = Await("Player not found");
		Assert.Equal(new[] { "Invite", "Continue" }, Texts(notFound).Skip(2));
		// Button A is "Invite": it opens the native share with an invite text addressed to the
		// typed email.
		Click(notFound.buttonA);
		Assert.Equal("Anna invites you to play Letrz, the word game.", NativeShare.LastText);
		Assert.Equal("carl@example.com", NativeShare.LastRecipient);
	}

	[Fact]
	public void SceneSwitch_CoversWithTiles_LoadsTheSceneWithItsData_ThenUncovers()
	{
		Managers();
		SceneSwitchVisuals visuals = SceneSwitchManager.instance.visuals;
		// Passing true includes inactive tiles, so all 45 are counted while the cover is hidden.
		SceneSwitchTile[] tiles = visuals.parent.GetComponentsInChildren<SceneSwitchTile>(true);
		Assert.Equal(45, tiles.Length);
		Assert.False(visuals.parent.gameObject.activeSelf);
		int coveredAtLoad = -1;
		// The handler stays subscribed for the whole test and records, at each scene load, how
		// many tiles were covering the screen.
		SceneManager.sceneLoaded += (scene, mode) => coveredAtLoad = tiles.Count(t => t.image.enabled);

		SceneSwitchManager.instance.SceneSwitch("CreateMatch", BackendGameModes.ClassicMultiplayer);
		// This request arrives while the first switch is running, and the test expects CreateMatch
		// to load with its data.
		SceneSwitchManager.instance.SceneSwitch("Login");
		EngineHost.RunFrames(1);
		Assert.True(visuals.parent.gameObject.activeSelf);
		// One frame in, only part of the 45 tiles are covering, so the cover animates in.
		Assert.InRange(tiles.Count(t => t.image.enabled), 1, 44);
		Assert.True(TestHost.RunToScene("CreateMatch"));
		// The scene loads only once all 45 tiles cover the screen.
		Assert.Equal(45, coveredAtLoad);
		Assert.Equal(BackendGameModes.ClassicMultiplayer, SceneSwitchManager.instance.SceneSwitchData);
		// Uncovering can take many frames, hence the limit of 20000.
		Assert.True(EngineHost.RunUntil(() => !visuals.parent.gameObject.activeSelf, 20000));
		Assert.All(tiles, t => Assert.False(t.image.enabled));
		EngineHost.RunFrames(100);
		// A hundred frames later the scene is still CreateMatch, so the overlapping Login request
		// did not load later.
		Assert.Equal("CreateMatch", SceneManager.GetActiveScene().name);

		// without the animation the scene loads on the next frame
		SceneSwitchManager.instance.SceneSwitch("CreateMatch", BackendGameModes.SelectLettersMultiplayer, false);
		EngineHost.RunFrames(1);
		Assert.Equal(0, coveredAtLoad);
		Assert.Equal(BackendGameModes.SelectLettersMultiplayer, SceneSwitchManager.instance.SceneSwitchData);
	}

	[Fact]
	public void Audio_IntroOnItsTrack_ThenBackgroundMusicOnBGM()
	{
		// 3000 samples at 1000 Hz make a 3-second intro; the music is 10 seconds.
		AudioClip intro = AudioClip.Create("Intro", 3000, 1, 1000, false);
		AudioClip music = AudioClip.Create("Music", 10000, 1, 1000, false);
		new GameObject("Splash").AddComponent<PlayIntroAudio>().introClip = intro;
		EngineHost.RunFrames(1);
		Assert.True(AudioManager.IsClipPlayingOnTrack(intro, "INTRO"));

		// the next screen's music waits until the intro has a second left
		PlayBackgroundAudio background = new GameObject("Menu").AddComponent<PlayBackgroundAudio>();
		background.clip = music;
		background.loop = background.playOnStart = true;
		// Forty-five frames into the intro the music has not started yet.
		EngineHost.RunFrames(45);
		Assert.False(AudioManager.IsTrackPlaying("BGM"));
		Assert.True(EngineHost.RunUntil(() => AudioManager.IsTrackPlaying("BGM"), 60));
		// When BGM starts, what is left of the intro lies between 0.9 and 1 second.
		Assert.InRange(intro.length - AudioManager.GetAudioSourcesOnTrack("INTRO").Single().time, 0.9f, 1f);
		AudioSource bgm = AudioManager.GetAudioSourcesOnTrack("BGM").Single();
		// The background music loops at full volume on the BGM track.
		Assert.True(bgm.clip == music && bgm.loop && bgm.volume == 1f);

		// a screen with the same music lets it play on
		EngineHost.RunFrames(30);
		float time = bgm.time;
		background = new GameObject("Next").AddComponent<PlayBackgroundAudio>();
		background.clip = music;
		background.playOnStart = true;
		EngineHost.RunFrames(1);
		// The same clip on the next screen keeps the same source playing: its time has moved on
		// and it still loops, though loop was not set this time.
		Assert.Same(bgm, AudioManager.GetAudioSourcesOnTrack("BGM").Single());
		Assert.True(bgm.time > time && bgm.loop);
	}

	[Fact]
	public void Audio_TheSplashPlaysTheIntro_TheMainMenuTheMainThemeOnBGM()
	{
		SceneManager.LoadScene("Splash");
		EngineHost.RunFrames(2);
		// The Splash scene starts the intro on the INTRO track within two frames.
		Assert.Equal("Intro", AudioManager.GetAudioSourcesOnTrack("INTRO").Single(s => s.isPlaying).clip.name);
		Assert.True(TestHost.RunToScene("MainMenu"));
		Assert.True(EngineHost.RunUntil(() => AudioManager.IsClipPlayingOnTrack(Scenes.MainTheme, "BGM"), 200));
	}

	// ---- rules and branches ----

	[Fact]
	public void ScrollPopup_EachRowRunsItsOwnItem_CancelRunsTheCancelCallback()
	{
		Managers();
		List<BackendDictionaryLanguages> chosen = new List<BackendDictionaryLanguages>();
		bool cancelled = false;
		// Each call opens a fresh dictionary popup with the same callbacks.
		System.Action show = () => CreateMatchUtility.ShowDictionaryLanguageSelection(chosen.Add, () => cancelled = true);
		// Rows are {"Dutch", "English"} with no headers, so row 1 chooses English and row 0 Dutch.
		foreach (int row in new[] { 1, 0 })
		{
			show();
			ClickRow(row);
			EngineHost.RunFrames(1);
		}
		Assert.Equal(new[] { BackendDictionaryLanguages.English, BackendDictionaryLanguages.Dutch }, chosen);
		Assert.False(cancelled);
		Assert.Empty(Shown<PopupVisuals>());

		show();
		// Button A cancels: the cancel callback runs and nothing is added to the choices.
		Click(Single<PopupScrollVisuals>().buttonA);
		Assert.True(cancelled);
		Assert.Empty(Shown<PopupVisuals>());
		Assert.Equal(2, chosen.Count);
	}

	[Fact]
	public void AddFriend_AnInvalidNameIsAskedAgainPrefilled_AFriendAlreadyAddedIsOnlyTold()
	{
		Managers();
		PlayFabAccount me = LogIn("Anna");
		// The second account is already a friend, so adding it later only reports that.
		me.Friends.Add(Bob().PlayFabId);
		new GameObject("FriendsMenu").AddComponent<FriendsMenuManager>().AddNewFriendViaDisplayName();

		// Adding oneself by name is refused with an error popup.
		Single<PopupInputVisuals>().input.text = "Anna";
		Click(Single<PopupInputVisuals>().buttonB);
		PopupVisuals error = Await("Could not add friend");
		Assert.Equal("Continue", Texts(error)[2]);
		Assert.Null(Texts(error)[3]);
		Click(error.buttonA);
		// Closing the error reopens the input with the refused name still typed.
		Assert.Equal("Anna", Single<PopupInputVisuals>().input.text);

		// Lowercase "bob" still finds the account named "Bob", which is already a friend.
		Single<PopupInputVisuals>().input.text = "bob";
		Click(Single<PopupInputVisuals>().buttonB);
		Assert.Equal(new[] { "Continue", null }, Texts(Await("Already friends")).Skip(2));
		// The friend list is unchanged.
		Assert.Single(me.Friends);
	}

	[Fact]
	public void EmailLink_CancelRunsTheCancelCallback_ALinkShowsSuccessAndClosesTheLoadingPopup()
	{
		Managers();
		PlayFabAccount me = LogIn("Anna");
		bool linked = false, cancelled = false;
		// The cancel callback runs from button A; with the null cancel below, the link goes ahead.
		EmailUtility.AddUsernameEmailToProfile(() => linked = true, () => cancelled = true);
		Assert.Equal("Link email", Single<PopupEmailInputVisuals>().header.text);
		Click(Single<PopupEmailInputVisuals>().buttonA);
		Assert.True(cancelled);
		Assert.Empty(Shown<PopupVisuals>());

		EmailUtility.AddUsernameEmailToProfile(() => linked = true, null);
		PopupEmailInputVisuals form = Single<PopupEmailInputVisuals>();
		form.emailInput.text = "anna@example.com";
		form.passwordInput.text = form.passwordCheckInput.text = "secret1";
		Click(form.buttonB);
		// The loading panel covers the backend call and is gone once the success popup shows.
		Assert.Single(Shown<LoadingPanelVisuals>());
		Await("Email linked");
		Assert.True(linked);
		Assert.Empty(Shown<LoadingPanelVisuals>());
		Assert.Equal("anna@example.com", me.Email);
	}

	[Fact]
	public void Header_ShowsTheIconItIsGiven_AndSkipsAFailingBackHandler()
	{
		Managers();
		HeaderVisuals header = Header();
		// Hamburger shows the back button with the hamburger icon, no back icon and no currency.
		HeaderManager.UpdateSettings(new HeaderSettings { Label = "Menu", Icon = HeaderIconsTypes.Hamburger });
		Assert.Equal(new[] { true, true, false, false }, new[] { header.backButton.gameObject.activeSelf,
			header.hamburgerIcon.activeSelf, header.backIcon.activeSelf, header.currencyContainer.activeSelf });
		// Default settings have no icon, so the back button is hidden.
		HeaderManager.UpdateSettings(new HeaderSettings());
		Assert.False(header.backButton.gameObject.activeSelf);

		bool handled = false;
		// The assignment returns true, so this handler reports the back as handled.
		HeaderManager.BackDelegate ok = () => handled = true;
		HeaderManager.BackDelegate broken = () => throw new System.InvalidOperationException("broken");
		HeaderManager.OnBack += ok;
		// Registered last, the throwing handler runs first; its exception is caught and logged as
		// a warning, and the handler registered earlier still runs.
		HeaderManager.OnBack += broken;
		try { HeaderManager.NavigateBack(); }
		finally { HeaderManager.OnBack -= ok; HeaderManager.OnBack -= broken; }
		Assert.True(handled);
		Assert.Contains(EngineHost.Logs, l => l.StartsWith("Warning: [HeaderManager.OnBack] Caught exception") && l.Contains("broken"));
		// The back was handled by a handler, so the scene switch manager is not waiting on a
		// switch.
		Assert.False(SceneSwitchManager.instance.visuals.waitForMe);
	}

	[Fact]
	public void Store_PaidRemoveAdsMakesThePlayerPremium_TheNextPurchaseIsUnpaidAgain_BackRunsItsCallback()
	{
		Managers();
		PlayFabAccount me = LogIn("Anna");
		bool back = false;
		PopupManager.instance.CreateStorePopup("Back", () => back = true);
		UnityEngine.Purchasing.StoreController.AnswerNextPurchasePaid();
		// Row 0 is "Remove ads". The paid answer makes the player premium and adds the item to the
		// inventory, while coins stay at 100.
		ClickRow(0);
		Click(Await("Thank you").buttonA);
		Assert.True((bool)BackendPlayer.Instance.IsPremium);
		Assert.Contains(me.Inventory, i => i.ItemId == "l2_inapp_removeads");
		Assert.Equal(100, me.Coins);

		PopupManager.instance.CreateStorePopup("Back", () => back = true);
		// The paid answer covered only one purchase, so this one fails and credits nothing.
		ClickRow(1);
		Click(Await("Purchase failed").buttonA);
		Assert.Equal(100, me.Coins);
		// Closing the result popups does not run the store's back callback; only the store's own
		// button A does, below.
		Assert.False(back);

		PopupManager.instance.CreateStorePopup("Back", () => back = true);
		Assert.Equal("Back", Single<PopupScrollVisuals>().buttonALabel.text);
		Click(Single<PopupScrollVisuals>().buttonA);
		Assert.True(back);
		Assert.Empty(Shown<PopupVisuals>());
	}

	[Fact]
	public void Share_ByAGuestWithoutAName_SaysGast()
	{
		Managers();
		// A guest with no display name.
		LogIn(null);
		EndRoundBlitzVisuals blitz = EndBlitz(12);
		// The screen labels the guest "You", but the share text names it "Gast".
		Assert.Equal("You", blitz.userName.text);
		Assert.Equal("AvatarGuest", blitz.avatar.visuals.avatarImage.sprite.name);
		Share(blitz);
		Assert.Equal("Gast scored 12 in Letrz Blitz. Can you beat that?", NativeShare.LastText);
	}
}
