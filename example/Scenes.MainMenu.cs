/*
 * Builds the MainMenu scene switched off, wires every reference, then switches it on.
 * MainMenuManager holds the match list's visuals and the hamburger menu. The hamburger manager in
 * turn holds the profile, settings and text panels, so the panels are reached through it rather
 * than through the scene. The match item and every panel start switched off, so only the header,
 * the list and the new-match button are live when the scene wakes.
 */
using UnityEngine;

// The main menu: the header, the list of matches (released past its anchor it refreshes), the new-match button, the
// hamburger menu and beside it its profile, settings and text panels, all four closed. Built switched off with its
// references set, then switched on, as a loaded scene wakes.
public static partial class Scenes
{
	static partial void MainMenu()
	{
		GameObject scene = new GameObject("MainMenu");
		scene.SetActive(false);

		Header(scene);

		GameObject list = Child(scene, "Matches");
		list.AddComponent<ReleaseScrollList>();
		MainMenuListVisuals listVisuals = list.AddComponent<MainMenuListVisuals>();
		// The item is a switched-off template under the list that the list visuals hold as their
		// prefab, so it never shows as a match itself.
		GameObject item = Child(list, "MatchItem", active: false);
		listVisuals.itemPrefab = item.AddComponent<MainMenuListItem>();
		listVisuals.itemPrefab.avatar = Avatar(item);

		GameObject menu = Child(scene, "MainMenu");
		MainMenuManager manager = menu.AddComponent<MainMenuManager>();
		manager.listVisuals = listVisuals;
		// The pull-down anchor is not built here. Its height of 100 is the distance the list is
		// pulled past before release counts.
		manager.pullDownAnchorTransform.sizeDelta = new Vector2(0, 100);
		ButtonIn(menu, "ButtonStartMatch", manager.ButtonStartMatch);

		// Switched off until opened; MainMenuManager reaches it through hamburgerPanel.
		GameObject hamburger = Child(scene, "HamburgerMenu", active: false);
		HamburgerMenuManager hamburgerManager = manager.hamburgerPanel = hamburger.AddComponent<HamburgerMenuManager>();
		hamburgerManager.visuals = hamburger.AddComponent<HamburgerMenuVisuals>();
		hamburgerManager.visuals.avatar = Avatar(hamburger);
		ButtonIn(hamburger, "ButtonCloseHamburgeMenuBG", hamburgerManager.ButtonCloseHamburgeMenuBG);
		ButtonIn(hamburger, "ButtonProfile", hamburgerManager.ButtonProfile);
		ButtonIn(hamburger, "ButtonSettings", hamburgerManager.ButtonSettings);
		ButtonIn(hamburger, "ButtonLeaderboards", hamburgerManager.ButtonLeaderboards);
		ButtonIn(hamburger, "ButtonAbout", hamburgerManager.ButtonAbout);
		ButtonIn(hamburger, "ButtonConditions", hamburgerManager.ButtonConditions);
		ButtonIn(hamburger, "ButtonRules", hamburgerManager.ButtonRules);

		GameObject profilePanel = Child(scene, "ProfilePanel", active: false);
		ProfileMenuManager profile = hamburgerManager.profile = profilePanel.AddComponent<ProfileMenuManager>();
		profile.avatar = Avatar(profilePanel);
		// One button per avatar sprite; the bound is read from the Avatars asset on each pass.
		for (int i = 0; i < Resources.Load<Avatars>("Avatars").sprites.Length; i++)
		{
			// The copy is needed because every lambda would otherwise capture the same loop
			// variable. With 3 sprites, all three buttons would then pass 3, one past the last
			// avatar.
			int index = i;
			ButtonIn(profilePanel, "ButtonSelectAvatar" + i, () => profile.ButtonSelectAvatar(index));
		}
		ButtonIn(profilePanel, "ButtonSave", profile.ButtonSave);
		ButtonIn(profilePanel, "ButtonAddEmail", profile.ButtonAddEmail);
		ButtonIn(profilePanel, "ButtonFacebook", profile.ButtonFacebook);

		GameObject settingsPanel = Child(scene, "SettingsPanel", active: false);
		hamburgerManager.settings = settingsPanel.AddComponent<SettingsPanelManager>();
		ButtonIn(settingsPanel, "ButtonLogout", hamburgerManager.settings.ButtonLogout);

		hamburgerManager.text = Child(scene, "TextPanel", active: false).AddComponent<TextPanelManager>();

		scene.SetActive(true);
	}
}
