using UnityEngine;

// The login screen, where the splash sends a player who is not logged in: the login manager and its four buttons.
public static partial class Scenes
{
	static partial void Login()
	{
		GameObject scene = new GameObject("Login");
		scene.SetActive(false);
		LoginManager manager = scene.AddComponent<LoginManager>();
		ButtonIn(scene, "ButtonPlayAsGuest", manager.ButtonPlayAsGuest);
		ButtonIn(scene, "ButtonLoginWithEmail", manager.ButtonLoginWithEmail);
		ButtonIn(scene, "ButtonRegisterWithEmail", manager.ButtonRegisterWithEmail);
		ButtonIn(scene, "ButtonSignUpWithFacebook", manager.ButtonSignUpWithFacebook);
		scene.SetActive(true);
	}
}
