using System;
using UnityEngine;
using LetrzBackend;

// The on-screen keyboard of a dictionary language: per layout its letter keys in row order, then the backspace key.
[CreateAssetMenu(fileName = "Keyboard", menuName = "Keyboard")]
public class Keyboard : ScriptableObject
{
	[Serializable]
	public class Letter
	{
		public string letter;
		public int value;
		public bool backspace;
	}

	[Serializable]
	public class Layout
	{
		public Letter[] letters;
		public int[] rows; // keys per row
	}

	public Layout[] layouts;

	private static Keyboard current;
	public static Keyboard Current {
		get {
			// the keyboard follows the loaded word list
			if (current == null)
				LoadCurrent(WordDictionaryData.LoadedLanguage);
			return current;
		}
	}

	public static void LoadCurrent(BackendDictionaryLanguages language)
	{
		current = Resources.Load<Keyboard>("Keyboard-" + language.ToShortString());
	}
}
