// Stand-in for Unity's assets and plain components (Unity is not rebuilt): ScriptableObject, TextAsset, Sprite, Texture,
// AudioClip/AudioSource (time advances by the frame loop while playing), Camera, Canvas, CanvasGroup,
// ParticleSystem, WWW (no network: always answers an error) and AndroidJavaClass (no Android: default values).
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class ScriptableObject : Object { }

	public class TextAsset : Object
	{
		readonly byte[] data;
		readonly string content;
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

	public class Sprite : Object { }

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
			=> new AudioClip { name = name, length = frequency == 0 ? 0 : (float)lengthSamples / frequency };
	}

	public class AudioSource : Behaviour
	{
		internal static readonly List<AudioSource> playing = new List<AudioSource>();
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public float time { get; private set; }
		public bool isPlaying => playing.Contains(this);
		public void Play()
		{
			if (clip == null || !isActiveAndEnabled) return;
			time = 0;
			if (!playing.Contains(this)) playing.Add(this);
		}
		public void Stop() { time = 0; playing.Remove(this); }

		// Called by the frame loop for every started source.
		internal static void AdvanceAll(float dt)
		{
			foreach (AudioSource s in playing.ToArray())
			{
				if (s.destroyed || !s.isActiveAndEnabled || s.clip == null) { s.Stop(); continue; }
				s.time += dt;
				if (s.time < s.clip.length) continue;
				if (s.loop && s.clip.length > 0) s.time %= s.clip.length; else s.Stop();
			}
		}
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
		public Vector3 ScreenToWorldPoint(Vector3 position) => position;
		public Vector3 WorldToScreenPoint(Vector3 position) => position;
	}

	public class Canvas : Behaviour { }

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
	}

	public class ParticleSystem : Component
	{
		float shapeRadius = 1f;
		public uint randomSeed { get; set; }
		public ShapeModule shape => new ShapeModule(this);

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
		public WWW(string url) { }
		public string error => "Cannot connect to destination host (no network in the stand-in)";
		public Texture2D texture => new Texture2D(8, 8) { name = "WWW texture" };
		public override bool keepWaiting => false;
		public void Dispose() { }
	}

	public class AndroidJavaObject : IDisposable
	{
		public T GetStatic<T>(string fieldName) => default;
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}
