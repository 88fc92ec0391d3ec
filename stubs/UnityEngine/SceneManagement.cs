// Stand-in for Unity's UnityEngine.SceneManagement (Unity is not rebuilt): there are no scene files; LoadScene takes
// effect at the start of the next frame: objects not kept by DontDestroyOnLoad are destroyed, then sceneLoaded is
// raised so the host can create that scene's objects.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0 }

	public struct Scene
	{
		internal Scene(string name) { this.name = name; }
		public string name { get; }
	}

	public static class SceneManager
	{
		internal static string activeScene = "";
		internal static string pendingScene;
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() => new Scene(activeScene);
		public static void LoadScene(string sceneName) { pendingScene = sceneName; }

		internal static void RaiseLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
		internal static void Reset() { sceneLoaded = null; activeScene = ""; pendingScene = null; }
	}
}
