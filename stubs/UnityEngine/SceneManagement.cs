// Stand-in for Unity's UnityEngine.SceneManagement (Unity is not rebuilt): there are no scene files; LoadScene takes
// effect at the start of the next frame: objects not kept by DontDestroyOnLoad are destroyed, then sceneLoaded is
// raised so the host can create that scene's objects.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal Scene(string name) { this.name = name; }
		public string name { get; }
		public bool isLoaded => name != null;
		public bool IsValid() => name != null;
	}

	public static class SceneManager
	{
		internal static string activeScene = "";
		internal static string pendingScene;
		internal static LoadSceneMode pendingMode;
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() => new Scene(activeScene);
		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode) { pendingScene = sceneName; pendingMode = mode; }

		internal static void RaiseLoaded(Scene scene, LoadSceneMode mode) => sceneLoaded?.Invoke(scene, mode);
		internal static void Reset() { sceneLoaded = null; activeScene = ""; pendingScene = null; }
	}
}
