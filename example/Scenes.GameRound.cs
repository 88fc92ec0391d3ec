/*
 * Builds the GameRound scene's object tree under one root that stays switched off until the end.
 * No component wakes while its fields are still unset, and the final SetActive(true) wakes them
 * all together. GameManager sits at the centre: the intro animation, the clock's skip-time script
 * and BlitzGameManager point back to it, and it points to the intro and clock visuals. The key
 * template sits under a switched-off Prefabs child, so it never shows or wakes as a key itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The word round: the players' header, the clock, the intro, the word field above the keyboard, the boosters and the
// Blitz level bar. Built switched off with its references set, then switched on, as a loaded scene wakes.
public static partial class Scenes
{
	static partial void GameRound()
	{
		GameObject scene = new GameObject("GameRound");
		// AddComponent on an object that is inactive in the hierarchy holds back Awake and
		// OnEnable. Children parented under this root inherit that state.
		scene.SetActive(false);
		scene.AddComponent<RectTransform>();
		// the prefabs the scene's scripts instantiate (assets, not live scene objects)
		GameObject prefabs = Child(scene, "Prefabs", active: false);

		Child(scene, "Main Camera").AddComponent<Camera>();
		Child(scene, "EventSystem").AddComponent<EventSystem>();
		// Loaded once here and handed to BoostersManager. BoosterIcons loads the same asset again
		// for every icon it makes.
		Boosters boosters = Resources.Load<Boosters>("Boosters");

		// players' header
		GameObject header = Child(scene, "Players", 0, 600);
		PlayersVisuals players = header.AddComponent<PlayersVisuals>();
		players.myContainer = Child(header, "Me", -300);
		players.theirContainer = Child(header, "Them", 300);
		players.myImage = Avatar(players.myContainer);
		players.theirImage = Avatar(players.theirContainer);
		// BoosterIcons adds one toggle per BackendBoosterTypes value, each named "Booster-" plus
		// the type, so both players get the same set.
		players.myBoostersVisuals = BoosterIcons(players.myContainer);
		players.otherBoostersVisuals = BoosterIcons(players.theirContainer);
		GameObject dictionary = Child(header, "Dictionary", 0, -80);
		Text dictionaryText = dictionary.AddComponent<Text>();
		dictionary.AddComponent<DictionaryLabel>().label = dictionaryText;

		// clock: hold it to skip time
		GameObject clock = Child(scene, "Clock", 0, 450);
		ClockVisuals clockVisuals = clock.AddComponent<ClockVisuals>();
		clockVisuals.clockBG = Child(clock, "ClockFace").AddComponent<Image>();
		clockVisuals.clock = Child(clock, "ClockText").AddComponent<Text>();
		SkipTimeScript skipTime = clock.AddComponent<SkipTimeScript>();
		// The skip-time script gets the very objects ClockVisuals uses, not copies of them, so
		// both scripts act on one clock face and text.
		skipTime.clockFace = clockVisuals.clockBG.gameObject;
		skipTime.text = clockVisuals.clock.gameObject;
		skipTime.clockBG = clockVisuals.clockBG;

		// round managers
		GameObject managers = Child(scene, "GameManager");
		managers.AddComponent<GameVisuals>();
		managers.AddComponent<DictionaryManager>().scrambler = Resources.Load<LetrzScrambler>("LetrzScrambler");
		BoostersManager boostersManager = managers.AddComponent<BoostersManager>();
		boostersManager.boosters = boosters;
		boostersManager.highlightColor = Color.green;
		GameAnimationVisuals animation = Child(scene, "Intro").AddComponent<GameAnimationVisuals>();
		animation.green = Color.green;
		animation.darkBlue = Color.blue;
		GameManager gameManager = managers.AddComponent<GameManager>();
		gameManager.gameVisuals = animation;
		gameManager.clockVisuals = clockVisuals;
		gameManager.RoundLength = 60;
		gameManager.finalSecondsLength = 10;
		// 44100 * 12 samples at 44100 Hz in 2 channels makes a clip 12 seconds long.
		gameManager.outroClip = AudioClip.Create("Outro", 44100 * 12, 2, 44100, false);
		// The same static clip the menu scenes' Header plays, so GameManager resumes that exact
		// clip object.
		gameManager.mainThemeClip = MainTheme;
		// The check button is not built here: it is taken from GameManager as it stands, and a
		// click on it submits the word.
		gameManager.checkButton.onClick.AddListener(gameManager.ButtonSubmitWord);
		// Back references close the loop, so the intro, the skip-time script and Blitz all reach
		// the one GameManager.
		animation.gameManager = gameManager;
		skipTime.manager = gameManager;
		BlitzGameManager blitz = managers.AddComponent<BlitzGameManager>();
		blitz.gameManager = gameManager;

		// word field: twelve slots, the words made so far, the score particles
		WordManager wordManager = managers.AddComponent<WordManager>();
		// Transform.Find with a plain name searches only the GameManager object's direct children,
		// so the helper must already be one of them.
		wordManager.transform.Find("snapDistanceEndHelper").localPosition = new Vector3(70, 0, 0); // a dropped letter snaps within 70
		GameObject field = Child(scene, "Wordfield", 0, 200);
		WordfieldVisuals wordfield = field.AddComponent<WordfieldVisuals>();
		wordfield.letters = new WordfieldLetterVisuals[WordManager.BOARDLENGTH];
		for (int i = 0; i < wordfield.letters.Length; i++)
		{
			// Slots are 80 apart around x = 0. For example, i = 0 gives (0 - 5.5) * 80 = -440 and
			// i = 11 gives 440; the row is centred only when BOARDLENGTH is 12.
			wordfield.letters[i] = Child(field, "Letter" + i, (i - 5.5f) * 80).AddComponent<WordfieldLetterVisuals>();
			// Every slot starts without its outline.
			wordfield.letters[i].outline.enabled = false;
		}
		wordfield.selectedColor = Color.yellow;
		wordfield.unselectedColor = Color.white;
		wordfield.doubleColor = Color.gray;
		wordfield.madeWords = Child(scene, "MadeWords", 0, 300).transform;
		// The lambda passes true to ClearBoard, which a plain method-group listener could not do.
		Child(scene, "ClearButton", 450, 200).AddComponent<Button>().onClick.AddListener(() => wordManager.ClearBoard(true));
		Child(scene, "Particles", 0, 200).AddComponent<WordfieldParticleVisuals>().wfv = wordfield;

		// keyboard: rows the key prefab is copied into, and the backspace key
		GameObject keyboard = Child(scene, "Keyboard", 0, -300);
		KeyboardManager keyboardManager = keyboard.AddComponent<KeyboardManager>();
		keyboardManager.rows = new Transform[3];
		for (int i = 0; i < keyboardManager.rows.Length; i++)
			keyboardManager.rows[i] = Child(keyboard, "Row" + i, 0, -100 * i).transform;
		keyboardManager.originalLetter = Child(prefabs, "Key").AddComponent<KeyboardLetterVisuals>();
		((RectTransform)keyboardManager.originalLetter.transform).sizeDelta = new Vector2(80, 80);
		keyboardManager.originalLetter.outline.SetActive(false);
		// Unlike the backspace below, the template's click is added with AddPersistentListener.
		// The template is the key KeyboardManager copies into the rows.
		keyboardManager.originalLetter.button.onClick.AddPersistentListener(keyboardManager.originalLetter.ButtonClick);
		// The backspace sits at the right end of the last row (x 400) and is used as it is, not
		// copied.
		keyboardManager.backspace = Child(keyboardManager.rows[2].gameObject, "Backspace", 400).AddComponent<KeyboardLetterVisuals>();
		keyboardManager.backspace.outline.SetActive(false);
		keyboardManager.backspace.button.onClick.AddListener(keyboardManager.backspace.ButtonClick);

		// Blitz: level bar and the seconds a level adds
		BlitzGameVisuals blitzVisuals = Child(scene, "Blitz").AddComponent<BlitzGameVisuals>();
		GameObject blitzBar = Child(blitzVisuals.gameObject, "LevelBar", 0, 520);
		blitzVisuals.manager = blitz;
		// The level bar is the only container Blitz visuals show or hide.
		blitzVisuals.visualsContainers = new[] { blitzBar };
		blitzVisuals.progressBar = Child(blitzBar, "ProgressBar").AddComponent<BlitzProgressBar>();
		blitzVisuals.levelUpSeconds = Child(blitzBar, "LevelUpSeconds").AddComponent<BlitzLevelUpSeconds>();

		scene.SetActive(true);
	}
}
