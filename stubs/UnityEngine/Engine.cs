// Stand-in for Unity's engine services (Unity is not rebuilt): Time, Debug, PlayerPrefs, Application, Screen, Input,
// their enums, and the inspector attributes. Time advances only by EngineHost's frame loop; PlayerPrefs live in memory.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		/// <summary>
		/// Advances by the same fixed step as time, so it never follows the wall clock, unlike
		/// Unity, where it measures real time since startup.
		/// </summary>
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
		internal static void Reset() { time = deltaTime = realtimeSinceStartup = 0; frameCount = 0; }
		internal static void Advance(float step)
		{
			frameCount++;
			deltaTime = step;
			time += step; realtimeSinceStartup += step;
		}
	}

	public static class Debug
	{
		/// <summary>
		/// Always true in this stub; Unity gives true only in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild => true;
		static void Write(string kind, object message)
		{
			string line = kind + ": " + (message == null ? "Null" : message.ToString());
			EngineHost.Logs.Add(line);
			Console.WriteLine(line);
		}
		public static void Log(object message) => Write("Log", message);
		public static void LogFormat(string format, params object[] args) => Write("Log", string.Format(format, args));
		public static void LogWarning(object message) => Write("Warning", message);
		public static void LogError(object message) => Write("Error", message);
		public static void LogException(Exception exception) => Write("Error", exception);
	}

	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public static bool HasKey(string key) => values.ContainsKey(key);
		public static void DeleteKey(string key) => values.Remove(key);
		public static void DeleteAll() => values.Clear();
		/// <summary>
		/// Does nothing in this stub, so values live only in memory until EngineHost.Reset; Unity
		/// writes them to persistent storage.
		/// </summary>
		public static void Save() { }
		public static void SetInt(string key, int value) => values[key] = value;
		public static void SetString(string key, string value) => values[key] = value;
		public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
	}

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum ThreadPriority { BelowNormal = 1, Normal = 2 }
	public enum TextAnchor { UpperLeft = 0, MiddleLeft = 3, MiddleCenter = 4 }

	public static class Application
	{
		public static bool isEditor { get; set; }
		public static string version => "1.0.0";
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
		/// <summary>
		/// Only logs here and the frame loop keeps running; in Unity it stops the player.
		/// </summary>
		public static void Quit() => Debug.Log("Application.Quit");
		internal static void Reset() { isEditor = false; platform = RuntimePlatform.LinuxPlayer; runInBackground = false; targetFrameRate = -1; backgroundLoadingPriority = ThreadPriority.Normal; }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Screen
	{
		public static int width { get; private set; } = 1080;
		public static int height { get; private set; } = 1920;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
		internal static void Reset() { SetResolution(1080, 1920, true); sleepTimeout = SleepTimeout.SystemSetting; }
	}

	public enum KeyCode { Escape = 27 }

	// Keys come from EngineHost.PressKey: down during the next frame only.
	public static class Input
	{
		internal static readonly HashSet<KeyCode> queued = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		internal static void BeginFrame() { down.Clear(); down.UnionWith(queued); queued.Clear(); }
		internal static void Reset() { queued.Clear(); down.Clear(); }
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message) { }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class PropertyAttribute : Attribute { }
	public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
	public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
	public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
	public enum RuntimeInitializeLoadType { BeforeSceneLoad = 1 }
	// EngineHost calls these static methods once after each Reset, when the engine is first used.
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
	{
		/// <summary>
		/// The load type is ignored: every marked method runs at the same point, whereas Unity runs
		/// each at the startup stage its load type names.
		/// </summary>
		public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { }
	}
}

namespace UnityEngine.iOS
{
	// Stand-in for iOS remote notifications (a device service): the host hands the token APNs would give, or an error.
	public enum NotificationType { Badge = 1, Sound = 2, Alert = 4 }

	public static class NotificationServices
	{
		public static byte[] deviceToken { get; set; }
		public static string registrationError { get; set; }
		public static void RegisterForNotifications(NotificationType notificationTypes, bool registerForRemote) => Debug.Log("NotificationServices.RegisterForNotifications: " + notificationTypes);
		internal static void Reset() { deviceToken = null; registrationError = null; }
	}
}
