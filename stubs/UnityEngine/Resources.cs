// Stand-in for Unity's Resources (Unity is not rebuilt): reads AppContext.BaseDirectory/Resources/<path>.<ext>.
// Text files give a TextAsset; a .json asked as a ScriptableObject type gives that asset with its serialized fields
// filled from the JSON; art and sound (Sprite, Texture, AudioClip) give a blank placeholder named as asked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] textExtensions = { ".txt", ".csv", ".bytes", ".json" };

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static ResourceRequest LoadAsync(string path) => new ResourceRequest { loaded = Load(path, typeof(Object)) };

		internal static Object Load(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			if (cache.TryGetValue(key, out Object hit) && hit != null) return hit;
			Object asset = Read(path, type);
			if (asset == null) return null;
			if (!(asset is ScriptableObject)) { asset.name = Path.GetFileName(path); EngineHost.RegisterAsset(asset); }
			return cache[key] = asset;
		}

		static Object Read(string path, Type type)
		{
			if (typeof(Sprite).IsAssignableFrom(type)) return new Sprite();
			if (typeof(Texture).IsAssignableFrom(type)) return new Texture2D(64, 64);
			if (typeof(AudioClip).IsAssignableFrom(type)) return AudioClip.Create(Path.GetFileName(path), 0, 1, 44100, false);
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
			string ext = textExtensions.FirstOrDefault(e => File.Exists(file + e));
			if (ext == null) return null;
			if (ext == ".json" && type == typeof(Object)) type = ScriptType(File.ReadAllText(file + ext)) ?? type;
			if (ext == ".json" && typeof(ScriptableObject).IsAssignableFrom(type) && type != typeof(ScriptableObject))
			{
				string json = File.ReadAllText(file + ext);
				ScriptableObject so = EngineHost.CreateAsset(type, s => { s.name = Path.GetFileName(path); JsonConvert.PopulateObject(json, s, settings); });
				return so;
			}
			return type.IsAssignableFrom(typeof(TextAsset)) ? new TextAsset(File.ReadAllBytes(file + ext)) : null;
		}

		// An asset loaded without a type is of the ScriptableObject class its "m_Script" names, as in a Unity .asset file.
		static Type ScriptType(string json) =>
			Newtonsoft.Json.Linq.JObject.Parse(json)["m_Script"] is Newtonsoft.Json.Linq.JToken name ? AppDomain.CurrentDomain.GetAssemblies()
				.Select(a => a.GetType((string)name)).FirstOrDefault(t => t != null && typeof(ScriptableObject).IsAssignableFrom(t)) : null;

		static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityFields(),
			Converters = { new NamedAsset() },
			ObjectCreationHandling = ObjectCreationHandling.Replace,
		};

		// Unity's serialized fields (public or [SerializeField]); engine structs (Vector2, Color…) by their public fields.
		sealed class UnityFields : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type t) =>
				(t.Assembly == typeof(Object).Assembly ? t.GetFields(BindingFlags.Instance | BindingFlags.Public) : EngineHost.SerializedFields(t)).Cast<MemberInfo>().ToList();
			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.Readable = p.Writable = true;
				return p;
			}
		}

		// Art and sound fields are written as a name in the JSON; they load as blank placeholders.
		sealed class NamedAsset : JsonConverter
		{
			public override bool CanConvert(Type t) => typeof(Sprite).IsAssignableFrom(t) || typeof(Texture).IsAssignableFrom(t) || typeof(AudioClip).IsAssignableFrom(t);
			public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer) =>
				reader.TokenType == JsonToken.String ? Load((string)reader.Value, t) : null;
			public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteValue(((Object)value).name);
		}
	}
}
