using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using LetrzBackend;

public class FriendsMenuVisuals : MonoBehaviour
{
	/// <summary>
	/// Reference to the manager, that handles a selected or deleted friend
	/// </summary>
	public FriendsMenuManager manager;

	public GameObject panel;

	[Header ("Friends")]
	public FriendsMenuItem friendItemPrefab;
	public Transform friendsContainer;

	/// <summary>
	/// The rows of the friends list
	/// </summary>
	List<FriendsMenuItem> items = new List<FriendsMenuItem>();

	/// <summary>
	/// The popup with Facebook friends to add, while it is open
	/// </summary>
	PopupScrollFacebookVisuals addFacebookFriendsPopup;

	public void OpenPanel()
	{
		panel.SetActive(true);
	}

	public void ClosePanel()
	{
		panel.SetActive(false);
	}

	/// <summary>
	/// Rebuilds the friends list; null empties it
	/// </summary>
	/// <param name="friends"></param>
	public void SetFriendsDirty(BackendPlayerFriends.BackendFriend[] friends)
	{
		foreach (FriendsMenuItem item in items)
		{
			Destroy(item.gameObject);
		}

		items.Clear();

		if (friends == null)
		{
			return;
		}

		for (int i = 0; i < friends.Length; i++)
		{
			FriendsMenuItem item = Instantiate(friendItemPrefab);
			item.transform.SetParent(friendsContainer);
			item.gameObject.SetActive(true);
			item.IsEven = (i % 2) == 0;
			item.UserData = friends[i];
			item.ShowDeleteButton(true);
			item.OnSelect += (FriendsMenuItem selected) => manager.SelectFriend(selected.UserData);
			item.OnDelete += (FriendsMenuItem deleted) => manager.RemoveFriend((BackendPlayerFriends.BackendFriend)deleted.UserData);
			items.Add(item);
		}
	}

	/// <summary>
	/// Shows the Facebook friends that can be added
	/// </summary>
	/// <param name="items"></param>
	public void ShowAddFacebookFriends(PopupScrollFacebookItem[] items)
	{
		addFacebookFriendsPopup = PopupManager.instance.CreatePopup<PopupScrollFacebookVisuals>();
		addFacebookFriendsPopup.FillPopup(
			LocalizationManager.GetTranslation("FriendsMenu/Facebook/AddFriend/Header"),
			LocalizationManager.GetTranslation("FriendsMenu/Facebook/AddFriend/Body"),
			items,
			PopupManager.PopupStyle.horizontalButtons,
			LocalizationManager.GetTranslation("Buttons/Close"));
	}

	/// <summary>
	/// Updates the added state of the Facebook friends shown
	/// </summary>
	public void RefreshAddFacebookFriends()
	{
		if (addFacebookFriendsPopup)
		{
			addFacebookFriendsPopup.RefreshItems();
		}
	}
}
