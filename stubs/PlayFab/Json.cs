// Stand-in for PlayFab's PlayFab.Json (the SDK's SimpleJson; PlayFab is a game's server and is not rebuilt): hands on to
// Newtonsoft.Json and turns what it reads into JsonObject / JsonArray / string / long / double / bool / null, as SimpleJson does.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PlayFab.Json
{
	public class JsonObject : Dictionary<string, object>
	{
		public override string ToString() => PlayFabSimpleJson.SerializeObject(this);
	}

	public class JsonArray : List<object>
	{
		public override string ToString() => PlayFabSimpleJson.SerializeObject(this);
	}

	public static class PlayFabSimpleJson
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };

		public static string SerializeObject(object json) => JsonConvert.SerializeObject(json, settings);

		public static object DeserializeObject(string json)
		{
			using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Double })
				return Convert(JToken.ReadFrom(reader));
		}

		public static T DeserializeObject<T>(string json)
		{
			if (typeof(T).IsAssignableFrom(typeof(JsonObject)) || typeof(T) == typeof(JsonArray))
				return (T)DeserializeObject(json);
			return JsonConvert.DeserializeObject<T>(json, settings);
		}

		static object Convert(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					var obj = new JsonObject();
					foreach (var property in (JObject)token) obj[property.Key] = Convert(property.Value);
					return obj;
				case JTokenType.Array:
					var array = new JsonArray();
					foreach (var item in token) array.Add(Convert(item));
					return array;
				case JTokenType.Integer:
					var value = ((JValue)token).Value;
					return value is long ? value : System.Convert.ToDouble(value);
				case JTokenType.Float: return token.Value<double>();
				case JTokenType.Null:
				case JTokenType.Undefined: return null;
				default: return ((JValue)token).Value;
			}
		}
	}
}
