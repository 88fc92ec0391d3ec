/*
 * Each test gets a freshly reset engine, then drives the backend's callback-style calls to
 * completion by running host frames. It checks two sides: the client objects reached through
 * Backend.Instance (player, matches, coins, stats) and the server records kept by PlayFabTitle.
 * The helpers below turn a success/error delegate pair into a returned BackendError or value. They
 * also play the other player's moves as cloud script calls under that player's id, and imitate an
 * app restart that keeps only the saved login PlayerPrefs. Because the host, backend and title
 * state are all static, the tests depend on the serial execution set for the assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using LetrzBackend;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;
using Xunit;
using static Xunit.Assert;
using Errors = LetrzBackend.BackendError.CustomErrors;
using Lang = LetrzBackend.BackendDictionaryLanguages;
using Mode = LetrzBackend.BackendGameModes;
using LoginTypes = LetrzBackend.BackendPlayer.LoginTypes;

// The LetrzBackend layer on the PlayFab and Facebook stand-ins, driven as the game drives it.
public class BackendTests
{
	/// <summary>
	/// xUnit builds a new instance for every test, so this reset runs before each one; without it,
	/// accounts, pushes, prefs and handlers from one test would carry into the next.
	/// </summary>
	public BackendTests() { TestHost.Reset(); }

	/// <summary>
	/// Both properties read Backend.Instance on every use rather than caching it, because logging
	/// out or Restart replaces the player, and Me is null after a logout or a failed login.
	/// </summary>
	static Backend B => Backend.Instance;
	static BackendPlayer Me => Backend.Instance.Player;

	// Runs a backend call to its answer; returns its error (null on success).
	static BackendError Call(Action<Backend.BackendDelegate, Backend.ErrorDelegate> call)
	{
		bool done = false;
		BackendError error = null;
		// The success delegate only sets done, and the error delegate records the error before
		// setting done, so a null return means the call succeeded.
		call(() => done = true, e => { error = e; done = true; });
		// If RunUntil reports that done never became true, the test fails with "no answer" instead
		// of reading a stale error.
		True(EngineHost.RunUntil(() => done), "no answer");
		EngineHost.RunFrames(5); // the calls it started on the side (language, coins, push) land
		return error;
	}

	/// <summary>
	/// For calls whose success callback carries a value: the value is stored before ok() runs, so
	/// it is set by the time Call returns. The Null assertion makes any error fail the test here.
	/// </summary>
	static T Get<T>(Action<Action<T>, Backend.ErrorDelegate> call) where T : class
	{
		T value = null;
		Null(Call((ok, err) => call(v => { value = v; ok(); }, err)));
		return value;
	}

	/// <summary>
	/// On a freshly reset engine, B.Login creates a new guest account (see the first test); a name,
	/// if given, is then set through the normal profile update.
	/// </summary>
	static BackendPlayer LoginGuest(string name = null)
	{
		Null(Call(B.Login));
		if (name != null) Null(Call((ok, err) => Me.UpdateUserData(new BackendPlayer.UpdateUserDataParameters { DisplayName = name }, ok, err)));
		return Me;
	}

	static BackendError Start(BackendMatch match, BackendMatch.StartTurnParameters start) => Call((ok, err) => match.StartTurn(start, ok, err));

	/// <summary>
	/// Returns the flag the server answered: true when there was a Letrz 1 inventory under that
	/// email to move onto this player, false otherwise.
	/// </summary>
	static bool? Claim(string email)
	{
		bool? claimed = null;
		Null(Call((ok, err) => Me.ClaimLetrz1InventoryWithEmail(email, c => { claimed = c; ok(); }, err)));
		return claimed;
	}

	static BackendError LinkFacebook() => Call((ok, err) => FacebookUtility.LinkAccount(() => ok(), () => err(null), false));

	/// <summary>
	/// The version check answers through a result object; only its allowed flag matters to the
	/// tests.
	/// </summary>
	static bool AppVersionAllowed() => Get<Backend.CheckAppVersionResult>((ok, err) => B.CheckAppVersion(r => ok(r), err)).allowed;

	/// <summary>
	/// Looks up the server-side record behind a client user by its id, so tests can compare both
	/// sides.
	/// </summary>
	static PlayFabAccount Account(BackendUserData user) => PlayFabTitle.FindAccount(user.ID);

	/// <summary>
	/// Builds a second player straight on the server, with no client login. Its appLanguage is
	/// stored as public user data; the friends test reads it back through the friend list, and it
	/// picks the language of the pushes that player receives.
	/// </summary>
	static PlayFabAccount Opponent(string name, string language = "nl")
	{
		PlayFabAccount account = PlayFabTitle.CreateAccount(name);
		account.DisplayName = name;
		account.Data["appLanguage"] = new UserDataRecord { Value = language, Permission = UserDataPermission.Public };
		return account;
	}

	// The other player's moves, made on the server as their own client would.
	static JsonObject As(PlayFabAccount player, string function, params string[] args)
	{
		var parameters = new Dictionary<string, string>();
		// args are name/value pairs, e.g. ("groupId", id, "score", "10") becomes {groupId: id,
		// score: "10"}; an odd count throws when args[i + 1] is read.
		for (int i = 0; i < args.Length; i += 2) parameters[args[i]] = args[i + 1];
		var result = PlayFabTitle.ExecuteCloudScriptAs(player.PlayFabId, function, parameters);
		// Both a transport error and an "Error" key in the script's JSON answer fail the test, the
		// latter with the whole JSON as the message.
		Null(result.Error);
		var json = (JsonObject)result.FunctionResult;
		False(json.ContainsKey("Error"), json.ToString());
		return json;
	}

	static void TheyPlay(PlayFabAccount player, BackendMatch match, int score)
	{
		// The opponent always starts with letters "XY" and no boosters and submits no words, so
		// only the score matters to the outcome.
		As(player, "startTurn", "groupId", match.ID, "letters", "XY", "boosters", "[]");
		As(player, "submitTurn", "groupId", match.ID, "score", score.ToString(), "words", "[]");
	}

	static BackendMatch.SubmitTurnResult IPlay(BackendMatch match, string letters, int score, params BackendBoosterTypes[] boosters)
	{
		// The letters are split after the first character, e.g. "AB" becomes {"A", "B"} and "CDE"
		// becomes {"C", "DE"}; the string needs at least one character.
		var start = new BackendMatch.StartTurnParameters(new[] { letters.Substring(0, 1), letters.Substring(1) }) { Boosters = boosters };
		Null(Start(match, start));
		// A single word "WORD" carries the whole score, so the turn's score and its word list
		// agree.
		var turn = new BackendMatchRoundPlayerData(Me.ID) { Score = score, PlayedWords = new[] { new BackendMatchRoundPlayerData.WordData("WORD", score) } };
		return Get<BackendMatch.SubmitTurnResult>((ok, err) => match.SubmitTurn(turn, r => ok(r), err));
	}

	/// <summary>
	/// Pushes come out as "Title | Body" in the order they were sent, which is why tests take
	/// .Last() for the latest one.
	/// </summary>
	static string[] PushesTo(PlayFabAccount player)
		=> PlayFabTitle.SentPushNotifications.Where(p => p.RecipientId == player.PlayFabId).Select(p => p.Title + " | " + p.Body).ToArray();

	/// <summary>
	/// Reloads the matches from the server and returns a new object for the only one. Single throws
	/// when there is none or more than one, and callers reassign their match variable to see the
	/// server's update.
	/// </summary>
	static BackendMatch Refresh()
	{
		Null(Call(Me.GetMatches));
		return Me.Matches.Single();
	}

	// The app starts again: a fresh engine, the saved PlayerPrefs kept as the device keeps them.
	static void Restart()
	{
		// The saved credentials are kept under one key per LoginTypes name plus
		// "_autoLoginCredentials". They are read before the reset and written back after it;
		// everything else in PlayerPrefs is lost. autoLoginEnabled defaults to 1 when it was never
		// set.
		var keys = Enum.GetNames(typeof(LoginTypes)).Select(t => t + "_autoLoginCredentials").ToArray();
		var saved = keys.Where(PlayerPrefs.HasKey).ToDictionary(k => k, k => PlayerPrefs.GetString(k));
		int autoLogin = PlayerPrefs.GetInt("autoLoginEnabled", 1);
		EngineHost.Reset();
		foreach (var pair in saved) PlayerPrefs.SetString(pair.Key, pair.Value);
		PlayerPrefs.SetInt("autoLoginEnabled", autoLogin);
	}

	[Fact]
	public void StartUpLogin_CreatesGuest_NextLoginsKeepTheAccount_DisabledAutoLoginAnswersError()
	{
		// The first start-up login makes a guest whose custom id is saved in PlayerPrefs; it
		// starts with no matches and 100 coins.
		BackendPlayer guest = LoginGuest();
		PlayFabAccount account = Single(PlayFabTitle.Accounts);
		True(guest.NewlyCreated);
		Equal(account.CustomId, PlayerPrefs.GetString("Anonymous_autoLoginCredentials"));
		Empty(guest.Matches);
		Equal(100, guest.Coins.Value);

		// After a restart the saved custom id logs into the same account instead of creating
		// another.
		Restart();
		Null(Call(B.Login));
		False(Me.NewlyCreated);
		Equal(account.PlayFabId, Me.ID);

		// With an email added, its password is not kept: the guest's custom id logs in; with Facebook linked, Facebook does.
		Null(Call((ok, err) => Me.AddUsernamePassword("guest01", "guest@letrz.test", "secret1", ok, err)));
		// Only the email credentials are checked for the password; the login that follows still
		// goes through the guest's custom id.
		DoesNotContain("secret1", PlayerPrefs.GetString("EmailAddress_autoLoginCredentials"));
		Restart();
		Null(Call(B.Login));
		Equal(LoginTypes.Anonymous, Me.LoginType);
		Equal(account.PlayFabId, Me.ID);
		// Linking Facebook during a Facebook login makes Facebook the saved login type, but it
		// keeps the same PlayFab account, hence a single account at the end.
		Null(Call((ok, err) => B.Facebook.Login(r => Me.LinkFacebookAccount(r, false, ok, err), err)));
		Restart();
		Null(Call(B.Login));
		Equal(LoginTypes.Facebook, Me.LoginType);
		Equal(account.PlayFabId, Me.ID);
		Single(PlayFabTitle.Accounts);

		// Logging out turns auto login off, and that setting survives the restart, so the next
		// Login answers AutoLoginDisabled and leaves no player.
		Null(Call(B.Logout));
		Restart();
		BackendError error = Call(B.Login);
		Equal((int)Errors.AutoLoginDisabled, error.ErrorCode);
		Null(Me);
	}

	[Fact]
	public void Email_Register_WrongPassword_Login_AddToGuestWithReward_Letrz1NothingToClaim()
	{
		Null(Call((ok, err) => B.RegisterWithEmailAddress("ann@letrz.test", "secret1", ok, err)));
		string id = Me.ID;
		Equal(LoginTypes.EmailAddress, Me.LoginType);
		Equal("ann@letrz.test", Me.LinkedEmail);

		// A failed email login leaves no player logged in; the right password then returns the
		// same account id.
		BackendError error = Call((ok, err) => B.LoginWithEmailAddress("ann@letrz.test", "wrong1", ok, err));
		Equal((int)PlayFabErrorCode.InvalidUsernameOrPassword, error.ErrorCode);
		Null(Me);
		Null(Call((ok, err) => B.LoginWithEmailAddress("ann@letrz.test", "secret1", ok, err)));
		Equal(id, Me.ID);

		False(Claim("ann@letrz.test"));
		// The server keys Letrz 1 inventories by "email:" plus the address. Claiming adds 500 to
		// the 100 starting coins (600) and sets premium, and a second claim finds nothing.
		PlayFabTitle.Letrz1Inventories["email:ann@letrz.test"] = new Letrz1Inventory { Coins = 500, Premium = true };
		True(Claim("ann@letrz.test"));
		Equal(600, Me.Coins.Value);
		True(Me.IsPremium.Value);
		False(Claim("ann@letrz.test"));

		// A guest adds an email and a password: the link reward is paid once.
		Null(Call(B.LoginAnonymousForceCreateAccount));
		NotEqual(id, Me.ID);
		Null(Call((ok, err) => Me.AddUsernamePassword(Me.ID, "guest@letrz.test", "secret2", ok, err)));
		True(Me.IsLinkedToEmail);
		Null(Call((ok, err) => Me.AddLinkAccountRewards(BackendPlayer.LinkAccountRewardsTypes.Email, ok, err)));
		Null(Call((ok, err) => Me.AddLinkAccountRewards(BackendPlayer.LinkAccountRewardsTypes.Email, ok, err)));
		Equal(150, Me.Coins.Value);
		Equal(150, Account(Me).Coins);
	}

	[Fact]
	public void Facebook_SignUp_LogIn_LinkWithReward_Unlink_FriendsMappedToPlayers()
	{
		FacebookHost.UserId = "2001";
		FacebookHost.UserName = "Fiona Facebook";
		Null(Call((ok, err) => FacebookUtility.RegisterAccount(() => ok(), () => err(null), false)));
		PlayFabAccount fiona = Account(Me);
		Equal("2001", fiona.FacebookId);
		Equal("Fiona Facebook", fiona.DisplayName);
		// A Facebook sign-up stores avatar "-2", which the client reads as
		// BackendUserAvatars.Facebook after the next login.
		Equal("-2", fiona.Data["avatar"].Value);
		Equal(BackendFacebook.FacebookIDToPictureURL("2001"), fiona.Data["facebookPictureURL"].Value);
		Equal(LoginTypes.Facebook, Me.LoginType);

		Null(Call(B.Logout));
		Null(Call((ok, err) => B.LoginWithFacebook(false, ok, err)));
		Equal(fiona.PlayFabId, Me.ID);
		Equal(BackendUserAvatars.Facebook, Me.Avatar);

		// A guest links another Facebook user, gets the reward, then unlinks.
		Null(Call(B.LoginAnonymousForceCreateAccount));
		FacebookHost.UserId = "2002";
		FacebookHost.UserName = "Gus";
		Null(LinkFacebook());
		PlayFabAccount gus = Account(Me);
		Equal("2002", gus.FacebookId);
		// Linking pays the Facebook link reward, 100 by default (see the settings test): 100 + 100
		// = 200.
		Equal(200, gus.Coins);
		Null(Call((ok, err) => Me.UnlinkFacebookAccount(ok, err)));
		Null(gus.FacebookId);
		Equal("", gus.Data["facebookPictureURL"].Value);
		// After unlinking, linking a different Facebook id works but pays nothing again; the coins
		// stay at 200.
		FacebookHost.UserId = "2003";
		Null(LinkFacebook());
		Equal("2003", gus.FacebookId);
		Equal("2003", Me.LinkedFacebookID);
		Equal(200, gus.Coins);

		// Only Facebook friends who have a PlayFab account come back, so the friend "3999" is
		// dropped. The display name comes from the account ("Dan"), not from Facebook ("Dan D.").
		PlayFabAccount dan = PlayFabTitle.CreateAccount("dan");
		dan.FacebookId = "3003";
		dan.DisplayName = "Dan";
		FacebookHost.Friends.Add(("3003", "Dan D."));
		FacebookHost.Friends.Add(("3999", "Not Playing"));
		var friends = Get<BackendUserData[]>((ok, err) => B.Facebook.GetBackendFriends(u => ok(u), err));
		var friend = IsType<BackendFacebookUserData>(Single(friends));
		Equal(dan.PlayFabId, friend.ID);
		Equal("Dan", friend.DisplayName);
		Equal(BackendFacebook.FacebookIDToPictureURL("3003"), friend.FacebookPictureURL);

		// A token refresh asked for while logged out of Facebook answers that there is no token.
		FB.LogOut();
		Equal((int)Errors.FacebookMissingAccessToken, Call((ok, err) => B.Facebook.RefreshCurrentToken(t => ok(), err)).ErrorCode);
	}

	[Fact]
	public void Logout_ProfileData_AppVersionCheck()
	{
		// Sending the push token needs the iOS platform and a device token. The token bytes are
		// stored as uppercase hex, so { 0xA1, 0x0B, 0x3C } becomes "A10B3C"; the app language
		// defaults to "en".
		Application.platform = RuntimePlatform.IPhonePlayer;
		UnityEngine.iOS.NotificationServices.deviceToken = new byte[] { 0xA1, 0x0B, 0x3C };
		LoginGuest();
		PlayFabAccount account = Account(Me);
		Equal("A10B3C", account.PushToken);
		Equal("en", account.Data["appLanguage"].Value);

		var profile = new BackendPlayer.UpdateUserDataParameters { DisplayName = "Alice", Avatar = 3, AppLanguage = "nl" };
		Null(Call((ok, err) => Me.UpdateUserData(profile, ok, err)));
		Equal("Alice", account.DisplayName);
		Equal("3", account.Data["avatar"].Value);
		Equal("nl", account.Data["appLanguage"].Value);
		Equal((BackendUserAvatars)3, Me.Avatar);

		True(AppVersionAllowed());
		// Raising MinAppVersion to 1.2.0 makes the check fail, and later calls such as GetMatches
		// then fail with AppVersionCheckFailed.
		PlayFabTitle.SetTitleData("MinAppVersion", "1.2.0");
		False(AppVersionAllowed());
		Equal((int)Errors.AppVersionCheckFailed, Call(Me.GetMatches).ErrorCode);

		int loggedOut = 0;
		// The handler counts how often OnLoggedOut is raised, to check that one logout raises it
		// exactly once.
		B.OnLoggedOut += () => loggedOut++;
		Null(Call(B.Logout));
		Equal(1, loggedOut);
		Null(Me);
		False(B.LoggedIn);
		False(B.AutoLoginEnabled);
		False(B.CheckLoginCredentials(LoginTypes.Anonymous));
		// The logout replaces the server's push token with "-", and afterwards no anonymous
		// credentials are found.
		Equal("-", account.PushToken);
	}

	[Fact]
	public void Match_WithFriend_PlayedByBothAccounts_ToMatchOver()
	{
		PlayFabAccount bob = Opponent("Bob", "en");
		LoginGuest("Ann");
		var create = new BackendPlayer.CreateMatchParameters(bob.PlayFabId) { DictionaryLanguage = Lang.English, GameMode = Mode.ClassicMultiplayer };
		BackendMatch match = Get<BackendMatch>((ok, err) => Me.CreateMatch(create, m => ok(m), err));
		Same(match, Single(Me.Matches));
		Equal("Bob", match.OtherPlayer.DisplayName);
		Equal(3, match.FirstToRounds);
		// In classic mode both players may play as soon as the match is made, so both turn flags
		// are true at first.
		True(match.MyTurn && match.OthersTurn);
		Equal(new[] { "New match | Ann started a match with you." }, PushesTo(bob));
		Contains(match.ID, PlayFabTitle.SentPushNotifications[0].CustomData);

		// Round 1: Ann pays a booster, plays first; Bob's lower score ends the round.
		False(IPlay(match, "AB", 40, BackendBoosterTypes.ExtraTime).RoundOver);
		Equal(new[] { "A", "B" }, match.MyTurnLetters);
		Equal(new[] { BackendBoosterTypes.ExtraTime }, match.MyTurnBoosters);
		// The ExtraTime booster costs 20 here: 100 - 20 = 80. Bob's 10 against Ann's 40 gives Ann
		// the round and +10 coins, so 90.
		Equal(80, Me.Coins.Value);
		False(match.MyTurn);
		True(match.OthersTurn);
		Equal("Your turn | Ann scored 40. Your turn!", PushesTo(bob).Last());
		TheyPlay(bob, match, 10);

		match = Refresh();
		True(match.MyTurn);
		True(match.PreviousRound.CheckIfPlayerWon(match.MyPlayer));
		True(match.CheckIfPlayerShouldSeeRoundResults(match.MyPlayer));
		Equal(90, Me.Coins.Value);
		Same(match, Me.GetMatchAgainst(match.OtherPlayer, Mode.ClassicMultiplayer, Lang.English));
		Null(Me.GetMatchAgainst(match.OtherPlayer, null, Lang.Dutch));

		// Round two: Ann plays first and Bob's 10 ends it. Round three: Bob plays first, then
		// Ann's 40 ends it, and her third round win ends the match (FirstToRounds is 3).
		IPlay(match, "CD", 40);
		TheyPlay(bob, match, 10);
		TheyPlay(bob, match, 10);
		var result = IPlay(match, "EF", 40);
		True(result.RoundOver);
		True(result.MatchOver);
		Equal("Round over | Ann scored 40. The round is over.", PushesTo(bob).Last());
		True(match.PreviousMatch.CheckIfPlayerWon(match.MyPlayer));
		Equal(1, match.MyPlayer.MatchWins);
		Equal(0, match.MyPlayer.RoundWins);
		True(match.CheckIfPlayerShouldSeeMatchResults(match.MyPlayer));
		// 100 start, -20 for the booster, +10 for each of the three round wins and +50 for the
		// match: 160, equal on both sides. Experience is the sum of Ann's three scores, 3 × 40 =
		// 120.
		Equal(100 - 20 + 3 * 10 + 50, Me.Coins.Value);
		Equal(Me.Coins.Value, Account(Me).Coins);
		Equal(120, Me.Stats.TotalExperience.Value);
	}

	[Fact]
	public void RandomMatches_QueuedThenPaired_Forfeit_Reactivate_Delete()
	{
		// Carl keeps the default appLanguage "nl", so the pushes he gets are Dutch; Dave's "en"
		// gives English ones.
		PlayFabAccount carl = Opponent("Carl"), dave = Opponent("Dave", "en");
		LoginGuest("Ann");
		var english = new BackendPlayer.CreateRandomMatchParameters(Lang.English, Mode.ClassicMultiplayer);
		// With nobody waiting, the request returns no match and puts Ann in the English queue;
		// GetMatches then reports her own queued entry.
		Null(Get<BackendMatch>((ok, err) => Me.CreateRandomMatch(english, m => ok(m), err)));
		Equal(Lang.English, Single(Me.RandomMatchesQueue).DictionaryLanguage);
		Null(Call(Me.GetMatches));
		Equal(Me.ID, Single(Me.RandomMatchesQueue).PlayerID);
		Empty(Me.Matches);

		// Carl's English classic request ("EN", "CL") pairs with Ann's queued one, which empties
		// her queue.
		As(carl, "createRandomMatch", "languageId", "EN", "gameModeId", "CL");
		BackendMatch match = Refresh();
		Empty(Me.RandomMatchesQueue);
		Equal("Carl", match.OtherPlayer.DisplayName);
		Equal(PlayFabTitle.Now.Date, Me.MatchesCurrentServerTime.Value.Date);

		// Dave waits in the Dutch select-letters queue: our request pairs at once and tells him.
		As(dave, "createRandomMatch", "languageId", "NL", "gameModeId", "SL");
		var dutch = new BackendPlayer.CreateRandomMatchParameters(Lang.Dutch, Mode.SelectLettersMultiplayer);
		BackendMatch paired = Get<BackendMatch>((ok, err) => Me.CreateRandomMatch(dutch, m => ok(m), err));
		Equal("Dave", paired.OtherPlayer.DisplayName);
		Equal(2, Me.Matches.Length);
		Equal(new[] { "New match | You have been matched with Ann." }, PushesTo(dave));

		// Forfeiting makes the match inactive and gives Carl the match win. Reactivating turns it
		// active again, and deleting removes it from the client and from the server's "matches"
		// data.
		Null(Call((ok, err) => match.ForfeitMatch(ok, err)));
		False(match.IsActive);
		Equal(1, match.OtherPlayer.MatchWins);
		Null(Call((ok, err) => match.ReactivateMatch(ok, err)));
		True(match.IsActive);
		Null(Call((ok, err) => match.DeleteMatch(ok, err)));
		Same(paired, Single(Me.Matches));
		DoesNotContain(match.ID, Account(Me).ReadOnlyData["matches"].Value);
		Equal(new[] { "Partij opgegeven | Ann heeft de partij opgegeven.", "Partij hervat | Ann heeft je partij hervat.",
			"Partij verwijderd | Ann heeft je partij verwijderd." }, PushesTo(carl));
	}

	[Fact]
	public void Blitz_Create_Start_EndWithScoreWordsAndPlayTime()
	{
		LoginGuest();
		var create = new BackendPlayer.CreateSingleplayerGameParameters { DictionaryLanguage = Lang.English, GameMode = Mode.BlitzSingleplayer };
		BackendSingleplayerGame game = Get<BackendSingleplayerGame>((ok, err) => Me.CreateSingleplayerGame(create, g => ok(g), err));
		Equal(Lang.English, game.DictionaryLanguage);
		var start = new BackendSingleplayerGame.StartGameParameters { Letters = new[] { "Q", "U" } };
		Null(Call((ok, err) => game.StartGame(start, ok, err)));
		Equal(new[] { "Q", "U" }, game.LettersArray);
		// A second StartGame on the same game is refused with
		// ServerErrorSingleplayerGameAlreadyStarted.
		Equal(BackendErrorCodes.ServerErrorSingleplayerGameAlreadyStarted, Call((ok, err) => game.StartGame(start, ok, err)).ErrorCode);

		game.Score = 57;
		game.PlayedWords = new[] { new BackendSingleplayerGame.WordData("QUIZ", 40), new BackendSingleplayerGame.WordData("QUIT", 17) };
		Null(Call((ok, err) => game.EndGame(new BackendSingleplayerGame.EndGameParameters(45), ok, err)));
		var stored = PlayFabTitle.SingleplayerGames[game.ID];
		// The server stores the game as JSON. words holds [word, score] pairs in the order played,
		// so index 1 is "QUIT"; experience grows by the score, 57.
		Equal("57", stored["score"].ToString());
		Equal("45", stored["playTime"].ToString());
		Equal("QUIT", ((JsonArray)((JsonArray)stored["words"])[1])[0]);
		Equal(57, Me.Stats.TotalExperience.Value);
		Equal(BackendErrorCodes.ServerErrorSingleplayerGameAlreadyCompleted,
			Call((ok, err) => game.EndGame(new BackendSingleplayerGame.EndGameParameters(45), ok, err)).ErrorCode);
	}

	[Fact]
	public void Friends_AddByEmailNameFacebook_Remove_ErrorCodes()
	{
		// All three opponents keep appLanguage "nl", which is what GetFriendWithID returns for Dan
		// below.
		PlayFabAccount bob = Opponent("Bob"), carl = Opponent("Carl"), dan = Opponent("Dan");
		bob.Email = "bob@letrz.test";
		dan.FacebookId = "3003";
		FacebookHost.Friends.Add(("3003", "Dan D."));
		LoginGuest();
		BackendPlayerFriends friends = Me.Friends;
		Null(Call((ok, err) => friends.AddFriendViaEmail("bob@letrz.test", ok, err)));
		Null(Call((ok, err) => friends.AddFriendViaDisplayName("Carl", ok, err)));
		var facebookFriend = (BackendFacebookUserData)Get<BackendUserData[]>((ok, err) => B.Facebook.GetBackendFriends(u => ok(u), err)).Single();
		Null(Call((ok, err) => friends.AddFriend(facebookFriend, ok, err)));
		// The three friends are added by email, by display name and through the Facebook friend
		// list.
		Equal(new[] { "Bob", "Carl", "Dan" }, friends.Friends.Select(f => f.DisplayName).OrderBy(n => n));
		Equal("nl", friends.GetFriendWithID(dan.PlayFabId).AppLanguage);

		Null(Call((ok, err) => friends.RemoveFriend(friends.GetFriendWithID(bob.PlayFabId), ok, err)));
		// The server's friend list keeps the order friends were added once Bob is removed, and a
		// reload returns the remaining two.
		Equal(new[] { carl.PlayFabId, dan.PlayFabId }, Account(Me).Friends);
		Null(Call((ok, err) => friends.GetFriends(ok, err)));
		Equal(2, friends.Friends.Length);

		// An unknown email answers AccountNotFound, a second add of Carl answers
		// UsersAlreadyFriends, and adding oneself by PlayFab id answers InvalidParams.
		Equal((int)PlayFabErrorCode.AccountNotFound, Call((ok, err) => friends.AddFriendViaEmail("nobody@letrz.test", ok, err)).ErrorCode);
		Equal((int)PlayFabErrorCode.UsersAlreadyFriends, Call((ok, err) => friends.AddFriendViaDisplayName("Carl", ok, err)).ErrorCode);
		Equal((int)PlayFabErrorCode.InvalidParams,
			Call((ok, err) => friends.AddFriend(BackendPlayerFriends.AddFriendType.PlayFabID, Me.ID, ok, err)).ErrorCode);
	}

	[Fact]
	public void BoostersSettingsAndCatalog_FromTitleData()
	{
		// Booster costs and match settings come from title data, keyed by two-letter booster
		// codes, e.g. "SM" maps to WordfieldBonus.
		PlayFabTitle.SetTitleData("Boosters", "{\"DW\":{\"cost\":45},\"DL\":{\"cost\":25},\"ET\":{\"cost\":15},\"FW\":{\"cost\":35},\"SM\":{\"cost\":5}}");
		PlayFabTitle.SetTitleData("MatchSettings", "{\"expireHours\":48,\"matchWinCoins\":70,\"roundWinCoins\":15}");
		LoginGuest();
		Equal(45, B.Boosters.GetBooster(BackendBoosterTypes.DoubleWordValue).Cost);
		Equal(25, B.Boosters.GetBooster("DL").Cost);
		Equal(BackendBoosterTypes.WordfieldBonus, B.Boosters.GetBooster("SM").BoosterType);
		Equal(48f, B.Settings.MultiplayerMatch.ROUND_EXPIRE_HOURS);
		Equal(70, B.Settings.MultiplayerMatch.MATCH_WIN_COINS);
		// FACEBOOK_LINK_COIN_REWARDS is not in the title data, so its default of 100 is read.
		Equal(100, B.Settings.Player.FACEBOOK_LINK_COIN_REWARDS);

		True(B.Store.IsLoaded);
		// The store lists the catalog's items in catalog order.
		Equal(PlayFabTitle.Catalog.Select(i => i.ItemId), B.Store.Items.Select(i => i.ID));
		Equal(600, B.Store.GetItem("l2_inapp_coins_medium").CoinsToReceive);
	}

	[Fact]
	public void AutoLogin_RemembersEachSavedLogin_FallsBack_AndGivesUpOnTakenCustomIds()
	{
		// A guest logged in with a generated custom id is found again at the next start.
		Null(Call((ok, err) => B.LoginAnonymous(null, true, ok, err)));
		string guest = Me.ID;
		Restart();
		Null(Call(B.Login));
		Equal(guest, Me.ID);

		// After a log out, an account registered by email only is the one the next start logs into, with no password kept:
		// the email login linked this device's custom id to it.
		Null(Call(B.Logout));
		Null(Call((ok, err) => B.RegisterWithEmailAddress("eve@letrz.test", "secret3", ok, err)));
		string eve = Me.ID;
		DoesNotContain("secret3", PlayerPrefs.GetString("EmailAddress_autoLoginCredentials"));
		// Registering by email links this device's current custom id to the new account, so the
		// next start logs into it and there are still only two accounts.
		Equal(Account(Me).CustomId, PlayerPrefs.GetString("Anonymous_autoLoginCredentials"));
		Restart();
		Null(Call(B.Login));
		Equal(eve, Me.ID);
		Equal(2, PlayFabTitle.Accounts.Count);

		// A saved Facebook login that no longer works falls back to the device's login of that account.
		Null(Call((ok, err) => B.Facebook.Login(r => Me.LinkFacebookAccount(r, false, ok, err), err)));
		// Clearing the Facebook id on the server makes the saved Facebook login fail; Login then
		// falls back to the custom id of the same account.
		Account(Me).FacebookId = null;
		Restart();
		Null(Call(B.Login));
		Equal(LoginTypes.Anonymous, Me.LoginType);
		Equal(eve, Me.ID);

		// A new guest account is not made on a custom id that is taken: three tries, then an error.
		B.CustomIDHandler += () => PlayFabTitle.FindAccount(guest).CustomId;
		Equal((int)Errors.LoginAnonymousFailed, Call(B.LoginAnonymousForceCreateAccount).ErrorCode);
		Equal(2, PlayFabTitle.Accounts.Count);
	}

	[Fact]
	public void Turns_BoostersNeedCoins_RestartedTurnEndsAtZero_SelectLettersTakesTurns_TieHasNoWinner()
	{
		PlayFabAccount bob = Opponent("Bob", "en");
		LoginGuest();
		// In select-letters mode only the player who starts has a turn at first.
		var create = new BackendPlayer.CreateMatchParameters(bob.PlayFabId) { DictionaryLanguage = Lang.English, GameMode = Mode.SelectLettersMultiplayer };
		BackendMatch match = Get<BackendMatch>((ok, err) => Me.CreateMatch(create, m => ok(m), err));
		True(match.MyTurn);
		False(match.OthersTurn);

		// The five boosters cost more than the 100 coins: nothing is paid, the turn does not start.
		var start = new BackendMatch.StartTurnParameters(new[] { "A", "B" }) { Boosters = (BackendBoosterTypes[])Enum.GetValues(typeof(BackendBoosterTypes)) };
		Equal((int)Errors.CantBuyBoosters, Start(match, start).ErrorCode);
		Equal(100, Account(Me).Coins);

		// A turn started again (the game was left mid-turn) ends at 0, and the opponent is told.
		start.Boosters = null;
		// Starting a turn that is already running answers TurnAlreadyStarted and closes the turn
		// at score 0: an end time is set, the turn passes to Bob, and Bob gets a push for a score
		// of 0.
		Null(Start(match, start));
		Equal((int)Errors.TurnAlreadyStarted, Start(match, start).ErrorCode);
		Equal("Your turn | Your opponent scored 0. Your turn!", PushesTo(bob).Last());
		Equal(0, match.MyPlayerCurrentRoundData.Score);
		NotNull(match.MyPlayerCurrentRoundData.EndDateTime);
		False(match.MyTurn);
		True(match.OthersTurn);
		Equal((int)Errors.NotPlayersTurn, Start(match, start).ErrorCode);

		// Bob plays on the same letters and scores 0 too: a tie, nobody wins the round.
		TheyPlay(bob, match, 0);
		match = Refresh();
		// Bob's round data shows Ann's letters "AB" even though TheyPlay sends "XY". Both scores
		// are 0, so the round is a tie, nobody gets a round win, and no coins are paid (still
		// 100).
		Equal("AB", match.PreviousRound.GetDataOfPlayer(bob.PlayFabId).Letters);
		True(match.PreviousRound.CheckForTie());
		All(match.Players, p => Equal(0, p.RoundWins));
		True(match.CheckIfPlayerShouldSeeRoundResults(match.MyPlayer));
		Equal(100, Me.Coins.Value);

		// A match that ends with as many round wins each has no winner either.
		var tiedMatch = new BackendMatchResults { Results = new[] { new BackendMatchPlayerResults(Me.ID, 1), new BackendMatchPlayerResults(bob.PlayFabId, 1) } };
		False(tiedMatch.CheckIfPlayerWon(Me.ID));
		False(tiedMatch.CheckIfPlayerWon(bob.PlayFabId));
	}
}
