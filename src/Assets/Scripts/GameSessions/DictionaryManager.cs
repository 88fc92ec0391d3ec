/*
 * On every word update, strips the '.' placeholders, uppercases the result and reports through
 * OnValidWord whether the scrambler's wordlist contains it.
 */
using UnityEngine;

using LetrzBackend;

public class DictionaryManager : MonoBehaviour
{
	public delegate void ValidateWord(bool valid);
	public static event ValidateWord OnValidWord;

	public LetrzScrambler scrambler;

	private void Awake()
	{
		WordManager.OnUpdateWord += OnCheckWord;
	}

	private void OnDestroy()
	{
		WordManager.OnUpdateWord -= OnCheckWord;
	}

	private void OnCheckWord(string currentWord, int[] values, int[] selected)
	{
		//check wether the word is valid:
		string word = currentWord.Replace(".", string.Empty);
		// Uppercasing lets mixed-case input match the wordlist lookup.
		word = word.ToUpper();
		if (OnValidWord != null)
			OnValidWord.Invoke(WordDictionaryData.IsWordInWordlist(scrambler, word));
	}
}
