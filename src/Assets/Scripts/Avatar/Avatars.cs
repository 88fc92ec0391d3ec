using UnityEngine;

public class Avatars : ScriptableObject
{
	// the avatars a player can pick, by BackendUserAvatars value (0 and up)
	public Sprite[] sprites;
	public Sprite guest;
}
