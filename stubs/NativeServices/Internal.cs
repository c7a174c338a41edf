// Stand-in for the internal part of the native services library (namespace
// ZENRIVAN.NativeServices.Internal) that src/ lacks: its JSON helper (handing on to
// Newtonsoft.Json) and the receiver of messages from the Android side of the JNI bridge, which
// here has no device behind it and so receives none.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZENRIVAN.NativeServices.Internal
{
	public static class Json
	{
		/// <summary>
		/// A JSON object as a dictionary (objects nested as dictionaries, arrays as lists, integers
		/// as long, reals as double); null when the text is not a JSON object.
		/// </summary>
		public static Dictionary<string, object> DeserializeAsObj(string json)
		{
			if (string.IsNullOrEmpty(json))
				return null;
			try
			{
				return ToPlain(JToken.Parse(json)) as Dictionary<string, object>;
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Serialize(object obj, bool pretty)
		{
			return JsonConvert.SerializeObject(obj, pretty ? Formatting.Indented : Formatting.None);
		}

		private static object ToPlain(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					var map = new Dictionary<string, object>();
					foreach (var property in ((JObject)token).Properties())
						map[property.Name] = ToPlain(property.Value);
					return map;
				case JTokenType.Array:
					var list = new List<object>();
					foreach (var item in (JArray)token)
						list.Add(ToPlain(item));
					return list;
				case JTokenType.Integer:
					return token.Value<long>();
				case JTokenType.Float:
					return token.Value<double>();
				case JTokenType.Boolean:
					return token.Value<bool>();
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return token.ToString();
			}
		}
	}

	/// <summary>Receives what the Android side sends; there is no device here, so nothing comes.</summary>
	public static class JavaMessageHandler
	{
		public static void Register()
		{
		}
	}
}
