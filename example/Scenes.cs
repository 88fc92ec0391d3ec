using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

// The game's scenes are not in this repository: this is Unity's part of loading one. Each scene's objects are
// created as the scene holds them, with the references between them that the scene would set.
public static partial class Scenes
{
    // Unity builds a scene's objects when it loads: the host does the same on each load.
    public static void Hook()
    {
        SceneManager.sceneLoaded += (scene, mode) => Create(scene.name);
    }

    public static void Create(string name)
    {
        switch (name)
        {
            case "Splash": Splash(); break;
            case "Login": Login(); break;
            case "MainMenu": MainMenu(); break;
            case "CreateMatch": CreateMatch(); break;
            case "StartRound": StartRound(); break;
            case "GameRound": GameRound(); break;
            case "EndRound": EndRound(); break;
        }
    }

    static partial void Login();
    static partial void MainMenu();
    static partial void CreateMatch();
    static partial void StartRound();
    static partial void GameRound();
    static partial void EndRound();

    // The Splash scene's managers that live on across scenes (DontDestroyOnLoad): scene switch, popups, audio, back key.
    public static void Managers()
    {
        GameObject sceneSwitch = new GameObject("SceneSwitch");
        SceneSwitchVisuals switchVisuals = sceneSwitch.AddComponent<SceneSwitchVisuals>();
        switchVisuals.tileOriginal = new GameObject("Tile").AddComponent<SceneSwitchTile>();
        switchVisuals.tileOriginal.transform.SetParent(sceneSwitch.transform);
        sceneSwitch.AddComponent<SceneSwitchManager>().visuals = switchVisuals;

        new GameObject("PopupManager").AddComponent<PopupManager>();

        AudioListenerDontDestroy listener = new GameObject("AudioListener").AddComponent<AudioListenerDontDestroy>();
        listener.buttonClick = Resources.Load<AudioClip>("ButtonClick");
        new GameObject("BackButton").AddComponent<BackButton>();
    }

    // The first scene: the managers that live on across scenes, then the splash screen.
    static void Splash()
    {
        Managers();

        GameObject splash = new GameObject("Splash");
        SplashScreenVisuals visuals = splash.AddComponent<SplashScreenVisuals>();
        visuals.carousel = new[] { new SplashScreenVisuals.Carousel { image = Resources.Load<Sprite>("SplashLogo"), duration = 1f } };
        visuals.tweenSpeed = 0.5f;
        splash.AddComponent<SplashScreenManager>();
        splash.AddComponent<SplashStartDictionary>();
        splash.AddComponent<PlayIntroAudio>().introClip = AudioClip.Create("Intro", 44100 * 6, 2, 44100, false);
    }

    // The main theme: the menu scenes' music, which GameManager plays again when a round ends.
    public static readonly AudioClip MainTheme = AudioClip.Create("MainTheme", 44100 * 90, 2, 44100, false);

    // The parts the scenes share: a UI child object (at a place, or switched off), a button wired to a handler, the
    // menu scenes' header (with their EventSystem and music), a player's avatar, booster icons.
    static GameObject Child(GameObject parent, string name, float x = 0, float y = 0, bool active = true)
    {
        GameObject g = new GameObject(name);
        g.AddComponent<RectTransform>();
        g.transform.SetParent(parent.transform, false);
        g.transform.localPosition = new Vector3(x, y, 0);
        g.SetActive(active);
        return g;
    }

    static Button ButtonIn(GameObject parent, string name, UnityEngine.Events.UnityAction onClick)
    {
        Button b = Child(parent, name).AddComponent<Button>();
        b.onClick.AddListener(onClick);
        return b;
    }

    static void Header(GameObject scene)
    {
        GameObject header = Child(scene, "Header");
        HeaderVisuals visuals = header.AddComponent<HeaderManager>().visuals = header.AddComponent<HeaderVisuals>();
        // nothing is drawn: the raycast at the back button's place hits what the host seeds, the back button
        Child(scene, "EventSystem").AddComponent<EventSystem>().RaycastHits.Add(visuals.backButton.gameObject);
        PlayBackgroundAudio music = scene.AddComponent<PlayBackgroundAudio>();
        music.clip = MainTheme;
        music.loop = music.playOnStart = true;
    }

    static AvatarController Avatar(GameObject parent, string name = "Avatar")
    {
        GameObject g = Child(parent, name);
        AvatarVisuals av = g.AddComponent<AvatarVisuals>();
        AvatarController ac = g.AddComponent<AvatarController>();
        ac.visuals = av;
        Child(av.pictureLoading, "Spinner");
        av.controller = ac;
        return ac;
    }

    static BoosterToggle[] BoosterIcons(GameObject parent)
    {
        var types = (LetrzBackend.BackendBoosterTypes[])System.Enum.GetValues(typeof(LetrzBackend.BackendBoosterTypes));
        var icons = new BoosterToggle[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            icons[i] = Child(parent, "Booster-" + types[i]).AddComponent<BoosterToggle>();
            icons[i].boosters = Resources.Load<Boosters>("Boosters");
            icons[i].type = types[i];
        }
        return icons;
    }
}
