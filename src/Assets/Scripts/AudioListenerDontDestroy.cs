/*
 * Keeps its object alive across scene loads and exposes the inspector-assigned click clip
 * statically.
 */
using UnityEngine;

public class AudioListenerDontDestroy : MonoBehaviour {

	public static AudioClip buttonClickSFX;

	public AudioClip buttonClick;

	private void Awake()
	{
		DontDestroyOnLoad(this.gameObject);
		buttonClickSFX = buttonClick;
	}
}
