using UnityEngine;
using UnityEngine.UI;

// A new match: the header, the create-match panel (both players, the dictionary and the create button) and the
// friends menu (its list of friends, add-friend and random-opponent buttons). Built switched off with its references
// set, then switched on, as a loaded scene wakes.
public static partial class Scenes
{
	static partial void CreateMatch()
	{
		GameObject scene = new GameObject("CreateMatch");
		scene.SetActive(false);

		Header(scene);

		GameObject root = Child(scene, "CreateMatch");
		CreateMatchManager manager = root.AddComponent<CreateMatchManager>();
		CreateMatchVisuals visuals = manager.visuals = root.AddComponent<CreateMatchVisuals>();
		visuals.manager = manager;
		visuals.parentPanel = Child(root, "CreateMatchPanel");
		visuals.myAvatar = Avatar(visuals.parentPanel, "MyAvatar");
		visuals.otherAvatar = Avatar(visuals.parentPanel, "OtherAvatar");
		ButtonIn(visuals.parentPanel, "ButtonChooseOpponent", visuals.Button_ChooseOpponent);
		ButtonIn(visuals.parentPanel, "ButtonDictionary", visuals.Button_DictionaryLanguageSelection);
		ButtonIn(visuals.parentPanel, "ButtonCreateMatch", visuals.Button_CreateMatch);

		GameObject friends = Child(scene, "FriendsMenu");
		FriendsMenuManager friendsMenu = manager.friendsMenu = friends.AddComponent<FriendsMenuManager>();
		friendsMenu.sharedImage = Resources.Load<Texture2D>("letrzLogo");
		FriendsMenuVisuals friendsVisuals = friendsMenu.visuals = friends.AddComponent<FriendsMenuVisuals>();
		friendsVisuals.manager = friendsMenu;
		friendsVisuals.panel = Child(friends, "FriendsPanel");
		friendsVisuals.friendsContainer = Child(friendsVisuals.panel, "Friends").transform;
		ButtonIn(friendsVisuals.panel, "ButtonAddFriend", friendsMenu.SelectAddNewFriend);
		ButtonIn(friendsVisuals.panel, "ButtonRandomOpponent", friendsMenu.SelectRandom);

		GameObject item = Child(friends, "FriendItem", active: false);
		FriendsMenuItem friendItem = friendsVisuals.friendItemPrefab = item.AddComponent<FriendsMenuItem>();
		friendItem.avatar = Avatar(item, "Avatar");
		friendItem.coloredGraphics = new Graphic[] { item.AddComponent<Image>() };
		friendItem.deleteButton.gameObject.AddComponent<Image>();

		scene.SetActive(true);
	}
}
