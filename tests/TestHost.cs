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
        EngineHost.Reset();
        PlayFabTitle.Reset();
        FacebookHost.Reset();
        LocalizationManager.CurrentLanguage = "English";
        Scenes.Hook();
    }

    // Runs frames until the scene is active and its switch animation has ended.
    public static bool RunToScene(string name)
    {
        return EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == name
            && SceneSwitchManager.instance != null && !SceneSwitchManager.instance.visuals.waitForMe, 20000);
    }
}
