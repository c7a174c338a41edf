// Stand-in for JsonFx (JsonFx.Json 1.x: JsonReader, JsonWriter and their settings), handing on to
// Newtonsoft.Json. As JsonFx does, the writer writes public fields and public read-write
// properties, enums by name, and, when TypeHintName is set, the type of each object under that
// name ("Namespace.Type, Assembly"), which the reader with the same TypeHintName uses to build the
// derived type; PrettyPrint indents with tabs; UseXmlSerializationAttributes skips [XmlIgnore]
// members. Empty input reads as the default value.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
	public class JsonWriterSettings
	{
		public bool PrettyPrint { get; set; }

		public string TypeHintName { get; set; }

		public bool UseXmlSerializationAttributes { get; set; }
	}

	public class JsonReaderSettings
	{
		public string TypeHintName { get; set; }
	}

	public class JsonWriter
	{
		private readonly TextWriter _writer;
		private readonly JsonWriterSettings _settings;

		public JsonWriter(TextWriter output, JsonWriterSettings settings)
		{
			_writer = output;
			_settings = settings;
		}

		public JsonWriter(StringBuilder output, JsonWriterSettings settings)
			: this(new StringWriter(output), settings)
		{
		}

		public void Write(object value)
		{
			var serializer = new JsonSerializer
			{
				ContractResolver = new WriterContractResolver(_settings.UseXmlSerializationAttributes),
				TypeNameHandling = string.IsNullOrEmpty(_settings.TypeHintName) ? TypeNameHandling.None : TypeNameHandling.Objects,
				TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple
			};
			serializer.Converters.Add(new StringEnumConverter());
			var token = value == null ? JValue.CreateNull() : JToken.FromObject(value, serializer);
			if (!string.IsNullOrEmpty(_settings.TypeHintName))
			{
				JsonFxTypeHints.RenameHints(token, "$type", _settings.TypeHintName);
			}
			var writer = new JsonTextWriter(_writer) { CloseOutput = false };
			if (_settings.PrettyPrint)
			{
				writer.Formatting = Formatting.Indented;
				writer.IndentChar = '\t';
				writer.Indentation = 1;
			}
			token.WriteTo(writer);
			writer.Flush();
		}

		/// <summary>
		/// Public fields and public read-write properties, as JsonFx writes them.
		/// </summary>
		private class WriterContractResolver : DefaultContractResolver
		{
			private readonly bool _useXmlAttributes;

			public WriterContractResolver(bool useXmlAttributes)
			{
				_useXmlAttributes = useXmlAttributes;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var property = base.CreateProperty(member, memberSerialization);
				var propertyInfo = member as PropertyInfo;
				if (propertyInfo != null && propertyInfo.GetSetMethod() == null)
				{
					property.Ignored = true;
				}
				if (_useXmlAttributes && member.IsDefined(typeof(XmlIgnoreAttribute), true))
				{
					property.Ignored = true;
				}
				return property;
			}
		}
	}

	public class JsonReader
	{
		private readonly TextReader _reader;
		private readonly JsonReaderSettings _settings;

		public JsonReader(TextReader input, JsonReaderSettings settings)
		{
			_reader = input;
			_settings = settings;
		}

		public JsonReader(string input, JsonReaderSettings settings)
			: this(new StringReader(input ?? string.Empty), settings)
		{
		}

		public T Deserialize<T>()
		{
			var text = _reader.ReadToEnd();
			if (string.IsNullOrWhiteSpace(text))
			{
				return default(T);
			}
			JToken token;
			using (var reader = new JsonTextReader(new StringReader(text)))
			{
				reader.DateParseHandling = DateParseHandling.None;
				token = JToken.ReadFrom(reader);
			}
			var serializer = new JsonSerializer();
			if (!string.IsNullOrEmpty(_settings.TypeHintName))
			{
				JsonFxTypeHints.ResolveHints(token, _settings.TypeHintName);
				serializer.TypeNameHandling = TypeNameHandling.Objects;
				serializer.MetadataPropertyHandling = MetadataPropertyHandling.ReadAhead;
			}
			return token.ToObject<T>(serializer);
		}
	}

	internal static class JsonFxTypeHints
	{
		private static JObject[] Objects(JToken token)
		{
			var container = token as JContainer;
			return container == null ? new JObject[0] : container.DescendantsAndSelf().OfType<JObject>().ToArray();
		}

		public static void RenameHints(JToken token, string from, string to)
		{
			foreach (var obj in Objects(token))
			{
				var hint = obj.Property(from);
				if (hint != null)
				{
					hint.Replace(new JProperty(to, hint.Value));
				}
			}
		}

		/// <summary>
		/// Turns each hint naming a type that can be found into the serializer's type name and drops
		/// the others, so the declared type is used for them.
		/// </summary>
		public static void ResolveHints(JToken token, string hintName)
		{
			foreach (var obj in Objects(token))
			{
				var hint = obj.Property(hintName);
				if (hint == null)
				{
					continue;
				}
				var type = hint.Value.Type == JTokenType.String ? FindType((string)hint.Value) : null;
				if (type == null)
				{
					hint.Remove();
				}
				else
				{
					hint.Replace(new JProperty("$type", type.AssemblyQualifiedName));
				}
			}
		}

		private static Type FindType(string name)
		{
			var type = Type.GetType(name, false);
			if (type != null)
			{
				return type;
			}
			var fullName = name.Split(',')[0].Trim();
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = assembly.GetType(fullName, false);
				if (type != null)
				{
					return type;
				}
			}
			return null;
		}
	}
}
