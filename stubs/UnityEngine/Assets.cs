// Stand-in for Unity's assets and plain components (Unity is not rebuilt): ScriptableObject, TextAsset, Sprite, Texture,
// AudioClip/AudioSource (time advances by the frame loop while playing), AudioListener, Camera, Canvas, CanvasGroup,
// ParticleSystem, WWW (no network: always answers an error) and AndroidJavaClass (no Android: default values).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
		public static ScriptableObject CreateInstance(Type type) => EngineHost.CreateAsset(type, null);
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		readonly string content;
		public TextAsset() : this("") { }
		public TextAsset(string text) { content = text; data = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { data = bytes; content = new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'); }
		public string text => content;
		public byte[] bytes => data;
		public override string ToString() => content;
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; internal set; }
		public Rect rect { get; internal set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };
	}

	public class AudioClip : Object
	{
		public int samples { get; private set; }
		public int channels { get; private set; } = 1;
		public int frequency { get; private set; } = 44100;
		public float length => frequency == 0 ? 0 : (float)samples / frequency;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
			=> new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
	}

	public class AudioSource : Behaviour
	{
		internal static readonly List<AudioSource> playing = new List<AudioSource>();
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get; set; }
		public bool isPlaying { get; private set; }
		public void Play()
		{
			if (clip == null || !isActiveAndEnabled) return;
			time = 0; isPlaying = true;
			if (!playing.Contains(this)) playing.Add(this);
		}
		public void Stop() { isPlaying = false; time = 0; playing.Remove(this); }
		public void Pause() { isPlaying = false; }
		public void UnPause() { if (clip != null && playing.Contains(this)) isPlaying = true; }

		// Called by the frame loop for every started source.
		internal static void AdvanceAll(float dt)
		{
			foreach (AudioSource s in playing.ToArray())
			{
				if (s.destroyed || !s.isActiveAndEnabled || s.clip == null) { s.Stop(); continue; }
				if (!s.isPlaying) continue;
				s.time += dt * s.pitch;
				if (s.time < s.clip.length) continue;
				if (s.loop && s.clip.length > 0) s.time %= s.clip.length; else s.Stop();
			}
		}
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	// Screen and world coincide for the stand-in camera.
	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach (Object o in EngineHost.FindObjects(typeof(Camera)))
					if (((Camera)o).isActiveAndEnabled) return (Camera)o;
				return null;
			}
		}
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public Vector3 ScreenToWorldPoint(Vector3 position) => position;
		public Vector3 WorldToScreenPoint(Vector3 position) => position;
	}

	public class Canvas : Behaviour
	{
		public int sortingOrder { get; set; }
		public bool overrideSorting { get; set; }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	public class ParticleSystem : Component
	{
		float shapeRadius = 1f;
		public uint randomSeed { get; set; }
		public bool isPlaying { get; private set; }
		public ShapeModule shape => new ShapeModule(this);
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public void Clear() { }
		public void Emit(int count) { }

		// Like Unity's modules: a struct that writes through to its ParticleSystem.
		public struct ShapeModule
		{
			readonly ParticleSystem system;
			internal ShapeModule(ParticleSystem system) { this.system = system; }
			public float radius { get => system.shapeRadius; set => system.shapeRadius = value; }
		}
	}

	// There is no network here: every request ends at once with an error.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		public WWW(string url) { this.url = url; }
		public string url { get; }
		public string error => "Cannot connect to destination host (no network in the stand-in)";
		public bool isDone => true;
		public string text => "";
		public byte[] bytes => new byte[0];
		public Texture2D texture => new Texture2D(8, 8) { name = "WWW texture" };
		public override bool keepWaiting => false;
		public void Dispose() { }
	}

	public class AndroidJavaObject : IDisposable
	{
		public T GetStatic<T>(string fieldName) => default;
		public T CallStatic<T>(string methodName, params object[] args) => default;
		public void CallStatic(string methodName, params object[] args) { }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}
