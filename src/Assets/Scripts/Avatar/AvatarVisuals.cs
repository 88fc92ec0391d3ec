/*
 * Shows a user's avatar as a downloaded profile picture with a spinning loading indicator, a
 * built-in avatar sprite, or the guest sprite. AvatarController calls SetDirty whenever its user
 * changes, and SetDirty hides every element before choosing one path. The picture path starts an
 * asynchronous fetch. Its callback applies the result only if the controller still holds the same
 * user, so a late reply for an earlier user is dropped.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using LetrzBackend;

public class AvatarVisuals : MonoBehaviour
{
	public AvatarController controller;

	[Space(8)]
	public Image avatarImage;

	[Space(8)]
	public RawImage pictureHolder;
	public AspectRatioFitter pictureFitter;
	public GameObject pictureLoading;
	public GameObject pictureMissing;

    private static Avatars avatars;
    /// <summary>
    /// Loads the Avatars resource on first access and caches it for every instance.
    /// </summary>
    public static Avatars Avatars
    {
        get
        {
            if (avatars == null)
                avatars = Resources.Load<Avatars>("Avatars");
            return avatars;
        }
    }


    public void SetDirty()
	{
		avatarImage.gameObject.SetActive(false);
		pictureHolder.gameObject.SetActive(false);
		pictureLoading.SetActive(false);
		pictureMissing.SetActive(false);

		BackendUserData userData = controller.UserData;
		if(userData != null)
		{
			// A picture is fetched when the forced avatar type has one or when the user has a
			// picture; otherwise a non-negative Avatar value picks a sprite and a negative one
			// falls back to guest.
			if((controller.forceAvatar && userData.HasPictureForAvatar(controller.forceAvatarType))
				|| userData.HasPicture)
			{
                SetProfilePicture();
			}
			else if(userData.Avatar >= 0)
			{
				SetAvatarTo((int)userData.Avatar);
			}
			else
			{
				SetAvatarToGuest();
			}
		}
		else
		{
			SetAvatarToGuest();
		}
	}

    void SetProfilePicture()
    {
        pictureLoading.SetActive(true);

        // Stops the spinner of any earlier request before starting a new one; a coroutine cannot
        // be started on an inactive object, hence the check.
        StopAllCoroutines();

        if(gameObject.activeInHierarchy)
            StartCoroutine(StartLoadingAnimation());

        BackendUserData userData = controller.UserData;
        BackendUserAvatars avatar = userData.Avatar;

        if ( controller.forceAvatar )
        {
            avatar = controller.forceAvatarType;
        }

        // A failed fetch goes to the same handler with a null texture, which shows the
        // missing-picture marker.
        userData.GetPicture(avatar, true, HandleGetUserProfilePicture, (error) => {
            HandleGetUserProfilePicture(userData, null); }
        );
    }

    void HandleGetUserProfilePicture( BackendUserData userData, Texture picture )
    {
        if(userData == controller.UserData)
		{
            if (picture != null && pictureHolder)
            {
                pictureHolder.texture = picture;
                pictureHolder.gameObject.SetActive(true);

                // Matches the fitter to the texture's shape: for example, 400x200 gives 2.
                pictureFitter.aspectRatio = (float)picture.width / (float)picture.height;
            }
            else if (pictureMissing)
            {
                pictureMissing.SetActive(true);
            }

            if (pictureLoading)
            {
                pictureLoading.SetActive(false);
            }
        }

        // Uses Unity's destroyed-object check, since the reply may arrive after this component is
        // gone; this also ends the spinner.
        if(this != null)
            StopAllCoroutines();
    }
	
	void SetAvatarTo( int index )
	{
		avatarImage.sprite = Avatars.sprites[(int)controller.UserData.Avatar];
            
        avatarImage.gameObject.SetActive(true);
	}

    void SetAvatarToGuest()
    {
		avatarImage.sprite = Avatars.guest;

        avatarImage.gameObject.SetActive(true);
	}

    /// <summary>
    /// Turns the first child by -36 degrees every 0.07 seconds, which is ten steps or about 0.7
    /// seconds per full turn, until coroutines are stopped.
    /// </summary>
    IEnumerator StartLoadingAnimation()
    {
        Transform t = pictureLoading.transform.GetChild(0);
        while (true)
        {
            t.Rotate(Vector3.forward, -36.0f);
            yield return new WaitForSeconds(0.07f);
        }
    }
}
