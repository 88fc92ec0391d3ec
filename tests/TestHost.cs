using Facebook.Unity;
using I2.Loc;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;

// A fresh start for each test: the engine, the PlayFab title, the Facebook user and the language, then the scenes
// hooked as the start hooks them.
public static class TestHost
{
    public static void Reset()
    {
        // The word list is static for the whole process: a load still running finishes first, as it would in the game.
        EngineHost.RunUntil(() => !WordDictionaryData.IsProcessingWordList);
        // The engine is reset only after any word list load has finished.
        EngineHost.Reset();
        PlayFabTitle.Reset();
        FacebookHost.Reset();
        LocalizationManager.CurrentLanguage = "English";
        // Hooked after the engine reset so the scenes attach to the fresh engine.
        Scenes.Hook();
        // The game's cache of players' profiles lives as long as the process: each test starts without it.
        ((System.Collections.IDictionary)typeof(LetrzBackend.BackendUserData).GetField("userDataCache",
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null)).Clear();
    }

    // Runs frames until the scene is active and its switch has ended (tiles hidden, the switch coroutine done).
    public static bool RunToScene(string name)
    {
        // Gives false if the scene is not reached within 20000 frames.
        bool reached = EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == name
            && SceneSwitchManager.instance != null && !SceneSwitchManager.instance.visuals.waitForMe
            && !SceneSwitchManager.instance.visuals.parent.gameObject.activeSelf, 20000);
        EngineHost.RunFrames(2);
        return reached;
    }
}
