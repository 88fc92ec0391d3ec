using System;
using System.Collections.Generic;
using UnityEngine;

// The two letters a round can start with in one language: letter pairs with the number of words that hold the
// first letter and later the second (the lines of WordDictionaryCountLetterCombo's LetterCombos.txt).
[CreateAssetMenu(fileName = "DoubleLetter", menuName = "DoubleLetter")]
public class DoubleLetter : ScriptableObject
{
	[Serializable]
	public class Combo
	{
		public string letters;
		public int words;
	}

	public Combo[] combos;
	public int minimumWords = 1; // pairs in fewer words are too hard to play

	public string GetDoubleLetter()
	{
		List<string> playable = new List<string>();
		foreach (Combo combo in combos)
		{
			if (combo.words >= minimumWords)
				playable.Add(combo.letters);
		}
		return playable[UnityEngine.Random.Range(0, playable.Count)];
	}
}
