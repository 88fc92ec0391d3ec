using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using I2.Loc;
using LetrzBackend;
using PlayFab;

/// <summary>
/// Drives the friends menu: shows and hides the panel, loads the friends list, runs the add and
/// remove flows, and raises the selection events.
/// </summary>
public class FriendsMenuManager : MonoBehaviour
{
	/// <summary>
	/// Shared image used for sharing
	/// </summary>
	public Texture2D sharedImage;

	/// <summary>
	/// Reference to the visuals class
	/// </summary>
	public FriendsMenuVisuals visuals;

	/// <summary>
	/// Is the menu shown?
	/// </summary>
	bool? shown;

	#region Shown Property

	/// <summary>
	/// Is the menu shown?
	/// </summary>
	public bool Shown
	{
		// shown stays null until the first Show or Hide, and reads as false until then.
		get { return shown ?? false; }
	}

	#endregion

	/// <summary>
	/// Delegate handler used for <see cref="OnFriendSelected"/> event
	/// </summary>
	public delegate void BackendUserDelegate(BackendUserData friend);

	/// <summary>
	/// Event method that is triggered when a friend has been selected
	/// </summary>
	public event BackendUserDelegate OnFriendSelected;

	/// <summary>
	/// Event method that is triggered when random has been selected
	/// </summary>
	public event BackendUserDelegate OnRandomSelected;

	/// <summary>
	/// Sets up the header
	/// </summary>
	private void UpdateHeader()
	{
		HeaderManager.UpdateSettings(new HeaderSettings()
		{
			Label = LocalizationManager.GetTranslation("FriendsMenu/Header"),
			Icon = HeaderIconsTypes.Back,
			currency = false
		});
	}

	/// <summary>
	/// Shows this menu
	/// </summary>
	public void Show()
	{
		// A repeated Show is ignored. While shown is still null, the first Show or Hide always
		// runs.
		if (shown != null && Shown == true)
		{
			return;
		}

		shown = true;

		// Update the header
		UpdateHeader();

		// Set up panel
		visuals.OpenPanel();
		// The list is first set with null and set again once GetFriends has the data.
		visuals.SetFriendsDirty(null);

		// Get fresh data
		GetFriends();
	}

	/// <summary>
	/// Hides this menu
	/// </summary>
	public void Hide()
	{
		if (shown != null && Shown == false)
		{
			return;
		}

		shown = false;

		// Hide
		visuals.ClosePanel();
		visuals.SetFriendsDirty(null);
	}

	/// <summary>
	/// Get all friends
	/// </summary>
	void GetFriends()
	{
		// The backend is called only when the cached list is marked dirty. Otherwise the cached
		// list is used at once.
		if (BackendPlayer.Instance.Friends.IsDirty)
		{
			// Friends is dirty - make a backend call
			PopupManager.instance.CreateLoadingPopup();

			BackendPlayer.Instance.Friends.GetFriends(() =>
			{
				PopupManager.instance.DestroyLoadingPopup();

				// Set found users
				visuals.SetFriendsDirty(BackendPlayer.Instance.Friends.Friends);
			}, (BackendError err) =>
			{
				PopupManager.instance.DestroyLoadingPopup();

				// Error getting friends (General)
				string headerText;
				string bodyText;

				err.GetLocalizedMessage("FriendsMenu/GetFriends/Errors/", out headerText, out bodyText);

				// Cancel just closes the popup. Retry runs GetFriends again, which opens a new
				// loading popup.
				PopupManager.instance.CreateStandardPopup(
					headerText,
					bodyText,
					PopupManager.PopupStyle.horizontalButtons,
					LocalizationManager.GetTranslation("Buttons/Cancel"),
					LocalizationManager.GetTranslation("Buttons/Retry"),
					null,
					(GetFriends));
			});
		}
		else
		{
			// We have the data just now - just fire the callback
			visuals.SetFriendsDirty(BackendPlayer.Instance.Friends.Friends);
		}
	}

	/// <summary>
	/// Called when the player selected to add a new friend
	/// </summary>
	public void SelectAddNewFriend()
	{
		ShowAddNewFriendsOptions();
	}

	/// <summary>
	/// Called when the player selected random
	/// </summary>
	public void SelectRandom()
	{
		// Notify
		if (OnRandomSelected != null)
		{
			// A random opponent has no user, so the event receives null.
			OnRandomSelected(null);
		}
	}

	/// <summary>
	/// Called when the player selected a friend
	/// </summary>
	/// <param name="friend"></param>
	public void SelectFriend(BackendUserData friend)
	{
		// Notify
		if (OnFriendSelected != null)
		{
			OnFriendSelected(friend);
		}
	}

