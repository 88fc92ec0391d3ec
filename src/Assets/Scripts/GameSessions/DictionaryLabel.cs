/*
 * Puts the localized name of the session's dictionary language into a Text label once at Start;
 * Reset fills the label from the same object.
 */
using UnityEngine;
using UnityEngine.UI;

using LetrzBackend;

public class DictionaryLabel : MonoBehaviour
{
	public Text label;
	
	private void Reset()
	{
		label = GetComponent<Text>();
	}
	
	private void Start()
	{
		label.text = BackendDictionaryLanguagesUtils.ToLocalizedString(LetrzPersistentData.Instance.DictionaryLanguage);
	}
}
