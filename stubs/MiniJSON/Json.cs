// Stand-in for MiniJSON (MiniJSON.Json), handing on to Newtonsoft.Json: Deserialize gives
// Dictionary<string, object>, List<object>, string, long, double, bool or null, and null for text
// that is not JSON; Serialize writes dictionaries, lists, strings, numbers and booleans, and any
// other value as the string of its ToString().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (var reader = new JsonTextReader(new StringReader(json)))
				{
					reader.DateParseHandling = DateParseHandling.None;
					reader.FloatParseHandling = FloatParseHandling.Double;
					var token = JToken.ReadFrom(reader);
					return ToPlain(token);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static object ToPlain(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					var dict = new Dictionary<string, object>();
					foreach (var property in ((JObject)token).Properties())
					{
						dict[property.Name] = ToPlain(property.Value);
					}
					return dict;
				case JTokenType.Array:
					var list = new List<object>();
					foreach (var item in (JArray)token)
					{
						list.Add(ToPlain(item));
					}
					return list;
				case JTokenType.Integer:
					var value = ((JValue)token).Value;
					return value is long ? value : Convert.ToDouble(value, CultureInfo.InvariantCulture);
				case JTokenType.Float:
					return Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture);
				case JTokenType.String:
					return (string)token;
				case JTokenType.Boolean:
					return (bool)token;
				default:
					return null;
			}
		}

		public static string Serialize(object obj)
		{
			var text = new StringWriter(CultureInfo.InvariantCulture);
			using (var writer = new JsonTextWriter(text))
			{
				Write(writer, obj);
			}
			return text.ToString();
		}

		private static void Write(JsonWriter writer, object value)
		{
			if (value == null)
			{
				writer.WriteNull();
			}
			else if (value is string || value is char)
			{
				writer.WriteValue(value.ToString());
			}
			else if (value is bool)
			{
				writer.WriteValue((bool)value);
			}
			else if (value is IDictionary)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					writer.WritePropertyName(entry.Key.ToString());
					Write(writer, entry.Value);
				}
				writer.WriteEndObject();
			}
			else if (value is IList)
			{
				writer.WriteStartArray();
				foreach (var item in (IList)value)
				{
					Write(writer, item);
				}
				writer.WriteEndArray();
			}
			else if (value is float || value is double || value is decimal)
			{
				// A float is widened to double before formatting, so 0.1f is written as
				// 0.10000000149011612; MiniJSON formats a float with the float's own round-trip
				// text, giving 0.1.
				writer.WriteRawValue(Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (value is sbyte || value is byte || value is short || value is ushort || value is int
				|| value is uint || value is long || value is ulong)
			{
				writer.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture));
			}
			else
			{
				writer.WriteValue(value.ToString());
			}
		}
	}
}
