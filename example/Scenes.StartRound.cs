using LetrzBackend;
using UnityEngine;
using UnityEngine.UI;

// Before a turn: the header, both players, the boosters panel with its toggles and the start/cancel buttons, and the
// game modes' own panels (choosing the letters, the Blitz demo). Built switched off with its references set, then
// switched on, as a loaded scene wakes.
public static partial class Scenes
{
	static partial void StartRound()
	{
		GameObject scene = new GameObject("StartRound");
		scene.SetActive(false);

		Header(scene);

		GameObject root = Child(scene, "StartRound");
		StartRoundManager manager = root.AddComponent<StartRoundManager>();
		StartRoundVisuals visuals = root.AddComponent<StartRoundVisuals>();
		manager.visuals = visuals;
		manager.doubleLetterPerLanguage = new[] { Resources.Load<DoubleLetter>("DoubleLetter-NL"), Resources.Load<DoubleLetter>("DoubleLetter-EN") };
		visuals.manager = manager;
		visuals.avatars = Resources.Load<Avatars>("Avatars");
		visuals.myImage = Avatar(root, "MyAvatar");
		visuals.theirImage = Avatar(root, "TheirAvatar");

		// the boosters panel: one toggle a booster, and the buttons that start or cancel the turn
		manager.boostersPanel = Child(root, "BoostersPanel");
		manager.boosters = BoosterIcons(manager.boostersPanel);
		foreach (BoosterToggle toggle in manager.boosters)
			toggle.gameObject.AddComponent<Button>().onClick.AddListener(toggle.Button_ToggleState);
		ButtonIn(manager.boostersPanel, "StartButton", visuals.Button_StartTurn);
		ButtonIn(root, "CancelButton", visuals.Button_CancelTurn);

		// the game modes' panels
		manager.gameModeManagersContainer = Child(root, "GameModes");
		GameObject selectLetters = Child(manager.gameModeManagersContainer, "SelectLetters");
		StartRoundSelectLettersManager letters = selectLetters.AddComponent<StartRoundSelectLettersManager>();
		letters.gameMode = BackendGameModes.SelectLettersMultiplayer;
		letters.startRoundManager = manager;
		letters.visuals = selectLetters.AddComponent<StartRoundSelectLettersVisuals>();
		letters.visuals.manager = letters;
		SelectLetterLettersScroller Scroller(string name)
		{
			SelectLetterLettersScroller scroller = Child(selectLetters, name).AddComponent<SelectLetterLettersScroller>();
			scroller.itemPrefab = Child(scroller.itemsContainer.gameObject, "Letter");
			Child(scroller.itemPrefab, "Text").AddComponent<Text>();
			scroller.snapVelocityThreshold = 50;
			scroller.snapTweenDuration = 0.2f;
			return scroller;
		}
		letters.letterScroller1 = Scroller("Letter1");
		letters.letterScroller2 = Scroller("Letter2");
		ButtonIn(selectLetters, "ContinueButton", letters.ButtonContinue);

		GameObject blitz = Child(manager.gameModeManagersContainer, "Blitz");
		StartRoundBlitzManager blitzManager = blitz.AddComponent<StartRoundBlitzManager>();
		blitzManager.gameMode = BackendGameModes.BlitzSingleplayer;
		StartRoundBlitzTutorial tutorial = blitz.AddComponent<StartRoundBlitzTutorial>();
		tutorial.progressBar = Child(blitz, "ProgressBar").AddComponent<BlitzProgressBar>();
		tutorial.levelUpSeconds = Child(blitz, "LevelUpSeconds").AddComponent<BlitzLevelUpSeconds>();
		tutorial.startDelay = 0.5f;
		tutorial.wordPlaceInterval = 0.6f;
		tutorial.replayDelay = 2;
		ButtonIn(blitz, "ContinueButton", blitzManager.ButtonContinue);

		scene.SetActive(true);
	}
}