	/// <summary>
	/// Shows the options to add a new friend
	/// </summary>
	void ShowAddNewFriendsOptions()
	{
		string headerText = LocalizationManager.GetTranslation("FriendsMenu/AddFriendSelection/Header");
		string bodyText = LocalizationManager.GetTranslation("FriendsMenu/AddFriendSelection/Body");

		PopupScrollItem[] items = new PopupScrollItem[]
		{
			// Facebook
			new PopupScrollButton(
				LocalizationManager.GetTranslation("FriendsMenu/AddFriendSelection/Buttons/Facebook"),
				Icons.IconTypes.FriendsAddFacebook,
				AddNewFriendViaFacebook),
				
			// Email address
			new PopupScrollButton(
				LocalizationManager.GetTranslation("FriendsMenu/AddFriendSelection/Buttons/Email"),
				Icons.IconTypes.FriendsAddEmail,
				AddNewFriendViaEmailAddress),
				
			// Display name
			new PopupScrollButton(
				LocalizationManager.GetTranslation("FriendsMenu/AddFriendSelection/Buttons/DisplayName"),
				Icons.IconTypes.FriendsAddDisplayname,
				AddNewFriendViaDisplayName),
		};

		PopupManager.instance.CreateScrollPopup(
			headerText,
			bodyText,
			items,
			PopupManager.PopupStyle.horizontalButtons,
			LocalizationManager.GetTranslation("Buttons/Cancel"));
	}

	/// <summary>
	/// Used to add a new friend via their facebook
	/// </summary>
	public void AddNewFriendViaFacebook()
	{
		// Checks to see if player is linked to Facebook
		if (BackendPlayer.Instance.IsLinkedToFacebook)
		{
			// Load friends and show them on popup
			GetAndShowFacebookFriends();
		}
		else
		{
			// Once the account is linked, this method runs again so the linked check is repeated.
			FacebookUtility.AskForLinkAccount(AddNewFriendViaFacebook, null);
		}
	}

	/// <summary>
	/// Used to add a new friend via their email address
	/// </summary>
	public void AddNewFriendViaEmailAddress()
	{
		DefaultAddFriend(
			"Email",
			BackendPlayer.Instance.Friends.AddFriendViaEmail
		);
	}

	/// <summary>
	/// Used to add a new friend via their display name
	/// </summary>
	public void AddNewFriendViaDisplayName()
	{
		DefaultAddFriend(
			"DisplayName",
			BackendPlayer.Instance.Friends.AddFriendViaDisplayName
		);
	}

	/// <summary>
	/// Adds a new friend via a passed delegate
	/// </summary>
	void DefaultAddFriend(string locKey, Action<string, Backend.BackendDelegate, Backend.ErrorDelegate> addFriendHandler, string inputText = "")
	{
		// locKey forms the key, e.g. "Email" gives "FriendsMenu/AddFriend/Email-Header". An empty
		// translation falls back to the Default key.
		string headerText = LocalizationManager.GetTranslation(string.Format("FriendsMenu/AddFriend/{0}-Header", locKey));
			
		// Fall back on default if not handled
		if (string.IsNullOrEmpty(headerText))
		{
			headerText = LocalizationManager.GetTranslation("FriendsMenu/AddFriend/Default-Header");
		}

		string bodyText = LocalizationManager.GetTranslation(string.Format("FriendsMenu/AddFriend/{0}-Body", locKey));

		// Fall back on default if not handled
		if (string.IsNullOrEmpty(bodyText))
		{
			bodyText = LocalizationManager.GetTranslation("FriendsMenu/AddFriend/Default-Body");
		}

		string inputPlaceHolder = LocalizationManager.GetTranslation(string.Format("FriendsMenu/AddFriend/Placeholders/{0}", locKey));

		string cancelBtnText = LocalizationManager.GetTranslation("Buttons/Cancel");
		string continueBtnText = LocalizationManager.GetTranslation("Buttons/Continue");

		// Captured by both closures: the input callback writes it, and the confirm callback reads
		// the latest value.
		string friendParameter = string.Empty;

		PopupInputVisuals.InputDelegate inputCallback = (string val) =>
		{
			friendParameter = val;
		};

		// Declared before it is assigned so that the lambda can pass itself as the retry action in
		// the default case.
		Action confirmCallback = null;

		confirmCallback = (() =>
		{
			PopupManager.instance.CreateLoadingPopup();

			addFriendHandler(
				friendParameter,
				DefaultAddFriendHandler,
				(BackendError err) =>
				{
					switch ((PlayFabErrorCode)err.ErrorCode)
					{
						// Invalid input reopens the input popup, prefilled with the text the
						// player entered.
						case PlayFabErrorCode.InvalidParams:
							DefaultAddFriendErrorHandler(err, () =>
							{
								DefaultAddFriend(
									locKey,
									addFriendHandler,
									friendParameter
								);
							});
							break;

						// An unknown account offers an invite. The email address is prefilled only
						// in the Email flow; the second action just closes the popup.
						case PlayFabErrorCode.AccountNotFound:
							DefaultAddFriendErrorHandler(
							err, 
							() =>
							{
								ShareInviteFriend(locKey == "Email" ? friendParameter : string.Empty, locKey);
							}, 
							() =>
							{
								// We do nothing here - just close the notification window
							}, true);

							break;

						// Already friends: only a Continue button is shown, with no retry.
						case PlayFabErrorCode.UsersAlreadyFriends:
							DefaultAddFriendErrorHandler(err);
							break;

						default:
							// Any other error offers a retry with the same input value.
							DefaultAddFriendErrorHandler(err, null, confirmCallback);
							break;
					}
				});
			});

		// Show the popup
		PopupManager.instance.CreateInputPopup(
			headerText,
			bodyText,
			inputPlaceHolder,
			inputCallback,
			inputText,
			PopupManager.PopupStyle.horizontalButtons,
			cancelBtnText,
			continueBtnText,
			null,
			confirmCallback
			);
	}

