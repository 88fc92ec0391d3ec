// Stand-in for Unity's immediate-mode GUI, UnityEngine.GUI / GUILayout (Unity is not rebuilt): nothing is drawn
// and layout calls do nothing; labels and button captions drawn are kept for the host, a button answers a click the
// host queued for its caption, a text field the text the host queued for its draw-order index in the pass.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		public static bool enabled { get; set; } = true;
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(string style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, string style) => scrollPosition;
		public static void EndScrollView() { }
		public static void FlexibleSpace() { }
		public static GUILayoutOption Width(float width) => new GUILayoutOption();
		public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption();
		public static GUILayoutOption MaxHeight(float maxHeight) => new GUILayoutOption();

		public static void Label(string text, params GUILayoutOption[] options) { GUIHost.Labels.Add(text); }

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			GUIHost.Labels.Add(text);
			int drawn = GUIHost.drawn[text] = GUIHost.drawn.GetValueOrDefault(text) + 1;
			bool clicked = GUIHost.clicks.Remove(text) || GUIHost.nthClicks.Remove((text, drawn - 1));
			return clicked && GUI.enabled;
		}

		public static string TextField(string text, params GUILayoutOption[] options)
		{
			int index = GUIHost.fieldCount++;
			if (GUIHost.typed.Remove(index, out string typed) && GUI.enabled)
				return typed;
			return text;
		}
	}

	// The host's side of IMGUI; EngineHost.ClickGUI / TypeGUI / GUILabels forward here, the frame loop calls BeginPass.
	internal static class GUIHost
	{
		internal static readonly List<string> clicks = new List<string>();
		internal static readonly List<(string, int)> nthClicks = new List<(string, int)>();
		internal static readonly Dictionary<string, int> drawn = new Dictionary<string, int>();
		internal static readonly Dictionary<int, string> typed = new Dictionary<int, string>();
		internal static int fieldCount;

		public static List<string> Labels = new List<string>();

		// The next Button drawn with this caption is clicked (a disabled one takes the click and ignores it).
		public static void Click(string caption) { clicks.Add(caption); }

		// The occurrence-th (from 0) Button with this caption in a pass is clicked, for screens that repeat a caption.
		public static void Click(string caption, int occurrence) { nthClicks.Add((caption, occurrence)); }

		// The fieldIndex-th TextField drawn in a pass returns text, once.
		public static void Type(int fieldIndex, string text) { typed[fieldIndex] = text; }

		public static void BeginPass() { Labels.Clear(); drawn.Clear(); fieldCount = 0; GUI.enabled = true; }

		public static void Reset() { clicks.Clear(); nthClicks.Clear(); typed.Clear(); BeginPass(); }
	}
}
