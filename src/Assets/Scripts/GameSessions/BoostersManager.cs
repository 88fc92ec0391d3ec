/*
 * When a round starts in a game mode that supports boosters, this collects the local player's
 * boosters and announces each one through the static OnActiveBooster event. In a multiplayer match
 * they come from the current round's data; with no match, only the editor falls back to the
 * inspector list. Keyboard and wordfield boosters then run endless coroutines. Each cycle picks a
 * random key or board slot, announces it, raises OnDeActiveBooster shortly before its duration
 * ends, and then announces a cleared (-1) position. The slot a coroutine does not target is always
 * passed as -99.
 */
using UnityEngine;
using LetrzBackend;

public class BoostersManager : MonoBehaviour
{
	public Boosters boosters;
	public LetrzBackend.BackendBoosterTypes[] debugMyBoosters;
	private LetrzBackend.BackendBoosterTypes[] myBoosters;
	public Color highlightColor;

	/// <summary>
	/// bonusKeyboard and bonusWordfield carry the selected key and board indices; the first
	/// announcement for every booster passes -1 for both.
	/// </summary>
	public delegate void ActiveBooster(LetrzBackend.BackendBoosterTypes boosterType, Boosters boosters, int bonusKeyboard, int bonusWordfield, Color highlight);
	public static event ActiveBooster OnActiveBooster;
	public delegate void DeActiveBooster(LetrzBackend.BackendBoosterTypes boosterType);
	public static event DeActiveBooster OnDeActiveBooster;

	void Awake()
	{
		GameManager.OnStartGame += OnStartGame;
	}

	void OnDestroy()
	{
		GameManager.OnStartGame -= OnStartGame;
	}

	private void OnStartGame(string letter1, string letter2)
	{
		// Returning here leaves myBoosters untouched and starts no coroutines for this round.
		if (!BackendGameModesUtils.AreBoostersSupported(LetrzPersistentData.Instance.GameMode)) return;

		//find data
		if (LetrzPersistentData.Instance.MultiplayerMatch != null)
		{
			myBoosters = LetrzPersistentData.Instance.MultiplayerMatch.CurrentRound.GetDataOfPlayer(LetrzPersistentData.Instance.MultiplayerMatch.MyPlayer).Boosters;
		}
		else
		{
			if (Application.isEditor)
				myBoosters = debugMyBoosters;

			if (Debug.isDebugBuild)
				Debug.LogError("BOOSTERS; No match data found! This shouldnt happen in real life");
		}

		//activate boosters:
		foreach (BackendBoosterTypes booster in myBoosters)
		{
			// Every booster is announced once up front, so listeners can apply boosters that get
			// no coroutine here, such as DoubleWordValue and ExtraTime.
			if (OnActiveBooster != null) OnActiveBooster(booster, boosters, -1, -1, highlightColor);

			// id indexes boosters.boosters, which holds the delay, duration and feedback timings
			// used below.
			int id = boosters.GetBooster(booster);
			switch (booster)
			{
				case BackendBoosterTypes.DoubleWordValue:
					break;
				case BackendBoosterTypes.KeyboardBonus:
					StartCoroutine(KeyboardBooster(booster
							, boosters.boosters[id].delay
							, boosters.boosters[id].duration
							, boosters.boosters[id].feedback
						));
					break;
				case BackendBoosterTypes.ExtraTime:
					break;
				case BackendBoosterTypes.FreeWords:
					break;
				case BackendBoosterTypes.WordfieldBonus:
					StartCoroutine(WordfieldBooster(booster
							, boosters.boosters[id].delay
							, boosters.boosters[id].duration
							, boosters.boosters[id].feedback
						));
					break;
				default:
					break;
			}
		}
	}

	private System.Collections.IEnumerator WordfieldBooster(LetrzBackend.BackendBoosterTypes booster, float delay, float duration, float feedback)
	{
		int currentlySelected = -1;
		int newSelected = -1;
		while (true)
		{
			yield return new WaitForSeconds(delay);

			// Redraws until the index differs from the last pick; both start at -1, so the first
			// pass always draws. Random.Range with ints excludes the maximum, giving 0 to
			// BOARDLENGTH-1.
			while(currentlySelected == newSelected)
			{
				//find a new index
				newSelected = Random.Range(0, WordManager.BOARDLENGTH);
			}
			currentlySelected = newSelected;
			if (Debug.isDebugBuild) Debug.LogWarning("WordfieldBooster:" + currentlySelected);
			if (OnActiveBooster != null) OnActiveBooster(booster, boosters, -99, currentlySelected, highlightColor);

			// Duration includes the feedback time; with duration 5 and feedback 1, the slot stays
			// highlighted 4 s, deactivation is raised, and 1 s later the position is cleared.
			yield return new WaitForSeconds(duration - feedback);

			if (OnDeActiveBooster != null) OnDeActiveBooster(booster);
			yield return new WaitForSeconds(feedback);
			if (OnActiveBooster != null) OnActiveBooster(booster, boosters, -99, -1, highlightColor);
		}
	}

	private System.Collections.IEnumerator KeyboardBooster(LetrzBackend.BackendBoosterTypes booster, float delay, float duration, float feedback)
	{
		int currentlySelected = -1;
		int newSelected = -1;
		while(true)
		{
			yield return new WaitForSeconds(delay);

			// Same redraw rule as the wordfield loop, over 26 keys numbered 0 to 25.
			while (currentlySelected == newSelected)
			{
				//find a new index
				newSelected = Random.Range(0, 26);
			}
			currentlySelected = newSelected;

			if (OnActiveBooster != null) OnActiveBooster(booster, boosters, currentlySelected, -99, highlightColor);

			yield return new WaitForSeconds(duration - feedback);

			if (OnDeActiveBooster != null) OnDeActiveBooster(booster);
			yield return new WaitForSeconds(feedback);
			if (OnActiveBooster != null) OnActiveBooster(booster, boosters, -1, -99, highlightColor);
		}
	}
}
