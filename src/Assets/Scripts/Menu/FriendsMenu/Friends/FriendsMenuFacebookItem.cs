/*
 * Shows a Facebook user in the friends list with their full name above their display name, and
 * switches colors, visible objects and the select button depending on whether that user's ID is
 * already among the player's friends.
 */
using UnityEngine;
using UnityEngine.UI;
using LetrzBackend;

public class FriendsMenuFacebookItem : FriendsMenuItem
{
	[Header ("Facebook")]
	public Color addColor;
	public Color addSubColor;

	[Space]

	public Color addedColor;
	public Color addedSubColor;

	public Graphic[] coloredVisuals;
	public Graphic[] coloredSubVisuals;

	public GameObject[] addVisuals;
	public GameObject[] addedVisuals;

	public override void UpdateVisuals()
	{
		// The base call sets the name, avatar and an empty sub name; the lines below then
		// overwrite both texts.
		base.UpdateVisuals();

		// Set name
		nameText.text = (UserData as BackendFacebookUserData).FullName;
		subNameText.text = UserData.DisplayName;

		// Set add / added
		SetAddStatus(BackendPlayer.Instance.Friends.GetFriendWithID(UserData.ID) != null);
	}

	public void SetAddStatus(bool added)
	{
		// Set colors
		foreach (Graphic g in coloredVisuals)
		{
			// Null array entries are skipped.
			if (g)
			{
				g.color = (added) ? addedColor : addColor;
			}
		}

		foreach (Graphic g in coloredSubVisuals)
		{
			if (g)
			{
				g.color = (added) ? addedSubColor : addSubColor;
			}
		}

		// Set visuals avaiable / unavailable
		foreach (GameObject go in addVisuals)
		{
			if (go)
			{
				go.SetActive(!added);
			}
		}

		foreach (GameObject go in addedVisuals)
		{
			if (go)
			{
				go.SetActive(added);
			}
		}

		// Selecting stays possible only while the user is not yet a friend.
		selectButton.interactable = !added;
	}
}
