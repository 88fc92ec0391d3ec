using System;
using UnityEngine;
using UnityEngine.UI;
using LetrzBackend;

/// <summary>
/// Row in the friends list. Clicks are passed on through OnSelect and OnDelete, each with this item
/// as the argument.
/// </summary>
public class FriendsMenuItem : MonoBehaviour
{
	public AvatarController avatar;
	public Text nameText;
	public Text subNameText;

	public Button selectButton;
	public Button deleteButton;

	[Space]

	public Graphic[] coloredGraphics;
	public Color evenColor;
	public Color oddColor;

	[Space]

	public Color deleteButtonEvenColor;
	public Color deleteButtonOddColor;

	/// <summary>
	/// Userdata for this item
	/// </summary>
	BackendUserData userData;

	/// <summary>
	/// Is this item even?
	/// </summary>
	bool isEven;

	/// <summary>
	/// Delegate handler used for <see cref="OnSelect"/> <see cref="OnDelete"/> events.
	/// </summary>
	public delegate void FriendsMenuItemDelegate(FriendsMenuItem item);

	/// <summary>
	/// Gets called when the player selected this item
	/// </summary>
	public event FriendsMenuItemDelegate OnSelect;

	/// <summary>
	/// Gets called when the player deleted this item
	/// </summary>
	public event FriendsMenuItemDelegate OnDelete;

	#region UserData Property

	/// <summary>
	/// User data for this item
	/// </summary>
	public BackendUserData UserData
	{
		get { return userData; }
		// A null value is stored but the visuals are not redrawn, because UpdateVisuals
		// dereferences UserData.
		set
		{
			userData = value;

			if (userData != null)
			{
				UpdateVisuals();
			}
		}
	}

	/// <summary>
	/// Is this item even?
	/// </summary>
	public bool IsEven
	{
		get { return isEven; }
		// Alternates row colours. deleteButton must be assigned and carry an Image component.
		set
		{
			isEven = value;

			foreach (Graphic graphic in coloredGraphics)
			{
				graphic.color = ((isEven) ? evenColor : oddColor);
			}

			deleteButton.GetComponent<Image>().color = ((isEven) ? deleteButtonEvenColor : deleteButtonOddColor);
		}
	}

	#endregion

	/// <summary>
	/// Called by Unity
	/// </summary>
	void Awake()
	{
		if (selectButton)
		{
			// Listeners are added once, in Awake. Each click plays the sound first, then raises
			// the event only if it has subscribers.
			selectButton.onClick.AddListener(() =>
			{
				GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);

				// Notify
				if (OnSelect != null)
				{
					OnSelect(this);
				}
			});
		}

		if (deleteButton)
		{
			deleteButton.onClick.AddListener(() =>
			{
				GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);

				// Notify
				if (OnDelete != null)
				{
					OnDelete(this);
				}
			});
		}

		// Rows start with the delete button hidden; callers reveal it with ShowDeleteButton(true).
		ShowDeleteButton(false);
	}

	/// <summary>
	/// Updates the visuals
	/// </summary>
	public virtual void UpdateVisuals()
	{
		nameText.text = UserData.DisplayName;

		if (string.IsNullOrEmpty(UserData.DisplayName))
		{
			nameText.text = I2.Loc.LocalizationManager.GetTranslation("ProfileMenu/Guest");
		}

		// The base row leaves the sub name empty; subclasses may set it after calling this method.
		subNameText.text = string.Empty;
		avatar.UserData = UserData;
	}

	/// <summary>
	/// Should the delete button show?
	/// </summary>
	/// <param name="enabled"></param>
	public void ShowDeleteButton(bool enabled)
	{
		deleteButton.gameObject.SetActive(enabled);
	}
}
