// Stand-in for OpenIAB's JSON helper (OnePF.JSON): a JSON object of named fields, parsed and
// written through Newtonsoft.Json. Only the members the project's billing code calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OnePF
{
	public class JSON
	{
		public Dictionary<string, object> fields = new Dictionary<string, object>();

		public JSON()
		{
		}

		public JSON(string json)
		{
			var obj = JObject.Parse(json);
			foreach (var property in obj.Properties())
			{
				fields[property.Name] = FromToken(property.Value);
			}
		}

		public object this[string key]
		{
			get { object value; return fields.TryGetValue(key, out value) ? value : null; }
			set { fields[key] = value; }
		}

		public string serialized
		{
			get { return JsonConvert.SerializeObject(ToPlain(this)); }
		}

		public string ToString(string key)
		{
			var value = this[key];
			return value == null ? string.Empty : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		public float ToFloat(string key)
		{
			var value = this[key];
			return value == null ? 0f : Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		public JSON ToJSON(string key)
		{
			return this[key] as JSON;
		}

		public T[] ToArray<T>(string key)
		{
			var list = this[key] as List<object>;
			if (list == null)
			{
				return new T[0];
			}
			return list.Select(item => item is T ? (T)item : (T)Convert.ChangeType(item, typeof(T), System.Globalization.CultureInfo.InvariantCulture)).ToArray();
		}

		private static object FromToken(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					return new JSON(token.ToString());
				case JTokenType.Array:
					return token.Select(FromToken).ToList();
				case JTokenType.Null:
					return null;
				default:
					return ((JValue)token).Value;
			}
		}

		private static object ToPlain(object value)
		{
			var json = value as JSON;
			if (json != null)
			{
				return json.fields.ToDictionary(pair => pair.Key, pair => ToPlain(pair.Value));
			}
			var list = value as List<object>;
			return list != null ? list.Select(ToPlain).ToList() : value;
		}
	}
}
