/*
 * Loads the scrambled word list of one language into a static dictionary used for word checks and
 * letter-pair searches. StartLoadingDictionary records the language and runs FillWordList on a
 * hidden persistent helper object. That coroutine loads the scrambler and word list asset, splits
 * the text on a worker thread, then fills the dictionary in time-sliced batches while
 * IsProcessingWordList stays true. Reading LoadedLanguage or IsProcessingWordList while nothing is
 * loaded starts loading English as a side effect.
 */
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using UnityEngine;
using System.Collections;
using Debug = UnityEngine.Debug;

/// <summary>
/// Empty component that exists only to host the loading coroutine.
/// </summary>
public class DictionaryHelper : MonoBehaviour {

}

public static class WordDictionaryData 
{
	private static TextAsset wordlistEncrypted;

	/// <summary>
	/// Callers poll this while waiting; an empty list with no load in progress triggers an English
	/// load first.
	/// </summary>
	public static bool IsProcessingWordList {
		get {
			// safety in case we do not leave the popup from the last round across the scene
			if(isProcessingWordList == false && wordList.Count == 0)
			{
				Debug.LogError("LOADING DEFAULT ENGLISH DICTIONARY!");
				StartLoadingDictionary(LetrzBackend.BackendDictionaryLanguages.English);
			}

			return isProcessingWordList;
		}
	}

    /// <summary>
    /// The value is -1 until a load starts, and reading it then starts English loading.
    /// </summary>
    public static LetrzBackend.BackendDictionaryLanguages LoadedLanguage {
		get {
            if (loadedLanguage < 0 || (isProcessingWordList == false && wordList.Count == 0))
			{
				Debug.LogError("LOADING DEFAULT ENGLISH DICTIONARY!");
				StartLoadingDictionary(LetrzBackend.BackendDictionaryLanguages.English);
			}
			return loadedLanguage;
		}
	}

	private static DictionaryHelper instance = null;

	/// <summary>
	/// The language is recorded when loading begins, so a second call for the same language during
	/// loading returns early.
	/// </summary>
	public static void StartLoadingDictionary(LetrzBackend.BackendDictionaryLanguages languageToLoad)
    {
		if(loadedLanguage == languageToLoad)
		{
			Debug.Log("[WordList] Dictionary not loading, as it is already current: " + languageToLoad);
			return;
		}

        if (instance == null)
        {
            instance = new GameObject("[Word Dictionary Helper]").AddComponent<DictionaryHelper>();
            // Unity applies this to the helper's game object.
            GameObject.DontDestroyOnLoad(instance);
        }
        else
        {
            // Stop running previous version of this coroutine
            instance.StopAllCoroutines();
        }

		Keyboard.LoadCurrent (languageToLoad);
        instance.StartCoroutine(FillWordList(languageToLoad));
    }

	/// <summary>
	/// Indexed by the enum's integer value, so the order here must follow
	/// BackendDictionaryLanguages.
	/// </summary>
	private static string[] assetPath = new string[]{ "WordList-encrypted-NL", "WordList-encrypted-EN" };
	private static string scramblerPath = "LetrzScrambler";

	/// <summary>
	/// Keys are scrambled words; the byte value is not used.
	/// </summary>
	private static Dictionary<string, byte> wordList = new Dictionary<string, byte>();
	private static Thread splitWordListThread = null;
	/// <summary>
	/// Written by the worker thread and read by the coroutine once that thread has finished.
	/// </summary>
	private static string[] wordsForHashSet = null;
	private static bool isProcessingWordList = false;
    private static LetrzBackend.BackendDictionaryLanguages loadedLanguage = (LetrzBackend.BackendDictionaryLanguages)(-1);