	/// <summary>
	/// Default handler if we succeeded
	/// </summary>
	void DefaultAddFriendHandler()
	{
		// Notify
		PopupManager.instance.DestroyLoadingPopup();

		// Show verification popup
		string title = LocalizationManager.GetTranslation("FriendsMenu/AddFriend/Success/Default-Title");
		string body = LocalizationManager.GetTranslation("FriendsMenu/AddFriend/Success/Default-Body");

		string continueBtnText = LocalizationManager.GetTranslation("Buttons/Continue");

		// The success popup appears only when both texts translate. Its Continue button reloads
		// the friends list through GetFriends.
		if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(body))
		{
			PopupManager.instance.CreateStandardPopup(
				title,
				body,
				PopupManager.PopupStyle.horizontalButtons,
				continueBtnText,
				null,
				GetFriends,
				null);
		}
	}

	/// <summary>
	/// Default handler if adding a friend encounters errors
	/// </summary>
	/// <param name="err"></param>
	/// <param name="continueCancelCallback"></param>
	/// <param name="retryCallback"></param>
	/// <param name="allowInvite"></param>
	void DefaultAddFriendErrorHandler(BackendError err, Action continueCancelCallback = null, Action retryCallback = null, bool allowInvite = false)
	{
		PopupManager.instance.DestroyLoadingPopup();

		// Error getting friends (General)
		string headerText;
		string bodyText;

		err.GetLocalizedMessage("FriendsMenu/AddFriend/Errors/", out headerText, out bodyText);

		string leftText = LocalizationManager.GetTranslation("Buttons/Continue");
		string rightText = null;

		// allowInvite takes precedence over retry. Invite is the left button, bound to
		// continueCancelCallback, and Continue is the right one, bound to retryCallback. With
		// neither flag, only a Continue button is shown.
		if (allowInvite)
		{
			leftText = LocalizationManager.GetTranslation("Buttons/Invite");
			rightText = LocalizationManager.GetTranslation("Buttons/Continue");
		}
		else if (retryCallback != null)
		{
			leftText = LocalizationManager.GetTranslation("Buttons/Cancel");
			rightText = LocalizationManager.GetTranslation("Buttons/Retry");
		}

		PopupManager.instance.CreateStandardPopup(
			headerText,
			bodyText,
			PopupManager.PopupStyle.horizontalButtons,
			leftText,
			rightText,
			continueCancelCallback,
			retryCallback
			);
	}

	/// <summary>
	/// Shares an invite to join your game
	/// </summary>
	/// <param name="emailAddress"></param>
	/// <param name="sharePlatform"></param>
	void ShareInviteFriend(string emailAddress = "", string sharePlatform = "")
	{
		string nameKey = "{[PLAYERNAME]}";

		// The fallback applies only when DisplayName is null; an empty name is kept.
		string playerName = BackendPlayer.Instance.DisplayName ?? "Gast";
		// The {[PLAYERNAME]} placeholder in the translation is replaced with the player's name.
		string description = LocalizationManager.GetTranslation("Facebook/Share/Default-Description")
							.Replace(nameKey, playerName);
	
		// Record the share event - first
		Dictionary<string, object> analyticsParams = new Dictionary<string, object> ();
		analyticsParams.Add ("ShareVia", sharePlatform);
		analyticsParams.Add ("ShareType", "INVITE");

		// The analytics event is recorded before the share dialog opens.
		Analytics.CustomEvent ("ShareEvent", analyticsParams);

		// Show the native share dialog with image
		NativeShare.ShareTexture2D(
			"letrzLogo",
			description,
			string.Empty,
			LocalizationManager.GetTranslation("Email/Share/InviteChooser"),
			this,
			sharedImage,
			LocalizationManager.GetTranslation("Email/Share/InviteHeader"),
			emailAddress);
	}
	
	/// <summary>
	/// Loads friends from the Facebook API and shows them on the PopupScroll
	/// </summary>
	void GetAndShowFacebookFriends()
	{
		PopupManager.instance.CreateLoadingPopup();

		Backend.Instance.Facebook.GetBackendFriends(
			(BackendUserData[] facebookFriends) =>
			{
				PopupManager.instance.DestroyLoadingPopup();

				// Parse the items into a list
				List<PopupScrollFacebookItem> items = new List<PopupScrollFacebookItem>();

				for (int i = 0; i < facebookFriends.Length; i++)
				{
					// A direct cast: any element that is not a BackendFacebookUserData throws
					// InvalidCastException.
					BackendFacebookUserData facebookUser = (BackendFacebookUserData)facebookFriends[i];

					// Set up from Facebook
					// Replace display name if it is empty
					if (string.IsNullOrEmpty(facebookUser.DisplayName))
					{
						// This replaces the name on the user object itself, not on a copy kept for
						// display.
						facebookUser.DisplayName = LocalizationManager.GetTranslation("FriendsMenu/Friends/Facebook/NoDisplayName");
					}

					// Visuals
					PopupScrollFacebookItem newPopupScrollItem = new PopupScrollFacebookItem(facebookUser, () =>
					{
						AddFacebookFriend(facebookUser, () =>
						{
							visuals.RefreshAddFacebookFriends();
						});
					});

					items.Add(newPopupScrollItem);
				}

				// Sort A-Z
				items.Sort(
					delegate (PopupScrollFacebookItem x1, PopupScrollFacebookItem x2)
					{
						// Sorted A to Z by full name, using string.CompareTo, which is
						// culture-sensitive.
						return x1.FacebookUserData.FullName.CompareTo(x2.FacebookUserData.FullName);
					}
				);

				// Show
				if (items != null && items.Count > 0)
				{
					visuals.ShowAddFacebookFriends(items.ToArray());
				}
				else
				{
					// There are no friends
					string title = LocalizationManager.GetTranslation("FriendsMenu/Facebook/AddFriend/NoFriends/Default-Header");
					string body = LocalizationManager.GetTranslation("FriendsMenu/Facebook/AddFriend/NoFriends/Default-Body");

					string leftButtonText = LocalizationManager.GetTranslation("Buttons/Cancel");
					string rightButtonText = LocalizationManager.GetTranslation("FriendsMenu/Facebook/AddFriend/NoFriends/Buttons/Invite");

					// Show a simple popup
					PopupManager.instance.CreateStandardPopup(
						title,
						body,
						PopupManager.PopupStyle.horizontalButtons,
						leftButtonText,
						rightButtonText,
						null,
						() =>
						{
							// Show Facebook invites
							FacebookUtility.Share();
						}
					);
				}
			},
			(BackendError err) =>
			{
				PopupManager.instance.DestroyLoadingPopup();

				// Get localized messages
				string headerText;
				string bodyText;

				err.GetLocalizedMessage("Facebook/GetFriends/Errors/", out headerText, out bodyText);

				PopupManager.instance.CreateStandardPopup(
					headerText,
					bodyText,
					PopupManager.PopupStyle.horizontalButtons,
					LocalizationManager.GetTranslation("Buttons/Cancel"),
					LocalizationManager.GetTranslation("Buttons/Retry"),
					null,
					(GetAndShowFacebookFriends));
			});
	}

	/// <summary>
	/// Adds a friend from the Facebook friend list
	/// </summary>
	/// <param name="user"></param>
	/// <param name="successHandler"></param>
	void AddFacebookFriend(BackendFacebookUserData user, Action successHandler = null)
	{
		PopupManager.instance.CreateLoadingPopup();

		BackendPlayer.Instance.Friends.AddFriend(
			user, 
			() =>
			{
				PopupManager.instance.DestroyLoadingPopup();

				// After a successful add, the list is refreshed from the cache and the add is
				// logged as a Facebook invite share.
				visuals.SetFriendsDirty(BackendPlayer.Instance.Friends.Friends);
				
				Dictionary<string, object> analyticsParams = new Dictionary<string, object> ();
				analyticsParams.Add ("ShareVia", "Facebook");
				analyticsParams.Add ("ShareType", "INVITE");
				
				Analytics.CustomEvent ("ShareEvent", analyticsParams);
				
				if (successHandler != null)
				{
					successHandler();
				}
			}, 
			(BackendError err) =>
			{
				PopupManager.instance.DestroyLoadingPopup();

				DefaultAddFriendErrorHandler(err);
			}
		);
	}

	/// <summary>
	/// Public call handler
	/// </summary>
	/// <param name="friend"></param>
	public void RemoveFriend(BackendPlayerFriends.BackendFriend friend)
	{
		string title = LocalizationManager.GetTranslation("FriendsMenu/RemoveFriend/Confirm/Title");
		string body = LocalizationManager.GetTranslation("FriendsMenu/RemoveFriend/Confirm/Body");
		
		string friendName = friend.DisplayName;

		if (string.IsNullOrEmpty(friendName))
		{
			friendName = LocalizationManager.GetTranslation("ProfileMenu/Guest");
		}

		title = title.Replace ("{[FRIENDNAME]}", friendName);
		body = body.Replace ("{[FRIENDNAME]}", friendName);

		string cancelText = LocalizationManager.GetTranslation("Buttons/Cancel");
		string confirmText = LocalizationManager.GetTranslation("Buttons/Confirm");

		// Confirm is the left button and carries the removal; Cancel on the right only closes the
		// popup.
		PopupManager.instance.CreateStandardPopup(
			title,
			body,
			PopupManager.PopupStyle.horizontalButtons,
			confirmText,
			cancelText,
			() =>
			{
				DoRemoveFriend(friend);
			});
	}

	/// <summary>
	/// Performs the remove call
	/// </summary>
	/// <param name="friend"></param>
	void DoRemoveFriend(BackendPlayerFriends.BackendFriend friend)
	{
		PopupManager.instance.CreateLoadingPopup();

		BackendPlayer.Instance.Friends.RemoveFriend(friend,
		() =>
		{
			// The loading popup stays open until DefaultRemoveFriendHandler destroys it.
			visuals.SetFriendsDirty(BackendPlayer.Instance.Friends.Friends);
			
			// Show success
			DefaultRemoveFriendHandler();
		},
		(BackendError err) =>
		{
			PopupManager.instance.DestroyLoadingPopup();

			// Retry repeats the removal with the same friend.
			DefaultRemoveFriendErrorHandler(err, null, () =>
			{
				DoRemoveFriend(friend);
			});
		});
	}
	
	/// <summary>
	/// Default handler if we succeeded
	/// </summary>
	void DefaultRemoveFriendHandler()
	{
		// Notify
		PopupManager.instance.DestroyLoadingPopup();

		// Show verification popup
		string title = LocalizationManager.GetTranslation("FriendsMenu/RemoveFriend/Success/Default-Title");
		string body = LocalizationManager.GetTranslation("FriendsMenu/RemoveFriend/Success/Default-Body");

		string continueBtnText = LocalizationManager.GetTranslation("Buttons/Continue");

		// The success popup appears only when both texts translate; either way the loading popup
		// is already gone.
		if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(body))
		{
			PopupManager.instance.CreateStandardPopup(
				title,
				body,
				PopupManager.PopupStyle.horizontalButtons,
				continueBtnText,
				null,
				null,
				null);
		}
	}

	/// <summary>
	/// Default handler if <see cref="RemoveFriend"/> encounters errors
	/// </summary>
	/// <param name="err"></param>
	/// <param name="cancelCallback"></param>
	/// <param name="retryCallback"></param>
	void DefaultRemoveFriendErrorHandler(BackendError err, Action cancelCallback = null, Action retryCallback = null)
	{
		PopupManager.instance.DestroyLoadingPopup();

		// Error removing friend (General)
		string headerText;
		string bodyText;

		err.GetLocalizedMessage("FriendsMenu/RemoveFriend/Errors/", out headerText, out bodyText);

		string leftText = LocalizationManager.GetTranslation("Buttons/Cancel");
		string rightText = LocalizationManager.GetTranslation("Buttons/Retry");

		PopupManager.instance.CreateStandardPopup(
			headerText,
			bodyText,
			PopupManager.PopupStyle.horizontalButtons,
			leftText,
			rightText,
			cancelCallback,
			retryCallback
		);
	}
}
