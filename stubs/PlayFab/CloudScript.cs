// Stand-in for the title's CloudScript (the game server's own functions, run by PlayFab's ExecuteCloudScript; not rebuilt):
// the plainest handler for each function the client calls, computed from the request and the title's stored state and
// answering in the JSON shapes the client parses. Errors come back in the function result as
// {"Error":{"Error":name,"Message":...}} (names of the game's BackendError.CustomErrors); failures of the kind PlayFab's
// own API reports (unknown player…) come back in the result's Error with a PlayFabErrorCode name.
//
// Match rules (shared group data "match", the client's compact JSON): players sorted by id; "r" round wins take the match.
// Classic ("CL"): both players play each round, each with their own letters. Select letters ("SL"): turn based ("pt"),
// the round's second player gets the first one's letters, and the player who ends a round picks the next one.
// startTurn pays the boosters (title data "Boosters"); a turn started and never submitted ends with score 0 at the next
// startTurn (error TurnAlreadyStarted). A round is over when both submitted: the higher score wins it (a tie: no one)
// and "roundWinCoins"; the first to "r" round wins gets "matchWinCoins" and a match win, and a new match starts in the
// same group. A player kept waiting longer than "expireHours" may start: the idle turn ends with score 0. Submitted
// scores are experience (statistics, levels from title data "PlayerLevels").
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace PlayFab
{
	internal static class PlayFabCloudScript
	{
		class ScriptError : Exception
		{
			public readonly string Name;
			public ScriptError(string name, string message = null) : base(message ?? name) { Name = name; }
		}

		static readonly Dictionary<string, Func<PlayFabAccount, JsonObject, JsonObject>> functions = new Dictionary<string, Func<PlayFabAccount, JsonObject, JsonObject>>
		{
			{ "checkAppVersion", CheckAppVersion },
			{ "startTurn", StartTurn },
			{ "submitTurn", SubmitTurn },
			{ "forfeitMatch", ForfeitMatch },
			{ "deleteMatch", DeleteMatch },
			{ "reactivateMatch", ReactivateMatch },
			{ "collectLinkedFacebookRewards", (me, a) => CollectLinkedRewards(me, "Facebook", me.FacebookId != null, "linkedFacebook") },
			{ "collectLinkedEmailRewards", (me, a) => CollectLinkedRewards(me, "Email", me.Email != null, "linkedEmail") },
			{ "claimLetrz1Inventory", ClaimLetrz1Inventory },
			{ "createRandomMatch", CreateRandomMatch },
			{ "createMatch", CreateMatch },
			{ "createSingleplayerGame", CreateSingleplayerGame },
			{ "startSingleplayerGame", StartSingleplayerGame },
			{ "endSingleplayerGame", EndSingleplayerGame },
			{ "sendPushNotification", SendPushNotification },
		};

		internal static ExecuteCloudScriptResult Execute(PlayFabAccount me, string functionName, object parameter)
		{
			// Only FunctionName, Logs and then FunctionResult or Error are filled in. The timing,
			// revision and request counts that PlayFab's ExecuteCloudScript reports stay at their
			// defaults here.
			var res = new ExecuteCloudScriptResult { FunctionName = functionName, Logs = new List<LogStatement>() };
			Func<PlayFabAccount, JsonObject, JsonObject> function;
			if (functionName == null || !functions.TryGetValue(functionName, out function))
			{
				res.Error = new ScriptExecutionError { Error = "CloudScriptNotFound", Message = "No function named " + functionName + " was found to execute" };
				return res;
			}
			try
			{
				if (me == null) throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
				var args = parameter == null ? new JsonObject() : (JsonObject)Parse(PlayFabSimpleJson.SerializeObject(parameter));
				res.FunctionResult = Parse(function(me, args).ToString());
			}
			catch (ScriptError e) { res.FunctionResult = Obj("Error", Obj("Error", e.Name, "Message", e.Message)); }
			catch (PlayFabException e) { res.Error = new ScriptExecutionError { Error = e.Code.ToString(), Message = e.Message }; }
			catch (Exception e) { res.Error = new ScriptExecutionError { Error = "JavascriptException", Message = e.Message, StackTrace = e.StackTrace }; }
			return res;
		}

		// JSON and settings helpers

		static JsonObject Obj(params object[] keysAndValues)
		{
			var obj = new JsonObject();
			for (int i = 0; i < keysAndValues.Length; i += 2) obj[(string)keysAndValues[i]] = keysAndValues[i + 1];
			return obj;
		}

		static object Parse(string json) => PlayFabSimpleJson.DeserializeObject(json);
		static string S(JsonObject obj, string key) { object v; return obj.TryGetValue(key, out v) && v != null ? v.ToString() : null; }
		static int I(object value) => value == null ? 0 : Convert.ToInt32(value);
		static JsonObject O(object value) => (JsonObject)value;
		static JsonArray A(object value) => (JsonArray)value;
		static long NowMs => (long)(PlayFabTitle.Now - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
		static string Title(string key, string fallback) { string v; return PlayFabTitle.TitleData.TryGetValue(key, out v) ? v : fallback; }
		static JsonObject Setting(string key) => O(Parse(Title(key, "{}")));
		static double Setting(string key, string field, double fallback = 0) { object v; return Setting(key).TryGetValue(field, out v) ? Convert.ToDouble(v) : fallback; }

		static string Letters(JsonObject args)
		{
			string letters = (S(args, "letters") ?? "").ToUpperInvariant();
			if (letters.Length != 2 || !letters.All(char.IsLetter)) throw new ScriptError("InvalidLetterCombo");
			return letters;
		}

		static string Language(JsonObject args, string key)
		{
			string language = (S(args, key) ?? "").ToUpperInvariant();
			if (language != "NL" && language != "EN") throw new ScriptError("InvalidLanguage");
			return language;
		}

		static string GameMode(JsonObject args, string key, bool multiplayer)
		{
			string mode = (S(args, key) ?? "").ToUpperInvariant();
			if (mode != "CL" && mode != "SL" && mode != "BL") throw new ScriptError("InvalidGameMode");
			if ((mode == "BL") == multiplayer) throw new ScriptError(multiplayer ? "GameModeNotMultiplayer" : "GameModeNotSingleplayer");
			return mode;
		}

		// Players: read-only data flags, match list, statistics

		static bool Flag(PlayFabAccount p, string key) { UserDataRecord r; return p.ReadOnlyData.TryGetValue(key, out r) && (r.Value == "1" || r.Value.ToLower() == "true"); }

		static List<string> MatchList(PlayFabAccount p)
		{
			UserDataRecord r;
			return p.ReadOnlyData.TryGetValue("matches", out r) ? A(Parse(r.Value)).Select(id => id.ToString()).ToList() : new List<string>();
		}

		static void ListMatch(PlayFabAccount p, string id, bool listed)
		{
			var list = MatchList(p);
			if (list.Contains(id) == listed) return;
			if (listed) list.Add(id); else list.Remove(id);
			PlayFabTitle.SetReadOnly(p, "matches", PlayFabSimpleJson.SerializeObject(list));
		}

		static int Stat(PlayFabAccount p, string name) { int v; return p.Statistics.TryGetValue(name, out v) ? v : 0; }

		static JsonObject Stats(PlayFabAccount p) => Obj("level", Stat(p, "playerlevel"), "experience", Stat(p, "playerexperience"), "totalExperience", Stat(p, "playertotalexperience"));

		static void AddExperience(PlayFabAccount p, int experience)
		{
			if (experience <= 0) return;
			var levels = A(Parse(Title("PlayerLevels", "[]")));
			int level = Stat(p, "playerlevel"), exp = Stat(p, "playerexperience") + experience;
			while (level < levels.Count && exp >= I(levels[level])) exp -= I(levels[level++]);
			p.Statistics["playerlevel"] = level;
			p.Statistics["playerexperience"] = exp;
			p.Statistics["playertotalexperience"] = Stat(p, "playertotalexperience") + experience;
		}

		// Matches

		class Match
		{
			public string Id;
			public JsonObject Data;
			public List<string> Ids;
			public int MyIndex;
			public DateTime Updated;
			public JsonObject Turn(int i) => O(A(Data["cr"])[i]);
			public JsonObject Player(int i) => O(O(Data["ps"])[Ids[i]]);
			public bool TurnBased => S(Data, "t") == "SL";
			public bool Active => Convert.ToBoolean(Data["a"]);
			public bool HasTurn(int i) => TurnBased ? I(Data["pt"]) == i : !Turn(i).ContainsKey("ed");
			public bool Expired => (PlayFabTitle.Now - Updated).TotalHours > Setting("MatchSettings", "expireHours", 72);
		}

		static Match Read(string id)
		{
			Dictionary<string, SharedGroupDataRecord> group;
			SharedGroupDataRecord record;
			if (id == null || !PlayFabTitle.SharedGroups.TryGetValue(id, out group) || !group.TryGetValue("match", out record)) return null;
			var match = new Match { Id = id, Data = O(Parse(record.Value)), Updated = record.LastUpdated };
			match.Ids = O(match.Data["ps"]).Keys.ToList();
			match.Ids.Sort();
			return match;
		}

		static Match Load(PlayFabAccount me, JsonObject args)
		{
			var match = Read(S(args, "groupId"));
			if (match == null) throw new ScriptError("MatchNotFound");
			match.MyIndex = match.Ids.IndexOf(me.PlayFabId);
			if (match.MyIndex < 0) throw new ScriptError("PlayerNotPartOfMatch");
			return match;
		}

		static void Save(Match match, PlayFabAccount by)
			=> PlayFabTitle.SharedGroups[match.Id]["match"] = new SharedGroupDataRecord { Value = match.Data.ToString(), LastUpdated = PlayFabTitle.Now, LastUpdatedBy = by.PlayFabId };

		static JsonArray NewRound() => new JsonArray { new JsonObject(), new JsonObject() };

		static void Pay(string playFabId, double coins) { var p = PlayFabTitle.FindAccount(playFabId); if (p != null) p.Coins += (int)coins; }

		static JsonObject NewMatch(PlayFabAccount me, PlayFabAccount other, string mode, string language, string creation)
		{
			var ids = new List<string> { me.PlayFabId, other.PlayFabId };
			ids.Sort();
			var players = new JsonObject();
			foreach (var id in ids) players[id] = Obj("m", 0, "r", 0, "rw", 0, "mw", 0);
			string groupId = ids[0] + "_" + ids[1] + "_" + mode; // named as BackendMatchViewer finds it: both players' ids, the game mode
			if (PlayFabTitle.SharedGroups.ContainsKey(groupId)) groupId += "_" + language + "_" + PlayFabTitle.NextNumber();
			var match = new Match
			{
				Id = groupId, Ids = ids,
				Data = Obj("a", true, "r", (int)Setting("MatchSettings", "firstToRounds", 3), "t", mode, "m", creation, "l", language,
					"pt", ids.IndexOf(me.PlayFabId), "ps", players, "cr", NewRound())
			};
			PlayFabTitle.SharedGroups[match.Id] = new Dictionary<string, SharedGroupDataRecord>();
			Save(match, me);
			ListMatch(me, match.Id, true);
			ListMatch(other, match.Id, true);
			return Obj("matchId", match.Id, "match", match.Data);
		}

		/// <summary>Ends player i's turn with a score; returns whether the round is over, and whether the match is.</summary>
		static bool EndTurn(Match match, int i, int score, JsonArray words, out bool matchOver)
		{
			var turn = match.Turn(i);
			turn["s"] = score; turn["w"] = words; turn["ed"] = NowMs;
			match.Player(i)["r"] = I(match.Player(i)["r"]) + 1;
			matchOver = false;
			if (!match.Turn(1 - i).ContainsKey("ed"))
			{
				if (match.TurnBased) match.Data["pt"] = 1 - i;
				return false;
			}
			int score0 = I(match.Turn(0)["s"]), score1 = I(match.Turn(1)["s"]);
			if (score0 != score1)
			{
				int winner = score0 > score1 ? 0 : 1;
				match.Player(winner)["rw"] = I(match.Player(winner)["rw"]) + 1;
				Pay(match.Ids[winner], Setting("MatchSettings", "roundWinCoins"));
			}
			match.Data["pr"] = match.Data["cr"];
			match.Data["cr"] = NewRound();
			for (int p = 0; p < 2 && !matchOver; p++)
			{
				if (I(match.Player(p)["rw"]) >= I(match.Data["r"]))
				{
					EndMatch(match, p);
					matchOver = true;
				}
			}
			return true;
		}

		static void EndMatch(Match match, int winner)
		{
			match.Player(winner)["mw"] = I(match.Player(winner)["mw"]) + 1;
			Pay(match.Ids[winner], Setting("MatchSettings", "matchWinCoins"));
			match.Data["pm"] = new JsonArray { Obj("rw", I(match.Player(0)["rw"])), Obj("rw", I(match.Player(1)["rw"])) };
			for (int p = 0; p < 2; p++)
			{
				var player = match.Player(p);
				player["rw"] = 0; player["r"] = 0; player["m"] = I(player["m"]) + 1;
			}
		}

		static JsonObject StartTurn(PlayFabAccount me, JsonObject args)
		{
			var match = Load(me, args);
			if (!match.Active) throw new ScriptError("MatchIsInactive");
			bool matchOver, roundOver;
			var mine = match.Turn(match.MyIndex);
			if (mine.ContainsKey("sd") && !mine.ContainsKey("ed"))
			{
				roundOver = EndTurn(match, match.MyIndex, 0, new JsonArray(), out matchOver);
				Save(match, me);
				var result = Obj("match", match.Data, "coins", me.Coins, "playerStats", Stats(me), "roundOver", roundOver, "matchOver", matchOver);
				result["Error"] = Obj("Error", "TurnAlreadyStarted", "Message", "The turn was already started; it has ended with score 0");
				return result;
			}
			if (!match.HasTurn(match.MyIndex) && match.Expired)
			{
				EndTurn(match, 1 - match.MyIndex, 0, new JsonArray(), out matchOver);
				if (match.TurnBased) match.Data["pt"] = match.MyIndex;
			}
			if (!match.HasTurn(match.MyIndex)) throw new ScriptError("NotPlayersTurn");

			string letters = Letters(args);
			var other = match.Turn(1 - match.MyIndex);
			if (match.TurnBased && other.ContainsKey("ed")) letters = S(other, "l");

			var boosters = A(Parse(S(args, "boosters") ?? "[]"));
			var prices = Setting("Boosters");
			int cost = 0;
			foreach (var booster in boosters)
			{
				object price;
				if (booster == null || !prices.TryGetValue(booster.ToString(), out price)) throw new ScriptError("CantBuyBoosters", "Unknown booster " + booster);
				cost += I(O(price)["cost"]);
			}
			if (cost > me.Coins) throw new ScriptError("CantBuyBoosters", "Not enough coins for the boosters");
			me.Coins -= cost;

			mine = match.Turn(match.MyIndex);
			mine["l"] = letters; mine["sd"] = NowMs; mine["b"] = boosters;
			Save(match, me);
			return Obj("match", match.Data, "coins", me.Coins, "playerStats", Stats(me));
		}

		static JsonObject SubmitTurn(PlayFabAccount me, JsonObject args)
		{
			var match = Load(me, args);
			if (!match.Active) throw new ScriptError("MatchIsInactive");
			var mine = match.Turn(match.MyIndex);
			if (!mine.ContainsKey("sd")) throw new ScriptError("TurnNotStarted");
			if (mine.ContainsKey("ed")) throw new ScriptError("TurnAlreadySubmit");
			int score = int.Parse(S(args, "score") ?? "0");
			bool matchOver, roundOver = EndTurn(match, match.MyIndex, score, A(Parse(S(args, "words") ?? "[]")), out matchOver);
			AddExperience(me, score);
			Save(match, me);
			return Obj("coins", me.Coins, "playerStats", Stats(me), "match", match.Data, "roundOver", roundOver, "matchOver", matchOver);
		}

		static JsonObject ForfeitMatch(PlayFabAccount me, JsonObject args)
		{
			var match = Load(me, args);
			if (!match.Active) throw new ScriptError("MatchAlreadyInactive");
			// the forfeiter's turn ends as an unplayed one (score 0) and the round is theirs lost; the match goes to the other
			var mine = match.Turn(match.MyIndex);
			mine["s"] = 0; mine["w"] = new JsonArray(); mine["ed"] = NowMs;
			match.Player(1 - match.MyIndex)["rw"] = I(match.Player(1 - match.MyIndex)["rw"]) + 1;
			match.Data["pr"] = match.Data["cr"];
			EndMatch(match, 1 - match.MyIndex);
			match.Data["cr"] = NewRound();
			match.Data["a"] = false;
			Save(match, me);
			return Obj("match", match.Data, "playerStats", Stats(me));
		}

		static JsonObject DeleteMatch(PlayFabAccount me, JsonObject args)
		{
			var match = Load(me, args);
			ListMatch(me, match.Id, false);
			if (match.Active)
			{
				match.Data["a"] = false;
				Save(match, me);
			}
			if (!match.Ids.Select(PlayFabTitle.FindAccount).Any(p => p != null && MatchList(p).Contains(match.Id)))
				PlayFabTitle.SharedGroups.Remove(match.Id);
			return new JsonObject();
		}

		static JsonObject ReactivateMatch(PlayFabAccount me, JsonObject args)
		{
			var match = Load(me, args);
			if (match.Active) throw new ScriptError("MatchNotInactive");
			match.Data["a"] = true;
			foreach (var p in match.Ids.Select(PlayFabTitle.FindAccount).Where(p => p != null)) ListMatch(p, match.Id, true);
			Save(match, me);
			return Obj("match", match.Data, "playerStats", Stats(me));
		}

		static JsonObject CreateRandomMatch(PlayFabAccount me, JsonObject args)
		{
			string language = Language(args, "languageId"), mode = GameMode(args, "gameModeId", true);
			string key = "RandomMatchQueue_" + language + "_" + mode;
			var queue = A(Parse(Title(key, "[]")));
			if (queue.Any(entry => S(O(entry), "playerId") == me.PlayFabId)) throw new ScriptError("PlayerAlreadyInQueue");
			var first = queue.FirstOrDefault(entry => PlayFabTitle.FindAccount(S(O(entry), "playerId")) != null);
			if (first == null) queue.Add(Obj("playerId", me.PlayFabId, "queuedDate", NowMs));
			else queue.Remove(first);
			PlayFabTitle.TitleData[key] = queue.ToString();
			return first == null ? new JsonObject() : NewMatch(me, PlayFabTitle.FindAccount(S(O(first), "playerId")), mode, language, "RND");
		}

		static JsonObject CreateMatch(PlayFabAccount me, JsonObject args)
		{
			var other = PlayFabTitle.FindAccount(S(args, "otherId"));
			if (other == null) throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
			if (other == me) throw new PlayFabException(PlayFabErrorCode.InvalidParams, "A player cannot play against themselves");
			string language = Language(args, "matchLanguageId"), mode = GameMode(args, "gameModeId", true);
			foreach (var match in MatchList(me).Select(Read).Where(m => m != null))
				if (match.Active && match.Ids.Contains(other.PlayFabId) && S(match.Data, "t") == mode && S(match.Data, "l") == language)
					throw new ScriptError("MatchAlreadyPresent");
			return NewMatch(me, other, mode, language, S(args, "matchCreationId") ?? "?");
		}

		// Singleplayer games (kept in PlayFabTitle.SingleplayerGames; "playerId" and "started" are kept beside the client's keys)

		static JsonObject Game(PlayFabAccount me, JsonObject args)
		{
			JsonObject game;
			if (!PlayFabTitle.SingleplayerGames.TryGetValue(S(args, "gameId") ?? "", out game) || S(game, "playerId") != me.PlayFabId)
				throw new ScriptError("SingleplayerGameNotFound");
			if (S(game, "ended") != null) throw new ScriptError("SingleplayerGameAlreadyEnded");
			return game;
		}

		static JsonObject CreateSingleplayerGame(PlayFabAccount me, JsonObject args)
		{
			string mode = GameMode(args, "gameModeId", false), language = Language(args, "languageId");
			var game = Obj("id", "game-" + PlayFabTitle.NextNumber(), "playerId", me.PlayFabId, "gameMode", mode, "language", language, "letters", "",
				"score", 0, "words", new JsonArray(), "playTime", 0, "created", NowMs, "started", null, "ended", null);
			PlayFabTitle.SingleplayerGames[S(game, "id")] = game;
			return Obj("game", game);
		}

		static JsonObject StartSingleplayerGame(PlayFabAccount me, JsonObject args)
		{
			var game = Game(me, args);
			if (S(game, "started") != null) throw new ScriptError("SingleplayerGameAlreadyStarted");
			game["letters"] = Letters(args);
			game["started"] = NowMs;
			return Obj("game", game);
		}

		static JsonObject EndSingleplayerGame(PlayFabAccount me, JsonObject args)
		{
			var game = Game(me, args);
			int score = int.Parse(S(args, "score") ?? "0");
			game["score"] = score;
			game["words"] = A(Parse(S(args, "words") ?? "[]"));
			game["playTime"] = int.Parse(S(args, "playTime") ?? "0");
			game["ended"] = NowMs;
			AddExperience(me, score);
			return Obj("game", game, "playerStats", Stats(me));
		}

		// Account functions

		static JsonObject CheckAppVersion(PlayFabAccount me, JsonObject args)
		{
			Version minimum, version;
			bool allowed = !Version.TryParse(Title("MinAppVersion", ""), out minimum) || Version.TryParse(S(args, "appVersion") ?? "", out version) && version >= minimum;
			return Obj("allowed", allowed);
		}

		static JsonObject CollectLinkedRewards(PlayFabAccount me, string kind, bool linked, string rewardKey)
		{
			if (!linked) throw new PlayFabException(PlayFabErrorCode.AccountNotLinked, "No " + kind + " account is linked to this player");
			string flag = "linked" + kind + "RewardsCollected";
			if (!Flag(me, flag))
			{
				me.Coins += (int)Setting("CoinRewards", rewardKey);
				PlayFabTitle.SetReadOnly(me, flag, "1");
			}
			return Obj("coins", me.Coins);
		}

		static JsonObject ClaimLetrz1Inventory(PlayFabAccount me, JsonObject args)
		{
			string facebookId = S(args, "facebookId"), email = S(args, "email");
			bool byFacebook = !string.IsNullOrEmpty(facebookId);
			if (byFacebook == !string.IsNullOrEmpty(email)) throw new ScriptError("ClaimLetrz1InventoryInvalidParams");
			if (byFacebook ? facebookId != me.FacebookId : !string.Equals(email, me.Email, StringComparison.OrdinalIgnoreCase))
				throw new ScriptError("ClaimLetrz1InventoryInvalidParams", "Not linked to this player");
			string flag = byFacebook ? "inventoryLetrz1ClaimedFacebook" : "inventoryLetrz1ClaimedEmail";
			Letrz1Inventory inventory;
			PlayFabTitle.Letrz1Inventories.TryGetValue(byFacebook ? "facebook:" + facebookId : "email:" + email, out inventory);
			if (Flag(me, flag) || inventory != null && inventory.Claimed) throw new ScriptError("ClaimLetrz1InventoryAlreadyClaimed");
			if (inventory == null) throw new ScriptError("ClaimLetrz1InventoryNothingToClaim");
			inventory.Claimed = true;
			me.Coins += inventory.Coins;
			var removeAds = PlayFabTitle.Catalog.Find(i => i.ItemId == "l2_inapp_removeads");
			if (inventory.Premium && removeAds != null && !me.Inventory.Any(i => i.ItemId == removeAds.ItemId)) PlayFabTitle.Grant(me, removeAds);
			PlayFabTitle.SetReadOnly(me, flag, "1");
			return Obj("coins", me.Coins, "premium", me.Inventory.Any(i => i.ItemId == "l2_inapp_removeads") ? "1" : "0");
		}

		static JsonObject SendPushNotification(PlayFabAccount me, JsonObject args)
		{
			var recipient = PlayFabTitle.FindAccount(S(args, "recipientId"));
			if (recipient == null) throw new PlayFabException(PlayFabErrorCode.AccountNotFound, "User not found");
			PlayFabTitle.SentPushNotifications.Add(new PlayFabPushNotification
			{
				RecipientId = recipient.PlayFabId, Title = S(args, "title"), Body = S(args, "body"), CustomData = S(args, "customData")
			});
			return new JsonObject();
		}
	}
}