	private static IEnumerator FillWordList(LetrzBackend.BackendDictionaryLanguages languageToLoad)
	{
        isProcessingWordList = true;
		loadedLanguage = languageToLoad;

        PlayerPrefs.SetInt("WORDLIST_LANGUAGE_CODE", (int)languageToLoad);
		PlayerPrefs.Save ();

		Debug.Log("[WordList] Loading language " + languageToLoad);
		
        yield return null;
		isProcessingWordList = true;
		// A thread left over from an interrupted load still writes wordsForHashSet, so the new
		// split must wait for it.
		while(splitWordListThread != null && splitWordListThread.IsAlive == true)
		{
			yield return null;
		}

		Application.backgroundLoadingPriority = UnityEngine.ThreadPriority.BelowNormal;
		// Load Scrambler
        ResourceRequest requestScrambler = Resources.LoadAsync(scramblerPath);
        yield return requestScrambler;

        LetrzScrambler scrambler = requestScrambler.asset as LetrzScrambler;
        
		// Load Dictionary
        ResourceRequest requestDictionary = Resources.LoadAsync(assetPath[(int)languageToLoad]);
		yield return requestDictionary;

		TextAsset textAsset = requestDictionary.asset as TextAsset;
		string fileText = textAsset.text;

		// Splitting runs off the main thread; the coroutine polls IsAlive each frame.
		splitWordListThread = new Thread(() => ThreadSplitStringIntoWords(scrambler, fileText));
		splitWordListThread.Start();
		while(splitWordListThread.IsAlive == true)
		{
			yield return null;
		}

		wordList = new Dictionary<string, byte> (wordsForHashSet.Length);

		Stopwatch fillStopWatch = new Stopwatch();
		fillStopWatch.Start ();
		int wordcount = wordsForHashSet.Length;
        for (int i = 0; i < wordcount; i++)
        {
            // Dictionary.Add throws on a repeated key, which would end the coroutine with
            // IsProcessingWordList still true; with StringSplitOptions.None, empty entries are
            // kept too.
            wordList.Add(wordsForHashSet[i], 0);


			// Every 5 words, check how long we've been running, and 
			// give a yield every 30 milliseconds.
			if(i % 5 == 0 && fillStopWatch.ElapsedMilliseconds >= 30)
			{
				fillStopWatch.Stop();
				fillStopWatch.Reset();

				yield return null;
				fillStopWatch.Start();
			}
        }
		wordsForHashSet = null; // to properly GC it

		isProcessingWordList = false;

		Debug.Log("[WordList] Loaded language " + languageToLoad);

		// after finishing this wordlist, close down the helper object
		GameObject.Destroy(instance.gameObject);
	}

	private static void ThreadSplitStringIntoWords(LetrzScrambler scrambler, string input)
	{
		wordsForHashSet = input.Split (new string[]{ scrambler.delimiter }, System.StringSplitOptions.None);		
	}

    /// <summary>
    /// Scrambles both letters with each word's own key, so matching happens on scrambled text, and
    /// adds unscrambled hits to words. Stops once words holds 500 entries.
    /// </summary>
    public static IEnumerator WordsContainingLetters(LetrzScrambler scrambler, string letter1, string letter2, List<string> words)
    {
		int cap = 500;
		// check if things are loading properly
		int addCount = 0;

        // Copies the keys so a new wordList assigned during a yield cannot break the loop.
        List<string> wordListList = new List<string>(wordList.Keys);
		foreach(string word in wordListList)
		{
            LetrzScrambler.Key key = scrambler.GetKey(word);

            string l1 = scrambler.Scramble(key, letter1);
            string l2 = scrambler.Scramble(key, letter2);

			if(WordContainsLetters(word, l1, l2))
			{
				words.Add(scrambler.Unscramble(key, word));
				if(addCount++ >= cap)
				{
					addCount = 0;
					yield return null;
				}

				if(words.Count >= cap)
					break;
			}
		}
	}

	/// <summary>
	/// True when the first occurrence of letter1 lies before the last occurrence of letter2:
	/// "TABLE" with A and E gives 1 &lt; 4, while "EAT" gives 1 &lt; 0, which is false.
	/// </summary>
	private static bool WordContainsLetters(string word, string letter1, string letter2)
	{
		int indexOfLetter1 = word.IndexOf(letter1);
		if(indexOfLetter1 == -1) return false;

		// check if the second letter comes after the first
		int indexOfLetter2 = word.LastIndexOf(letter2);
		if(indexOfLetter2 == -1) return false;
		
		// if we've found one that's correct, return.
		if(indexOfLetter1 < indexOfLetter2)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Keys are stored scrambled, so the word is scrambled before the lookup.
	/// </summary>
	public static bool IsWordInWordlist(LetrzScrambler scrambler, string word)
    {
		return wordList.ContainsKey (EncryptWord(scrambler, word));
	}

    public static string EncryptWord(LetrzScrambler scrambler, string str)
    {
        return scrambler.Scramble(str);
    }

    public static string DecryptWord(LetrzScrambler scrambler, string str)
    {
        return scrambler.Unscramble(str);
    }
}
