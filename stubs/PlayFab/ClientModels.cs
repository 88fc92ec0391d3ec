// Stand-in for PlayFab's PlayFab.ClientModels (PlayFab is a game's server and is not rebuilt): the request and result
// classes of the client calls the game makes, with the fields it uses, as public fields like the SDK's.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
	public enum UserDataPermission { Private, Public }

	/// <summary>
	/// This stub's result base holds only CustomData. The SDK's base also holds the Request that
	/// produced the result.
	/// </summary>
	public class PlayFabResultCommon { public object CustomData; }

	// Shared shapes
	public class GetPlayerCombinedInfoRequestParams
	{
		/// <summary>
		/// Only the flags the game sets. The SDK's parameter set has more, such as the player
		/// profile, character lists and key filters for user and title data.
		/// </summary>
		public bool GetUserAccountInfo, GetUserData, GetUserReadOnlyData, GetUserVirtualCurrency, GetTitleData, GetUserInventory, GetPlayerStatistics;
	}

	public class GetPlayerCombinedInfoResultPayload
	{
		public UserAccountInfo AccountInfo;
		public Dictionary<string, UserDataRecord> UserData, UserReadOnlyData;
		public Dictionary<string, int> UserVirtualCurrency;
		public Dictionary<string, string> TitleData;
		public List<ItemInstance> UserInventory;
		public List<StatisticValue> PlayerStatistics;
	}

	public class UserAccountInfo
	{
		public string PlayFabId, Username;
		public DateTime Created;
		public UserTitleInfo TitleInfo;
		public UserPrivateAccountInfo PrivateInfo;
		public UserFacebookInfo FacebookInfo;
		public UserGoogleInfo GoogleInfo;
		public UserCustomIdInfo CustomIdInfo;
	}

	public class UserTitleInfo { public string DisplayName; public DateTime Created; }
	public class UserPrivateAccountInfo { public string Email; }
	public class UserFacebookInfo { public string FacebookId; }
	public class UserGoogleInfo { public string GoogleId; }
	public class UserCustomIdInfo { public string CustomId; }

	public class UserDataRecord { public string Value; public DateTime LastUpdated; public UserDataPermission? Permission; }
	public class SharedGroupDataRecord { public string Value, LastUpdatedBy; public DateTime LastUpdated; }
	/// <summary>
	/// Has no Version field, which the SDK's StatisticValue carries.
	/// </summary>
	public class StatisticValue { public string StatisticName; public int Value; }
	public class ItemInstance { public string ItemId, ItemInstanceId, DisplayName; public DateTime? PurchaseDate; }

	public class CatalogItem
	{
		public string ItemId, ItemClass, DisplayName, Description;
		public Dictionary<string, uint> RealCurrencyPrices;
		public CatalogItemBundleInfo Bundle;
	}

	public class CatalogItemBundleInfo { public Dictionary<string, uint> BundledVirtualCurrencies; }

	public class ScriptExecutionError { public string Error, Message, StackTrace; }
	public class LogStatement { public string Level, Message; }
	public class FriendInfo { public string FriendPlayFabId, Username, TitleDisplayName; public UserFacebookInfo FacebookInfo; }
	public class FacebookPlayFabIdPair { public string FacebookId, PlayFabId; }
	public class GooglePlayFabIdPair { public string GoogleId, PlayFabId; }

	// Login and registration
	public class LoginWithCustomIDRequest { public string CustomId; public bool? CreateAccount; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
	public class LoginWithFacebookRequest { public string AccessToken; public bool? CreateAccount; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
	public class LoginWithGoogleAccountRequest { public string ServerAuthCode; public bool? CreateAccount; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
	public class LoginWithEmailAddressRequest { public string Email, Password; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
	/// <summary>
	/// Lacks the last login time and entity token that the SDK's LoginResult also reports.
	/// </summary>
	public class LoginResult : PlayFabResultCommon { public string PlayFabId, SessionTicket; public bool NewlyCreated; public GetPlayerCombinedInfoResultPayload InfoResultPayload; }
	public class RegisterPlayFabUserRequest { public string Email, Password; public bool? RequireBothUsernameAndEmail; }
	public class RegisterPlayFabUserResult : PlayFabResultCommon { public string PlayFabId, SessionTicket; }

	// Accounts
	public class GetPlayerCombinedInfoRequest { public string PlayFabId; public GetPlayerCombinedInfoRequestParams InfoRequestParameters; }
	public class GetPlayerCombinedInfoResult : PlayFabResultCommon { public string PlayFabId; public GetPlayerCombinedInfoResultPayload InfoResultPayload; }
	public class GetPlayFabIDsFromFacebookIDsRequest { public List<string> FacebookIDs; }
	public class GetPlayFabIDsFromFacebookIDsResult : PlayFabResultCommon { public List<FacebookPlayFabIdPair> Data; }
	public class GetPlayFabIDsFromGoogleIDsRequest { public List<string> GoogleIDs; }
	public class GetPlayFabIDsFromGoogleIDsResult : PlayFabResultCommon { public List<GooglePlayFabIdPair> Data; }
	public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
	public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon { public string DisplayName; }
	public class AddUsernamePasswordRequest { public string Username, Email, Password; }
	public class AddUsernamePasswordResult : PlayFabResultCommon { public string Username; }
	public class LinkCustomIDRequest { public string CustomId; public bool? ForceLink; }
	public class LinkCustomIDResult : PlayFabResultCommon { }
	public class UnlinkCustomIDRequest { public string CustomId; }
	public class UnlinkCustomIDResult : PlayFabResultCommon { }
	public class LinkFacebookAccountRequest { public string AccessToken; public bool? ForceLink; }
	public class LinkFacebookAccountResult : PlayFabResultCommon { }
	public class UnlinkFacebookAccountRequest { }
	public class UnlinkFacebookAccountResult : PlayFabResultCommon { }
	public class LinkGoogleAccountRequest { public string ServerAuthCode; public bool? ForceLink; }
	public class LinkGoogleAccountResult : PlayFabResultCommon { }
	public class UnlinkGoogleAccountRequest { }
	public class UnlinkGoogleAccountResult : PlayFabResultCommon { }
	public class AndroidDevicePushNotificationRegistrationRequest { public string DeviceToken; }
	public class AndroidDevicePushNotificationRegistrationResult : PlayFabResultCommon { }
	public class RegisterForIOSPushNotificationRequest { public string DeviceToken; }
	public class RegisterForIOSPushNotificationResult : PlayFabResultCommon { }

	// Data
	public class UpdateUserDataRequest { public Dictionary<string, string> Data; public UserDataPermission? Permission; }
	public class UpdateUserDataResult : PlayFabResultCommon { }
	public class GetUserDataRequest { public string PlayFabId; public List<string> Keys; }
	public class GetUserDataResult : PlayFabResultCommon { public Dictionary<string, UserDataRecord> Data; }
	public class GetTitleDataRequest { public List<string> Keys; }
	public class GetTitleDataResult : PlayFabResultCommon { public Dictionary<string, string> Data; }
	public class GetSharedGroupDataRequest { public string SharedGroupId; public bool? GetMembers; public List<string> Keys; }
	public class GetSharedGroupDataResult : PlayFabResultCommon { public Dictionary<string, SharedGroupDataRecord> Data; }
	public class GetTimeRequest { }
	public class GetTimeResult : PlayFabResultCommon { public DateTime Time; }
	public class ExecuteCloudScriptRequest { public string FunctionName; public object FunctionParameter; }
	/// <summary>
	/// Lacks the SDK's revision and usage figures, such as execution time and the API and HTTP
	/// requests issued.
	/// </summary>
	public class ExecuteCloudScriptResult : PlayFabResultCommon
	{
		public string FunctionName;
		public object FunctionResult;
		public ScriptExecutionError Error;
		public List<LogStatement> Logs;
	}

	// Economy
	public class GetUserInventoryRequest { }
	public class GetUserInventoryResult : PlayFabResultCommon { public List<ItemInstance> Inventory; public Dictionary<string, int> VirtualCurrency; }
	public class GetCatalogItemsRequest { }
	public class GetCatalogItemsResult : PlayFabResultCommon { public List<CatalogItem> Catalog; }
	public class ValidateGooglePlayPurchaseRequest { public string ReceiptJson, Signature; }
	public class ValidateGooglePlayPurchaseResult : PlayFabResultCommon { }
	public class ValidateIOSReceiptRequest { public string ReceiptData, CurrencyCode; public int PurchasePrice; }
	public class ValidateIOSReceiptResult : PlayFabResultCommon { }

	// Friends
	public class GetFriendsListRequest { }
	public class GetFriendsListResult : PlayFabResultCommon { public List<FriendInfo> Friends; }
	public class AddFriendRequest { public string FriendPlayFabId, FriendEmail, FriendTitleDisplayName; }
	public class AddFriendResult : PlayFabResultCommon { public bool Created; }
	public class RemoveFriendRequest { public string FriendPlayFabId; }
	public class RemoveFriendResult : PlayFabResultCommon { }
}
