// Stand-in for a PlayFab title (the game's server; PlayFab is not rebuilt): ONE in-memory title holding accounts (custom id,
// email+password, username, Facebook and Google ids, display name), their user data, read-only data, statistics, "CN"
// coins, inventory and friends, the title data and catalog (PlayFab/TitleData.json and PlayFab/Catalog.json beside the
// program), shared groups, singleplayer games and the push notifications CloudScript sent.
//
// Host API (for tests and hosts):
//   PlayFabTitle.Reset()                         empties the title, logs the client out, drops pending answers, reloads the config
//   PlayFabTitle.Accounts, FindAccount(playFabId), FindAccountByEmail(email), FindAccountByCustomId(customId)
//   PlayFabTitle.CreateAccount(customId)         a new account (starting coins from Catalog.json), e.g. an opponent
//   PlayFabTitle.GetCoins(playFabId)             the account's "CN" balance (PlayFabAccount.Coins may also be set)
//   PlayFabTitle.Session                         the account the client is logged in as (null before a login)
//   PlayFabTitle.TitleData / SetTitleData(key, value), Catalog, SharedGroups, SingleplayerGames
//   PlayFabTitle.SentPushNotifications           what CloudScript "sendPushNotification" sent
//   PlayFabTitle.Letrz1Inventories               Letrz 1 inventories "claimLetrz1Inventory" can claim, keyed "facebook:<id>" / "email:<address>"
//   PlayFabTitle.Now                             the server clock: a fixed start + frame time
//   PlayFabTitle.ExecuteCloudScriptAs(playFabId, functionName, args)  runs a CloudScript function at once as that player
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace PlayFab
{
	public class PlayFabAccount
	{
		public string PlayFabId, CustomId, Email, Password, Username, FacebookId, GoogleId, DisplayName, PushToken;
		public DateTime Created;
		public int Coins;
		public Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
		public Dictionary<string, UserDataRecord> ReadOnlyData = new Dictionary<string, UserDataRecord>();
		public Dictionary<string, int> Statistics = new Dictionary<string, int>();
		public List<ItemInstance> Inventory = new List<ItemInstance>();
		public List<string> Friends = new List<string>();
	}

	public class PlayFabPushNotification { public string RecipientId, Title, Body, CustomData; }

	public class Letrz1Inventory { public int Coins; public bool Premium, Claimed; }

	public static class PlayFabTitle
	{
		public static readonly List<PlayFabAccount> Accounts = new List<PlayFabAccount>();
		public static readonly Dictionary<string, string> TitleData = new Dictionary<string, string>();
		public static List<CatalogItem> Catalog = new List<CatalogItem>();
		public static readonly Dictionary<string, Dictionary<string, SharedGroupDataRecord>> SharedGroups = new Dictionary<string, Dictionary<string, SharedGroupDataRecord>>();
		public static readonly Dictionary<string, JsonObject> SingleplayerGames = new Dictionary<string, JsonObject>();
		public static readonly List<PlayFabPushNotification> SentPushNotifications = new List<PlayFabPushNotification>();
		public static readonly Dictionary<string, Letrz1Inventory> Letrz1Inventories = new Dictionary<string, Letrz1Inventory>();
		public static PlayFabAccount Session { get; internal set; }

		static readonly DateTime clockStart = new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		static DateTime lastNow;
		static int counter, startingCoins;

		static PlayFabTitle() { Reset(); }

		public static void Reset()
		{
			Accounts.Clear(); TitleData.Clear(); Catalog = new List<CatalogItem>(); startingCoins = 0;
			SharedGroups.Clear(); SingleplayerGames.Clear(); SentPushNotifications.Clear(); Letrz1Inventories.Clear();
			Session = null; lastNow = clockStart; counter = 0;
			PlayFabAnswers.Clear();

			string titleData = ConfigPath("TitleData.json"), catalog = ConfigPath("Catalog.json");
			if (File.Exists(titleData))
				foreach (var property in JObject.Parse(File.ReadAllText(titleData)).Properties())
					TitleData[property.Name] = property.Value.Type == JTokenType.String ? (string)property.Value : property.Value.ToString(Formatting.None);
			if (File.Exists(catalog))
			{
				var json = JObject.Parse(File.ReadAllText(catalog));
				startingCoins = (int?)json["StartingCoins"] ?? 0;
				Catalog = json["Catalog"]?.ToObject<List<CatalogItem>>() ?? Catalog;
			}
		}

		static string ConfigPath(string file) => Path.Combine(AppContext.BaseDirectory, "PlayFab", file);

		/// <summary>Server time: never the wall clock, it moves with the frame loop, never backwards.</summary>
		public static DateTime Now
		{
			get
			{
				var now = clockStart + TimeSpan.FromSeconds(UnityEngine.Time.realtimeSinceStartup);
				return lastNow = now > lastNow ? now : lastNow;
			}
		}

		public static PlayFabAccount FindAccount(string playFabId) => playFabId == null ? null : Accounts.Find(a => a.PlayFabId == playFabId);
		public static PlayFabAccount FindAccountByEmail(string email) => email == null ? null : Accounts.Find(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
		public static PlayFabAccount FindAccountByCustomId(string customId) => customId == null ? null : Accounts.Find(a => a.CustomId == customId);
		public static int GetCoins(string playFabId) => FindAccount(playFabId).Coins;
		public static void SetTitleData(string key, string value) { if (value == null) TitleData.Remove(key); else TitleData[key] = value; }

		public static PlayFabAccount CreateAccount(string customId = null)
		{
			var account = new PlayFabAccount { PlayFabId = (0x4C45545200000000L + NextNumber()).ToString("X16"), CustomId = customId, Created = Now, Coins = startingCoins };
			Accounts.Add(account);
			return account;
		}

		public static ExecuteCloudScriptResult ExecuteCloudScriptAs(string playFabId, string functionName, Dictionary<string, string> args)
			=> PlayFabCloudScript.Execute(FindAccount(playFabId), functionName, args);

		internal static int NextNumber() => ++counter;

		internal static void SetReadOnly(PlayFabAccount account, string key, string value)
			=> account.ReadOnlyData[key] = new UserDataRecord { Value = value, LastUpdated = Now, Permission = UserDataPermission.Public };

		/// <summary>Grants a catalog item: its bundled coins, and the item itself unless it only bundles coins.</summary>
		internal static void Grant(PlayFabAccount account, CatalogItem item)
		{
			uint coins = 0;
			if (item.Bundle?.BundledVirtualCurrencies != null && item.Bundle.BundledVirtualCurrencies.TryGetValue("CN", out coins))
				account.Coins += (int)coins;
			else
				account.Inventory.Add(new ItemInstance { ItemId = item.ItemId, ItemInstanceId = NextNumber().ToString("X16"), DisplayName = item.DisplayName, PurchaseDate = Now });
		}

		internal static GetPlayerCombinedInfoResultPayload Payload(PlayFabAccount p, GetPlayerCombinedInfoRequestParams q, bool self)
		{
			return new GetPlayerCombinedInfoResultPayload
			{
				AccountInfo = q.GetUserAccountInfo ? AccountInfo(p, self) : null,
				UserData = q.GetUserData ? Records(p.Data, self) : null,
				UserReadOnlyData = q.GetUserReadOnlyData ? Records(p.ReadOnlyData, self) : null,
				UserVirtualCurrency = q.GetUserVirtualCurrency ? new Dictionary<string, int> { { "CN", p.Coins } } : null,
				TitleData = q.GetTitleData ? new Dictionary<string, string>(TitleData) : null,
				UserInventory = q.GetUserInventory ? Inventory(p) : null,
				PlayerStatistics = q.GetPlayerStatistics ? p.Statistics.Select(s => new StatisticValue { StatisticName = s.Key, Value = s.Value }).ToList() : null
			};
		}

		static UserAccountInfo AccountInfo(PlayFabAccount p, bool self) => new UserAccountInfo
		{
			PlayFabId = p.PlayFabId, Username = p.Username, Created = p.Created,
			TitleInfo = new UserTitleInfo { DisplayName = p.DisplayName, Created = p.Created },
			PrivateInfo = self ? new UserPrivateAccountInfo { Email = p.Email } : null,
			FacebookInfo = p.FacebookId == null ? null : new UserFacebookInfo { FacebookId = p.FacebookId },
			GoogleInfo = p.GoogleId == null ? null : new UserGoogleInfo { GoogleId = p.GoogleId },
			CustomIdInfo = p.CustomId == null ? null : new UserCustomIdInfo { CustomId = p.CustomId }
		};

		/// <summary>Copies of the records; another player sees only the Public ones.</summary>
		internal static Dictionary<string, UserDataRecord> Records(Dictionary<string, UserDataRecord> data, bool self, List<string> keys = null)
			=> data.Where(r => (self || r.Value.Permission == UserDataPermission.Public) && (keys == null || keys.Contains(r.Key)))
				.ToDictionary(r => r.Key, r => new UserDataRecord { Value = r.Value.Value, LastUpdated = r.Value.LastUpdated, Permission = r.Value.Permission });

		internal static List<ItemInstance> Inventory(PlayFabAccount p)
			=> p.Inventory.Select(i => new ItemInstance { ItemId = i.ItemId, ItemInstanceId = i.ItemInstanceId, DisplayName = i.DisplayName, PurchaseDate = i.PurchaseDate }).ToList();
	}
}
