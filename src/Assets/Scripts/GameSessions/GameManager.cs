/*
 * Runs one timed word round. Awake reads the two round letters, blocks input and starts the intro.
 * When the intro calls OnEndIntro, this raises OnStartGame and starts ClockWork, which counts real
 * time down and toggles the final-seconds blink and music. At the end ClockWork sends analytics
 * and starts the outro, which calls ToEndRound. Meanwhile word updates set the current score,
 * dictionary checks enable the check button, and ButtonSubmitWord records new words. ToEndRound
 * writes the total and words, highest score first, into persistent data and loads the EndRound
 * scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class GameManager : MonoBehaviour
{
	public Button checkButton;
	private List<string> wordList;
	private string currentWord;
	private int currentScore;
	private int totalScore;
	public GameAnimationVisuals gameVisuals;
	public ClockVisuals clockVisuals;
	public GameObject fullScreenBlock;
	public int RoundLength;
	public int EditorRoundLength;
	public int finalSecondsLength;
	public AudioClip outroClip;
	public AudioClip mainThemeClip;

	private float _secondsRemaining;
	/// <summary>
	/// Every assignment, including += and -=, also redraws the clock.
	/// </summary>
	public float SecondsRemaining
	{
		get { return _secondsRemaining; }
		set
		{
			_secondsRemaining = value;
			clockVisuals.UpdateClockVisuals(_secondsRemaining);
		}
	}

	private List<WordScore> wordScore;
	public class WordScore
	{
		public string Word;
		public int Score;
		public WordScore(string word, int score)
		{
			Word = word;
			Score = score;
		}
	}
	private float prevWordTime;
	private float longestWordPause;
	private float lastWordPause;
	private Coroutine finalSecondsMusic;

	/// <summary>
	/// Set by the DoubleWordValue booster and applied in saveWord, so it affects scores computed
	/// after it is set.
	/// </summary>
	int multiplier = 1;

	public delegate void StartGame(string letter1, string letter2); //show the letters when the game starts
	public static event StartGame OnStartGame;
	public delegate void SubmitWord(int startIndex, int length, int scoreWord, int scoreTotal, bool doubleWord); //highlight the psotion when ane word is submitted + trigger effect
	public static event SubmitWord OnSubmitWord;
	public delegate void SubmitWordFinished();
	public static event SubmitWordFinished OnSubmitWordFinished; //after the word is submitted we call the function to resolve boosters that check every wordupdate, like free words and removal of letters

	/// <summary>
	/// Defaults used when neither multiplayer nor singleplayer data is present.
	/// </summary>
	string letter1 = "o";
	string letter2 = "l";

	private void Awake()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep; //never sleep during game and cutscene

		DictionaryManager.OnValidWord += OnValidWord;
		WordManager.OnUpdateWord += saveWord;
		BoostersManager.OnActiveBooster += OnActiveBooster;

		wordList = new List<string>();
		wordScore = new List<WordScore>();

		if (LetrzBackend.BackendGameModesUtils.IsMultiplayer(LetrzPersistentData.Instance.GameMode) &&
		   LetrzPersistentData.Instance.MultiplayerMatch != null)
		{
			string[] letters = LetrzPersistentData.Instance.MultiplayerMatch.MyTurnLetters;
			letter1 = letters[0];
			letter2 = letters[1];
		}
		else if (LetrzPersistentData.Instance.SingleplayerGame != null)
		{
			string[] letters = LetrzPersistentData.Instance.SingleplayerGame.LettersArray;
			letter1 = letters[0];
			letter2 = letters[1];
		}
		else if (Debug.isDebugBuild)
		{
			Debug.LogError("GAMEMANAGER; No match data found! This shouldnt happen in real life");
		}

		fullScreenBlock.SetActive(true);

		gameVisuals.StartIntroAnimation(letter1, letter2);
	}

	void Start()
	{
		// Shows the full round length before the countdown starts; SecondsRemaining itself stays
		// at 0 until ClockWork.
		clockVisuals.UpdateClockVisuals(RoundLength);
	}

	public void OnEndIntro()
	{
		if (OnStartGame != null) OnStartGame(letter1, letter2);
		fullScreenBlock.SetActive(false);
		StartCoroutine(ClockWork());
	}

	private void OnDestroy()
	{
		DictionaryManager.OnValidWord -= OnValidWord;
		WordManager.OnUpdateWord -= saveWord;
		BoostersManager.OnActiveBooster -= OnActiveBooster;
	}

	/// <summary>
	/// Score is the sum of letter values times the multiplier: values {2,3,1} with multiplier 2
	/// give 12.
	/// </summary>
	private void saveWord(string word, int[] values, int[] selected)
	{
		currentWord = word;
		currentScore = 0;
		foreach (var val in values)
		{
			currentScore += val * multiplier;
		}
	}

	private void OnValidWord(bool valid)
	{
		checkButton.interactable = valid;
	}

	public void ButtonSubmitWord()
	{
		string word = currentWord.Replace(".", string.Empty);

		// startIndex is the first non-'.' position: ".CAT." yields word "CAT" and startIndex 1. An
		// all-dot string leaves it at 0.
		int startIndex = 0;
		for (int i = 0; i < currentWord.Length; i++)
		{
			if (currentWord[i].ToString() != ".")
			{
				startIndex = i;
				break;
			}
		}

		bool isDoubleWord = false;

		// A duplicate is not added and does not change the total, but OnSubmitWord still fires
		// with isDoubleWord true.
		if (wordList.Contains(word)) //duplicate
		{
			isDoubleWord = true;
		}
		else //add the word to the score
		{
			wordList.Add(word);
			wordScore.Add(new WordScore(word, currentScore));
			SortWordScore();
			totalScore += currentScore;

			//Log the time between every word:
			float wordTime = Time.realtimeSinceStartup;
			// Stores the seconds left on the clock at the last new word, not a gap between words.
			lastWordPause = SecondsRemaining;
			// Gaps are measured in real time; prevWordTime is set when the clock starts, so the
			// first gap counts from round start.
			if(wordTime - prevWordTime > longestWordPause)
			{
				longestWordPause = wordTime - prevWordTime;
			}
			prevWordTime = wordTime;
		}

		if (OnSubmitWord != null) OnSubmitWord.Invoke(startIndex, word.Length, currentScore, totalScore, isDoubleWord);
		if (OnSubmitWordFinished != null) OnSubmitWordFinished.Invoke();

		GarraliaAudioManager.AudioManager.PlayClip(AudioListenerDontDestroy.buttonClickSFX);
	}

	/// <summary>
	/// Sorts ascending by score; ToEndRound reverses it to put the highest first.
	/// </summary>
	private void SortWordScore()
	{
        wordScore.Sort(delegate (WordScore a, WordScore b) {
            return a.Score.CompareTo(b.Score);
        });
	}

	/// <summary>
	/// Only DoubleWordValue and ExtraTime act here; keyboard and wordfield announcements fall
	/// through the switch.
	/// </summary>
	private void OnActiveBooster(LetrzBackend.BackendBoosterTypes boosterType, Boosters boosters, int bonusKeyboard, int bonusWordfield, Color highlight)
	{
		switch (boosterType)
		{
			case LetrzBackend.BackendBoosterTypes.DoubleWordValue:
				multiplier = boosters.boosters[boosters.GetBooster(boosterType)].multiplier;
				break;
			case LetrzBackend.BackendBoosterTypes.ExtraTime:
				SecondsRemaining += boosters.boosters[boosters.GetBooster(boosterType)].duration;
				break;
		}
	}

	private System.Collections.IEnumerator ClockWork()
	{
		// += because OnStartGame runs just before this coroutine, and an ExtraTime booster may
		// already have added time.
		SecondsRemaining += RoundLength;
		//start a new countdown
		float lastTime = Time.realtimeSinceStartup;
		bool finalSeconds = false;
		prevWordTime = lastTime;

		float matchStart = Time.realtimeSinceStartup;

		while (SecondsRemaining > 0)
		{
			// Uses real time, so the countdown is unaffected by Time.timeScale.
			SecondsRemaining -= (Time.realtimeSinceStartup - lastTime);
			lastTime = Time.realtimeSinceStartup;

			if (finalSeconds == false)
			{
				// With finalSecondsLength 10, dropping under 10 s starts the blink and the delayed
				// music. If extra time lifts the clock back to 10 s or more, both stop and the
				// INTRO track fades out.
				if (SecondsRemaining < finalSecondsLength)
				{
					finalSeconds = true;
					clockVisuals.StartFinalSeconds();
					finalSecondsMusic = StartCoroutine(PlayMusicAfterWait());
				}
			}
			else
			{
				if (SecondsRemaining >= finalSecondsLength)
				{
					finalSeconds = false;
					clockVisuals.StopFinalSeconds();
					StopCoroutine(finalSecondsMusic);
					GarraliaAudioManager.AudioManager.FadeOutTrack("INTRO", 0.5f, 0);
				}
			}

			yield return new WaitForEndOfFrame();
		}

		clockVisuals.ClearClock();

		if (Debug.isDebugBuild)Debug.Log("GAME OVER");

		int wordCount = wordList.Count;
		float matchLength = Time.realtimeSinceStartup - matchStart;

		//SEND ANALYTICS:
		Dictionary<string, object> eventParams = new Dictionary<string, object>();
		eventParams.Add("NumberOfWords", wordCount);
		// Whole seconds per word, truncated; 0 when no words were played avoids dividing by zero.
		eventParams.Add("AverageWordtime", wordCount > 0 ? (int)(matchLength / wordCount) : 0);
		eventParams.Add("LongestPause", (int)(longestWordPause));
		eventParams.Add("LastWordPause", (int)(lastWordPause));
		Analytics.CustomEvent("EndRoundStats", eventParams);
	
		// Blocks input again for the outro.
		fullScreenBlock.SetActive(true);

		gameVisuals.StartOutroAnimation();
	}

	private System.Collections.IEnumerator PlayMusicAfterWait()
	{
		// The outro music begins 1.55 s after final seconds start and fades in over 2 s.
		yield return new WaitForSeconds(1.55f);
		GarraliaAudioManager.AudioManager.PlayClip(outroClip, "INTRO");
		GarraliaAudioManager.AudioManager.FadeInTrack("INTRO", 2,0);
	}

	public void ToEndRound()
	{
		Screen.sleepTimeout = SleepTimeout.SystemSetting; //enable sleeptimeout at endround

		if (LetrzBackend.BackendGameModesUtils.IsMultiplayer(LetrzPersistentData.Instance.GameMode))
		{
			//build result
			LetrzBackend.BackendMatchRoundPlayerData m = new LetrzBackend.BackendMatchRoundPlayerData();
			m.Score = totalScore;
			m.PlayedWords = new LetrzBackend.BackendMatchRoundPlayerData.WordData[wordScore.Count];

			// Reverses the list in place, turning the ascending sort into highest score first.
			wordScore.Reverse();
			for (int i = 0; i < wordScore.Count; i++)
			{
				m.PlayedWords[i] = new LetrzBackend.BackendMatchRoundPlayerData.WordData(wordScore[i].Word, wordScore[i].Score);

				//check to see if the words are in the right order:
				if(Debug.isDebugBuild)Debug.Log("Word:" + wordScore[i].Word + " Score:" + wordScore[i].Score);
			}

			LetrzPersistentData.Instance.MultiplayerRoundData = m;
		}
		else
		{
			// Singleplayer updates the existing game object held in persistent data rather than
			// creating a new one.
			LetrzBackend.BackendSingleplayerGame m = LetrzPersistentData.Instance.SingleplayerGame;
			m.Score = totalScore;
			m.PlayedWords = new LetrzBackend.BackendSingleplayerGame.WordData[wordScore.Count];

			wordScore.Reverse();
			for (int i = 0; i < wordScore.Count; i++)
			{
				m.PlayedWords[i] = new LetrzBackend.BackendSingleplayerGame.WordData(wordScore[i].Word, wordScore[i].Score);

				//check to see if the words are in the right order:
				if (Debug.isDebugBuild) Debug.Log("Word:" + wordScore[i].Word + " Score:" + wordScore[i].Score);
			}

		}

		// Restarts the looping main theme on the BGM track that the intro faded out.
		GarraliaAudioManager.AudioManager.PlayClip(mainThemeClip, "BGM", 1, true);
		GarraliaAudioManager.AudioManager.FadeInTrack("BGM", 1f, 0); 
		SceneSwitchManager.instance.SceneSwitch("EndRound");
	}
}
