using UnityEngine;
using UnityEngine.UI;

// The login screen, where the splash sends a player who is not logged in: the login manager and its four buttons.
public static partial class Scenes
{
	static partial void Login()
	{
		GameObject scene = new GameObject("Login");
		scene.SetActive(false);
		LoginManager manager = scene.AddComponent<LoginManager>();
		void ButtonIn(string name, UnityEngine.Events.UnityAction onClick)
		{
			GameObject g = new GameObject(name);
			g.AddComponent<RectTransform>();
			g.transform.SetParent(scene.transform, false);
			g.AddComponent<Button>().onClick.AddListener(onClick);
		}
		ButtonIn("ButtonPlayAsGuest", manager.ButtonPlayAsGuest);
		ButtonIn("ButtonLoginWithEmail", manager.ButtonLoginWithEmail);
		ButtonIn("ButtonRegisterWithEmail", manager.ButtonRegisterWithEmail);
		ButtonIn("ButtonSignUpWithFacebook", manager.ButtonSignUpWithFacebook);
		scene.SetActive(true);
	}
}
