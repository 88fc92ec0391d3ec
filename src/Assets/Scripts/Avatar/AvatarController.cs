/*
 * Holds the user whose avatar is shown; assigning UserData makes the linked AvatarVisuals rebuild
 * at once.
 */
using UnityEngine;
using LetrzBackend;

public class AvatarController : MonoBehaviour
{
	public AvatarVisuals visuals;

	private BackendUserData userData;

	public BackendUserData UserData
	{
		get
		{
			return userData;
		}
		set
		{
			userData = value;
			visuals.SetDirty();
		}
	}

	/// <summary>
	/// When set, the picture check and the fetch use forceAvatarType instead of the user's own
	/// avatar value.
	/// </summary>
	public bool forceAvatar;
	public BackendUserAvatars forceAvatarType;
}
