/*
 * Drives the splash, login, main menu, hamburger panels, create-match and friends screens through
 * their buttons and popups, then checks both what the screens show and the account data
 * PlayFabTitle holds. Each test begins from a reset host and a fresh name-prompt flag, loads
 * Splash, and runs frames until the wanted scene is active. Server-side state that a screen only
 * reads, such as matches made by other players, is set up by running cloud functions as those
 * players. The helpers poll with EngineHost.RunUntil rather than waiting a fixed time, because
 * screens answer only after backend callbacks and animations. They also find buttons, popups and
 * list rows fresh on each use, so they always see the current scene.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using LetrzBackend;
using PlayFab;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The splash, login, main menu, hamburger panels, create-match and friends screens, built as their
// scenes hold them and used through their buttons, on the PlayFab and Facebook stand-ins.
public class ScreensMenuTests
{
	/// <summary>
	/// The name-prompt flag is a static field, so it outlives scene loads and test instances;
	/// clearing it here makes each test's main menu behave as on a new app session.
	/// </summary>
	public ScreensMenuTests() { TestHost.Reset(); NewSession(); }

	static string Scene => SceneManager.GetActiveScene().name;
	static BackendPlayer Me => Backend.Instance.Player;
	/// <summary>
	/// Reads the server-side account of the logged-in player, so checks made after a UI action see
	/// what was actually saved rather than the screen's copy.
	/// </summary>
	static PlayFabAccount MyAccount => PlayFabTitle.FindAccount(Me.ID);

	// The main menu asks for a name once an app session; each start is a new session.
	static void NewSession() => typeof(MainMenuManager).GetField("isDisplayNameAskedYet", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);

	static void Start(string scene)
	{
		// Every start passes through Splash, so the splash's login path runs before any other
		// scene, as it does when the app opens.
		SceneManager.LoadScene("Splash");
		To(scene);
	}

	// The app starts again on this device: the saved login and the count of starts (or that many) are kept.
	static void Restart(int? starts = null)
	{
		// Saved credentials and the run count are read before EngineHost.Reset and written back
		// after it, so that they survive the reset.
		string guest = PlayerPrefs.GetString("Anonymous_autoLoginCredentials");
		// With no argument the saved count is kept; the splash then adds one per start, so a count
		// of 2 becomes 3. Restart(8) therefore leads to 9.
		int runs = starts ?? PlayerPrefs.GetInt("GAMERUNS");
		EngineHost.Reset();
		Scenes.Hook();
		NewSession();
		PlayerPrefs.SetString("Anonymous_autoLoginCredentials", guest);
		PlayerPrefs.SetInt("GAMERUNS", runs);
		Start("MainMenu");
	}

	// Runs until the scene is shown, and a few frames more: the scene switch takes no new switch until it has ended.
	static void To(string scene)
	{
		// If the scene never shows, the failure message names the scene reached, the header of the
		// front popup and the last 20 log lines, leaving out those that begin with "Log: {".
		Assert.True(TestHost.RunToScene(scene), Scene + " " + Popup?.header.text + "\n" + string.Join("\n", EngineHost.Logs.Where(l => !l.StartsWith("Log: {")).TakeLast(20)));
		EngineHost.RunFrames(10);
	}
	/// <summary>
	/// FindObjectsOfType returns only active objects, and Single fails when no button or more than
	/// one carries the name, so a hidden or duplicated button makes the step fail.
	/// </summary>
	static void Click(string button) => Object.FindObjectsOfType<Button>().Single(b => b.name == button).onClick.Invoke();
	static void HeaderBack() => HeaderManager.Instance.visuals.backButton.onClick.Invoke();

	/// <summary>
	/// Takes the last PopupVisuals that FindObjectsOfType returns as the popup in front, or null
	/// when none is open.
	/// </summary>
	static PopupVisuals Popup => Object.FindObjectsOfType<PopupVisuals>().LastOrDefault();
	static T WaitPopup<T>(string header) where T : PopupVisuals
	{
		// Polls frames until the front popup is of type T and shows this header; the failure
		// message gives the header that was showing instead.
		Assert.True(EngineHost.RunUntil(() => Popup is T && Popup.header.text == header), "popup: " + Popup?.header.text);
		return (T)Popup;
	}
	static PopupVisuals WaitPopup(string header) => WaitPopup<PopupVisuals>(header);
	static void Answer(string header, bool buttonB = false)
	{
		// Which button confirms depends on the popup. "Delete match" and "Remove …" keep
		// everything on B and act on A, while "Link Facebook" and "Unlink Facebook" act on B.
		PopupVisuals popup = WaitPopup(header);
		(buttonB ? popup.buttonB : popup.buttonA).onClick.Invoke();
		// Two frames let the popup close before the next lookup, so Popup does not return the one
		// just answered.
		EngineHost.RunFrames(2);
	}
	/// <summary>
	/// Matches the label exactly and fails if two rows share it.
	/// </summary>
	static void Row(string label) => Object.FindObjectsOfType<PopupScrollButtonVisuals>().Single(r => r.label.text == label).Button_Click();
	static void Email(string title, string email, string password, string check = null)
	{
		PopupEmailInputVisuals popup = WaitPopup<PopupEmailInputVisuals>(title);
		popup.emailInput.text = email;
		popup.passwordInput.text = password;
		// With no check given, the two password fields match; passing a different check provokes
		// the "Passwords differ" popup.
		popup.passwordCheckInput.text = check ?? password;
		popup.buttonB.onClick.Invoke();
	}

	static PlayFabAccount Player(string name)
	{
		// The account's custom id is the lower-cased name, "Bob" becoming "bob", and the display
		// name keeps its case. A saved guest login of "ann" therefore logs in as Ann.
		PlayFabAccount account = PlayFabTitle.CreateAccount(name.ToLower());
		account.DisplayName = name;
		return account;
	}
	static string Cloud(string playFabId, string function, params string[] args)
	{
		var parameters = new Dictionary<string, string>();
		// Arguments come in key/value pairs, such as "otherId", me; an odd count makes args[i + 1]
		// run past the end and throw.
		for (int i = 0; i < args.Length; i += 2) parameters[args[i]] = args[i + 1];
		var result = PlayFabTitle.ExecuteCloudScriptAs(playFabId, function, parameters);
		Assert.Null(result.Error);
		// An error is checked at two levels: the script call itself, and an "Error" key inside the
		// function's returned object.
		Assert.False(((JsonObject)result.FunctionResult).ContainsKey("Error"));
		// Returns the matchId that createMatch gives back, or null when the result has none.
		return ((JsonObject)result.FunctionResult).TryGetValue("matchId", out object id) ? (string)id : null;
	}

	static MainMenuListItem[] Rows => Object.FindObjectsOfType<MainMenuListItem>();
	static MainMenuListItem RowOf(string opponent) => Rows.Single(r => r.content.text == opponent);
	/// <summary>
	/// Each row reads as "name language: state", for example "Bob English: Your turn".
	/// </summary>
	static string[] RowTexts => Rows.Select(r => r.content.text + " " + r.languageText.text + ": " + r.rightText.text).ToArray();

	// The player drags the list down by some distance and lets go.
	static void Pull(float distance)
	{
		MainMenuManager menu = Object.FindObjectOfType<MainMenuManager>();
		// Moves the pull-down handle below its anchor by the distance, then sends an end-drag to
		// the list. A 60-unit pull leaves the list unrefreshed, while a 150-unit pull reloads it.
		menu.pullDownTransform.position = menu.pullDownAnchorTransform.position - new Vector3(0, distance, 0);
		ExecuteEvents.Execute(Object.FindObjectOfType<ReleaseScrollList>().gameObject, new PointerEventData(null), ExecuteEvents.endDragHandler);
		EngineHost.RunFrames(30);
	}

	[Fact]
	public void Splash_LoggedOut_GoesToLogin_AFailedLoginShowsItsError_RetryLogsIn()
	{
		// With auto-login off the splash goes to Login and creates no account, and this first
		// start brings the run count to 1.
		PlayerPrefs.SetInt("autoLoginEnabled", 0);
		Start("Login");
		Assert.False(Backend.Instance.LoggedIn);
		Assert.Empty(PlayFabTitle.Accounts);
		Assert.Equal(1, PlayerPrefs.GetInt("GAMERUNS"));

		// The guest saved on this device is gone: the error, with Retry only (no other account to fall back on).
		TestHost.Reset();
		// A saved guest id with no matching account gives the login error. Creating that account
		// before Retry then lets the same id log in.
		PlayerPrefs.SetString("Anonymous_autoLoginCredentials", "device-1");
		SceneManager.LoadScene("Splash");
		PopupVisuals error = WaitPopup("Could not log in");
		Assert.False(error.buttonA.gameObject.activeSelf);
		Assert.Equal("Retry", error.buttonBLabel.text);
		PlayFabTitle.CreateAccount("device-1");
		error.buttonB.onClick.Invoke();
		To("MainMenu");
		Assert.Equal("device-1", MyAccount.CustomId);

		// A scene's scripts wake in no set order: with the manager awake before the visuals the splash still plays and logs in.
		TestHost.Reset();
		Scenes.Managers();
		GameObject splash = new GameObject("Splash");
		// While the object is inactive, neither added component wakes. Both therefore wake
		// together on SetActive(true), with the manager added first and a single one-second
		// carousel entry.
		splash.SetActive(false);
		splash.AddComponent<SplashScreenManager>();
		splash.AddComponent<SplashScreenVisuals>().carousel = new[] { new SplashScreenVisuals.Carousel { duration = 1f } };
		splash.SetActive(true);
		To("MainMenu");
		Assert.True(Backend.Instance.LoggedIn);
	}

	[Fact]
	public void LoginScreen_RegisterEmail_LogInEmail_SignUpFacebook_Guest_EachReachTheMainMenu_LogOutReturns()
	{
		PlayerPrefs.SetInt("autoLoginEnabled", 0);
		Start("Login");

		Click("ButtonRegisterWithEmail");
		Email("Create account", "ann@letrz.test", "secret1", "secret2");
		Answer("Passwords differ");
		// After the mismatch the form reopens with the email still filled in.
		Assert.Equal("ann@letrz.test", ((PopupEmailInputVisuals)Popup).emailInput.text);
		Email("Create account", "ann@letrz.test", "secret1");
		To("MainMenu");
		string ann = Me.ID;
		Assert.Equal("ann@letrz.test", MyAccount.Email);
		LogOut();

		Click("ButtonLoginWithEmail");
		Email("Log in", "ann@letrz.test", "wrong1");
		// A wrong password shows the error and leaves the player on Login.
		Answer("Could not log in");
		Assert.Equal("Login", Scene);
		Click("ButtonLoginWithEmail");
		Email("Log in", "ann@letrz.test", "secret1");
		To("MainMenu");
		Assert.Equal(ann, Me.ID);
		LogOut();

		// The Facebook id and name given here become the new account's FacebookId and DisplayName.
		FacebookHost.UserId = "3001";
		FacebookHost.UserName = "Fay";
		Click("ButtonSignUpWithFacebook");
		To("MainMenu");
		Assert.Equal("3001", MyAccount.FacebookId);
		Assert.Equal("Fay", MyAccount.DisplayName);
		LogOut();

		Click("ButtonPlayAsGuest");
		To("MainMenu");
		Assert.Equal(BackendPlayer.LoginTypes.Anonymous, Me.LoginType);
		// Three accounts exist: the email one, reused by the email login; the Facebook one; and
		// the guest one.
		Assert.Equal(3, PlayFabTitle.Accounts.Count);
	}

	[Fact]
	public void MainMenu_ListsMatchesByTurn_PullToRefresh_OpensEachKind()
	{
		Start("MainMenu");
		string me = Me.ID;
		Assert.Empty(Rows);
		PlayFabAccount bob = Player("Bob"), cas = Player("Cas"), dee = Player("Dee");
		Cloud(bob.PlayFabId, "createMatch", "otherId", me, "gameModeId", "CL", "matchLanguageId", "EN");
		Cloud(cas.PlayFabId, "createMatch", "otherId", me, "gameModeId", "SL", "matchLanguageId", "NL");
		string deeMatch = Cloud(dee.PlayFabId, "createMatch", "otherId", me, "gameModeId", "CL", "matchLanguageId", "EN");
		Cloud(me, "startTurn", "groupId", deeMatch, "letters", "AB");
		Cloud(me, "submitTurn", "groupId", deeMatch, "score", "12");
		Cloud(me, "createRandomMatch", "languageId", "NL", "gameModeId", "CL");

		Pull(60);
		Assert.Empty(Rows);
		Pull(150);
		// My turn comes first, then the matches waiting on the other player, and the random search
		// last.
		Assert.Equal(new[] { "Bob English: Your turn", "Dee English: Their turn", "Cas Dutch: Their turn", "Random opponent Dutch: Searching..." }, RowTexts);

		// The random row and a match waiting on Cas only open popups. The finished turn with Dee
		// opens its EndRound.
		Rows[3].rightButton.onClick.Invoke();
		Answer("Random opponent");
		RowOf("Cas").rightButton.onClick.Invoke();
		Answer("Turn by turn");
		Assert.Equal("MainMenu", Scene);
		RowOf("Dee").rightButton.onClick.Invoke();
		To("EndRound");
		Assert.Equal(deeMatch, LetrzPersistentData.Instance.MultiplayerMatch.ID);
	}

	[Fact]
	public void MainMenu_DeletesAMatchOnlyAfterConfirming_RefusesAnUnknownDictionary_OpensMyTurn()
	{
		Start("MainMenu");
		string me = Me.ID;
		string bobMatch = Cloud(Player("Bob").PlayFabId, "createMatch", "otherId", me, "gameModeId", "CL", "matchLanguageId", "EN");
		string casMatch = Cloud(Player("Cas").PlayFabId, "createMatch", "otherId", me, "gameModeId", "CL", "matchLanguageId", "NL");
		Pull(150);
		Assert.Equal(2, Rows.Length);

		RowOf("Cas").deleteButton.onClick.Invoke();
		Assert.Equal("Delete the match with Cas?", WaitPopup("Delete match").body.text);
		// Button B cancels the deletion, so both rows stay; button A deletes the match from the
		// list and from the account's matches data.
		Answer("Delete match", true);
		Assert.Equal(2, Rows.Length);
		RowOf("Cas").deleteButton.onClick.Invoke();
		Answer("Delete match");
		Assert.True(EngineHost.RunUntil(() => Rows.Length == 1));
		Assert.DoesNotContain(casMatch, MyAccount.ReadOnlyData["matches"].Value);
		Assert.Contains(bobMatch, MyAccount.ReadOnlyData["matches"].Value);

		// A match in a dictionary this version of the app does not have is not opened.
		BackendMatch match = Me.Matches.Single();
		// The language is changed only on the in-memory match. Tapping the row reads it from
		// there, and restoring English lets the same row open StartRound.
		match.DictionaryLanguage = (BackendDictionaryLanguages)7;
		RowOf("Bob").rightButton.onClick.Invoke();
		Assert.Equal("The match with Bob uses a dictionary this version does not have.", WaitPopup("Dictionary not available").body.text);
		Answer("Dictionary not available");
		Assert.Null(LetrzPersistentData.Instance.MultiplayerMatch);
		match.DictionaryLanguage = BackendDictionaryLanguages.English;
		RowOf("Bob").rightButton.onClick.Invoke();
		To("StartRound");
		Assert.Equal(bobMatch, LetrzPersistentData.Instance.MultiplayerMatch.ID);
	}

	[Fact]
	public void MainMenu_AsksForAName_OnEveryThirdStart_UntilThereIsOne()
	{
		// Runs go 2, 3 (asked, declined), 4, then 6 (asked, accepted) and 9. At 9 a name exists,
		// so there is no prompt.
		PlayerPrefs.SetInt("GAMERUNS", 1);
		Start("MainMenu");
		Assert.Null(Popup);
		Restart();
		Assert.Equal(3, PlayerPrefs.GetInt("GAMERUNS"));
		Answer("Choose a name", true);
		Restart();
		Assert.Null(Popup);
		Restart(5);
		Answer("Choose a name");
		ProfileMenuManager profile = Object.FindObjectOfType<ProfileMenuManager>();
		Assert.Equal("Profile", HeaderManager.Instance.visuals.label.text);
		profile.displayNameInput.text = "Zed";
		Click("ButtonSave");
		Assert.True(EngineHost.RunUntil(() => MyAccount.DisplayName == "Zed"));
		Restart(8);
		Assert.Equal(9, PlayerPrefs.GetInt("GAMERUNS"));
		Assert.Null(Popup);
	}

	[Fact]
	public void Hamburger_ShowsNameLevelAndXp_TextPanelsTranslated_EachClosesBackToTheMenu()
	{
		PlayFabAccount ann = Player("Ann");
		ann.Statistics["playerlevel"] = 1;
		// Level statistic 1 shows as "2", and 125 experience fills half the bar.
		ann.Statistics["playerexperience"] = 125;
		PlayerPrefs.SetString("Anonymous_autoLoginCredentials", "ann");
		Start("MainMenu");
		HeaderVisuals header = HeaderManager.Instance.visuals;

		// On the main menu the header's back button opens the hamburger menu, and the back button
		// is hidden while the menu is open.
		HeaderBack();
		EngineHost.RunFrames(15);
		HamburgerMenuVisuals menu = Object.FindObjectOfType<HamburgerMenuVisuals>();
		Assert.Equal(("Ann", "2", "Letter finder", 0.5f), (menu.myName.text, menu.myLevel.text, menu.myTitle.text, menu.myExperience.fillAmount));
		Assert.False(header.backButton.gameObject.activeSelf);
		Click("ButtonCloseHamburgeMenuBG");
		EngineHost.RunFrames(20);
		Assert.Null(Object.FindObjectOfType<HamburgerMenuVisuals>());
		Assert.True(header.hamburgerIcon.activeSelf && header.currencyContainer.activeSelf);

		HeaderBack();
		EngineHost.RunFrames(15);
		Click("ButtonRules");
		EngineHost.RunFrames(20);
		Assert.Null(Object.FindObjectOfType<HamburgerMenuVisuals>());
		TextPanelManager text = Object.FindObjectOfType<TextPanelManager>();
		Assert.Equal("Rules", header.label.text);
		Assert.StartsWith("Make words with the two given letters", text.content.text);
		Assert.True(header.backIcon.activeSelf);
		HeaderBack();
		Assert.False(text.gameObject.activeSelf);
		Assert.True(header.hamburgerIcon.activeSelf && header.currencyContainer.activeSelf);

		// Switching the language then reopening About shows the Dutch header and text.
		I2.Loc.LocalizationManager.CurrentLanguage = "Dutch";
		HeaderBack();
		EngineHost.RunFrames(15);
		Click("ButtonAbout");
		Assert.Equal(("Over", "Letrz is een woordspel van Garralia Studios."), (header.label.text, text.content.text));
	}

	[Fact]
	public void Profile_SavesNameAndAvatar_AddsEmailAndPassword_LinksAndUnlinksFacebook()
	{
		Start("MainMenu");
		HeaderBack();
		EngineHost.RunFrames(15);
		Click("ButtonProfile");
		ProfileMenuManager profile = Object.FindObjectOfType<ProfileMenuManager>();
		Assert.Equal("", profile.displayNameInput.text);
		// The name is saved trimmed, as "Ann", and the chosen avatar is stored as "3" in the
		// account's avatar data.
		profile.displayNameInput.text = " Ann ";
		Click("ButtonSelectAvatar3");
		Click("ButtonSave");
		Assert.True(EngineHost.RunUntil(() => !profile.gameObject.activeSelf));
		Assert.Equal(("Ann", "3"), (MyAccount.DisplayName, MyAccount.Data["avatar"].Value));
		Assert.True(HeaderManager.Instance.visuals.hamburgerIcon.activeSelf);

		EngineHost.RunFrames(20);
		HeaderBack();
		EngineHost.RunFrames(15);
		Click("ButtonProfile");
		Assert.Equal("Ann", profile.displayNameInput.text);
		Click("ButtonAddEmail");
		Email("Link email", "ann@letrz.test", "secret1");
		Answer("Email linked");
		Assert.Equal(("ann@letrz.test", "secret1", 150), (MyAccount.Email, MyAccount.Password, MyAccount.Coins));
		// Once an email is linked, the button opens no popup.
		Click("ButtonAddEmail");
		EngineHost.RunFrames(5);
		Assert.Null(Popup);

		FacebookHost.UserId = "4001";
		Click("ButtonFacebook");
		// Linking sets the profile avatar to the Facebook picture after the account update lands.
		Answer("Link Facebook", true);
		Assert.True(EngineHost.RunUntil(() => MyAccount.FacebookId == "4001"));
		EngineHost.RunFrames(10);
		Assert.Equal(BackendUserAvatars.Facebook, profile.avatar.UserData.Avatar);
		// the picture's spinner turns while it loads; with no network the load ends on the missing-picture sign
		AvatarVisuals picture = profile.avatar.visuals;
		Assert.True(picture.pictureMissing.activeSelf && !picture.pictureLoading.activeSelf);
		Assert.NotEqual(Vector3.zero, picture.pictureLoading.transform.GetChild(0).localEulerAngles);
		Assert.DoesNotContain(EngineHost.Logs, l => l.Contains("Exception"));
		Click("ButtonFacebook");
		Answer("Unlink Facebook", true);
		Assert.True(EngineHost.RunUntil(() => MyAccount.FacebookId == null));
		Assert.False(Me.IsLinkedToFacebook);
	}

	[Fact]
	public void CreateMatch_ModeDictionaryAndFriend_RefusesARunningMatch_CreatesIt_RandomIsQueued_BlitzStarts()
	{
		Start("MainMenu");
		PlayFabAccount bob = Player("Bob");
		// Bob is a friend with a running English Classic match against me, so a new English
		// Classic match with him is refused; switching the dictionary to Dutch lets it be created.
		MyAccount.Friends.Add(bob.PlayFabId);
		Cloud(bob.PlayFabId, "createMatch", "otherId", Me.ID, "gameModeId", "CL", "matchLanguageId", "EN");
		Pull(150);

		NewMatch("Classic", "CreateMatch");
		CreateMatchVisuals create = Object.FindObjectOfType<CreateMatchVisuals>();
		Assert.Equal("Friends", HeaderManager.Instance.visuals.label.text);
		Assert.False(create.parentPanel.activeSelf);
		// The friend list fills asynchronously, so the names are polled.
		Assert.True(EngineHost.RunUntil(() => FriendNames.SequenceEqual(new[] { "Bob" })));
		FriendRow("Bob").selectButton.onClick.Invoke();
		Assert.True(create.parentPanel.activeSelf);
		Assert.Equal(("New match", "Bob", "English"), (HeaderManager.Instance.visuals.label.text, create.otherName.text, create.dictionaryLabel.text));
		Click("ButtonCreateMatch");
		Answer("Match already running");
		Click("ButtonDictionary");
		WaitPopup("Choose a dictionary");
		Row("Dutch");
		Assert.Equal("Dutch", create.dictionaryLabel.text);
		Click("ButtonCreateMatch");
		To("StartRound");
		BackendMatch match = LetrzPersistentData.Instance.MultiplayerMatch;
		Assert.Equal((bob.PlayFabId, BackendDictionaryLanguages.Dutch, BackendGameModes.ClassicMultiplayer), (match.OtherPlayer.ID, match.DictionaryLanguage, match.GameMode));
		Assert.Contains(match.ID, MyAccount.ReadOnlyData["matches"].Value);

		Restart();
		NewMatch("Select letters", "CreateMatch");
		Click("ButtonRandomOpponent");
		Assert.Equal("Random opponent", Object.FindObjectOfType<CreateMatchVisuals>().otherName.text);
		Click("ButtonCreateMatch");
		Answer("Looking for an opponent");
		To("MainMenu");
		Assert.Equal("Random opponent English: Searching...", RowTexts.Last());
		// The queue entry is keyed by the dictionary and mode codes, EN and SL here.
		Assert.Contains(Me.ID, PlayFabTitle.TitleData["RandomMatchQueue_EN_SL"]);

		// Blitz stays on the main menu and asks for a dictionary, then starts a single-player game
		// on the backend and goes to StartRound.
		NewMatch("Blitz", "MainMenu");
		WaitPopup("Choose a dictionary");
		Row("English");
		To("StartRound");
		Assert.Equal(BackendGameModes.BlitzSingleplayer, LetrzPersistentData.Instance.SingleplayerGame.GameMode);
		Assert.Contains(PlayFabTitle.SingleplayerGames.Values, game => (string)game["playerId"] == Me.ID);
	}

	[Fact]
	public void Friends_AddByEmailNameAndFacebook_ErrorsShown_RemoveAfterConfirming_PickOne()
	{
		PlayFabAccount bob = Player("Bob"), fiona = Player("Fiona");
		bob.Email = "bob@letrz.test";
		fiona.FacebookId = "2001";
		Player("Cas");
		Start("MainMenu");
		NewMatch("Classic", "CreateMatch");
		Assert.Empty(FriendNames);

		AddFriend("Email address", "Add by email", "nobody@letrz.test");
		Answer("Player not found");
		// Answering "Player not found" aims the share at the address that was not found.
		Assert.Equal("nobody@letrz.test", NativeShare.LastRecipient);
		AddFriend("Email address", "Add by email", "bob@letrz.test");
		Answer("Friend added");
		Assert.True(EngineHost.RunUntil(() => FriendNames.SequenceEqual(new[] { "Bob" })));
		AddFriend("Email address", "Add by email", "bob@letrz.test");
		Answer("Already friends");
		AddFriend("Name", "Add by name", "Cas");
		Answer("Friend added");
		Assert.True(EngineHost.RunUntil(() => FriendNames.SequenceEqual(new[] { "Bob", "Cas" })));

		// Facebook asks to link the account first, then lists the Facebook friends who play.
		FacebookHost.UserId = "2002";
		// Fiona plays under Facebook id 2001, so she is listed once my own account is linked under
		// 2002.
		FacebookHost.Friends.Add(("2001", "Fiona F."));
		Click("ButtonAddFriend");
		WaitPopup("Add a friend");
		Row("Facebook");
		Answer("Link Facebook", true);
		WaitPopup<PopupScrollFacebookVisuals>("Facebook friends");
		Click("ButtonInvite");
		// Invite runs the Facebook request, which logs a cancelled result.
		Assert.Contains(EngineHost.Logs, l => l.StartsWith("Warning: Result: ") && l.Contains("Cancelled: True"));
		PopupScrollFacebookItemVisuals fionaRow = Object.FindObjectsOfType<PopupScrollFacebookItemVisuals>().Single();
		Assert.Equal(("Fiona F.", true), (fionaRow.label.text, fionaRow.selectButton.interactable));
		fionaRow.Button_Click();
		Assert.True(EngineHost.RunUntil(() => FriendNames.Contains("Fiona")));
		// Once Fiona is added, her row can no longer be selected.
		Assert.False(fionaRow.selectButton.interactable);
		Answer("Facebook friends");

		FriendRow("Cas").deleteButton.onClick.Invoke();
		Answer("Remove Cas?", true);
		Assert.Equal(3, FriendNames.Length);
		FriendRow("Cas").deleteButton.onClick.Invoke();
		Answer("Remove Cas?");
		Answer("Friend removed");
		Assert.Equal(new[] { "Bob", "Fiona" }, FriendNames);
		// The account's friend list keeps the order in which friends were added, without Cas.
		Assert.Equal(new[] { bob.PlayFabId, fiona.PlayFabId }, MyAccount.Friends);

		FriendRow("Fiona").selectButton.onClick.Invoke();
		Assert.Equal("Fiona", Object.FindObjectOfType<CreateMatchVisuals>().otherName.text);
	}

	[Fact]
	public void EscapeKey_InCreateMatchGoesBackToTheMainMenu_OnTheMainMenuQuits()
	{
		Start("MainMenu");
		NewMatch("Classic", "CreateMatch");
		// Escape on the create-match screen goes back without quitting; pressed again on the main
		// menu, it quits.
		EngineHost.PressKey(KeyCode.Escape);
		To("MainMenu");
		Assert.DoesNotContain("Log: Application.Quit", EngineHost.Logs);
		EngineHost.PressKey(KeyCode.Escape);
		EngineHost.RunFrames(1);
		Assert.Contains("Log: Application.Quit", EngineHost.Logs);
	}

	[Fact]
	public void AppVersion_TooOld_SplashAndLoginStopAtTheUpdatePopup_ANewerAppGetsIn()
	{
		// the update popup's button quits, and the player stays where the login was tried
		void StopsAtTheUpdatePopup(string scene)
		{
			// The update popup's single answer quits the app, and 60 frames later the scene has
			// not moved on.
			Answer("Update needed");
			Assert.Contains("Log: Application.Quit", EngineHost.Logs);
			EngineHost.RunFrames(60);
			Assert.Equal(scene, Scene);
		}

		// The app's version lies at or above 1.0.0 and below 1.2.0, as the two outcomes of this
		// test show.
		PlayFabTitle.SetTitleData("MinAppVersion", "1.2.0");
		SceneManager.LoadScene("Splash");
		StopsAtTheUpdatePopup("Splash");

		TestHost.Reset();
		PlayFabTitle.SetTitleData("MinAppVersion", "1.2.0");
		PlayerPrefs.SetInt("autoLoginEnabled", 0);
		Start("Login");
		Click("ButtonPlayAsGuest");
		StopsAtTheUpdatePopup("Login");

		// Lowered without a reset, the minimum is read again on the next login attempt.
		PlayFabTitle.SetTitleData("MinAppVersion", "1.0.0");
		Click("ButtonPlayAsGuest");
		To("MainMenu");
	}

	static void NewMatch(string mode, string scene)
	{
		Click("ButtonStartMatch");
		WaitPopup("New game");
		Row(mode);
		// The scene reached depends on the mode: Classic and Select letters open CreateMatch,
		// while Blitz stays on MainMenu.
		To(scene);
	}

	static string[] FriendNames => Object.FindObjectsOfType<FriendsMenuItem>().Select(r => r.nameText.text).ToArray();
	static FriendsMenuItem FriendRow(string name) => Object.FindObjectsOfType<FriendsMenuItem>().Single(r => r.nameText.text == name);
	static void AddFriend(string way, string header, string input)
	{
		Click("ButtonAddFriend");
		WaitPopup("Add a friend");
		Row(way);
		PopupInputVisuals popup = WaitPopup<PopupInputVisuals>(header);
		popup.input.text = input;
		// Button B submits the typed email address or name.
		popup.buttonB.onClick.Invoke();
	}

	static void LogOut()
	{
		HeaderBack();
		EngineHost.RunFrames(15);
		// Logging out goes through the hamburger menu's Settings panel and returns to Login.
		Click("ButtonSettings");
		Assert.Equal("Settings", HeaderManager.Instance.visuals.label.text);
		Click("ButtonLogout");
		To("Login");
		Assert.False(Backend.Instance.LoggedIn);
	}
}
