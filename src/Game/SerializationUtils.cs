/*
 * Static helpers that move an object of type T to and from binary files, XML files or strings, and
 * JSON files. XML calls take extraTypes so derived types, such as QualityProperties subclasses,
 * can be written and read. Readers that take a file name return null when the file does not exist,
 * and each call creates its own serializer.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using JsonFx.Json;
using Object = UnityEngine.Object;
namespace Game
{
    public static class SerializationUtils<T> where T: class
    {
		public static void Serialize(T toSerialize, string fileName)
		{
			FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate);
			BinaryFormatter formatter = SerializedTypeRecord.NewFormatter();
			formatter.Serialize(fs, toSerialize);
			fs.Close();
		}

		public static T Deserialize(Stream input)
		{
			var res = default(T);
			BinaryFormatter formatter = SerializedTypeRecord.NewFormatter();
			// `as T` gives null when the stored object is another type; the caller's stream is
			// closed here.
			res = formatter.Deserialize(input) as T;
			input.Close();

			return res;
		}

		public static T Deserialize(string fileName)
		{
			var res = default(T);
			if (File.Exists(fileName))
			{
				FileStream fs = File.OpenRead(fileName);
				BinaryFormatter formatter = SerializedTypeRecord.NewFormatter();
				res = formatter.Deserialize(fs) as T;
				fs.Close();
			}

			return res;
		}

		public static void SerializeXml(T toSerialize, string fileName, Type[] extraTypes)
		{
			// The file overload serializes as typeof(T), whereas the string overload below uses
			// the object's runtime type.
			XmlSerializer ser = new XmlSerializer(typeof(T), extraTypes);

			// UTF8Encoding(false) writes no byte order mark, and lines end in CRLF.
			StreamWriter writer = new StreamWriter(new FileStream(fileName, FileMode.Create), new UTF8Encoding(false));
			writer.NewLine = "\r\n";
			ser.Serialize(writer, toSerialize);
			writer.Close();
		}

		public static string SerializeXml(T toSerialize, Type[] extraTypes)
		{
			XmlSerializer ser = new XmlSerializer(toSerialize.GetType(), extraTypes);
			using (StringWriter writer = new StringWriter())
			{
				ser.Serialize(writer, toSerialize);
				return writer.ToString();
			}
		}

		public static T DeserializeXml(Stream input, Type[] extraTypes)
		{
			var res = default(T);
			XmlSerializer ser = new XmlSerializer(typeof(T), extraTypes);
			res = (T)ser.Deserialize(new StreamReader(input, new UTF8Encoding(false)));

			return res;
		}

	    public static T DeserializeXmlString(string contents, Type[] extraTypes)
	    {
		    var res = default(T);
		    XmlSerializer ser = new XmlSerializer(typeof(T), extraTypes);
		    // Prohibiting DTDs and setting no resolver means a document with a DOCTYPE throws
		    // XmlException; QualitySourcesContainer.IsValidVersion treats such a failure as
		    // invalid contents.
		    XmlReaderSettings readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
		    using (XmlReader reader = XmlReader.Create(new StringReader(contents), readerSettings))
		    {
			    res = (T)ser.Deserialize(reader);
		    }

		    return res;
	    }

		public static T DeserializeXml(string fileName, Type[] extraTypes)
		{
			var res = default(T);
			if (File.Exists(fileName))
			{
				XmlSerializer ser = new XmlSerializer(typeof(T), extraTypes);
				// Encoding.UTF8 on the reader still accepts files that start with a byte order
				// mark.
				using (StreamReader reader = new StreamReader(new FileStream(fileName, FileMode.Open), Encoding.UTF8))
				{
					res = (T)ser.Deserialize(reader);
				}
			}

			return res;
		}

		public static void SerializeXmlWithTypes(T toSerialize, string fileName)
		{
		}

		public static T DeserializeXmlWithTypes(string fileName)
		{
			var res = default(T);
			if (File.Exists(fileName))
			{
			}

			return res;
		}

		public static void SerializeJson(T toSerialize, string fileName)
		{
			var writer = new StreamWriter(new FileStream(fileName, FileMode.Create));
			writer.NewLine = "\r\n";
			JsonFx.Json.JsonWriterSettings jsonSettings = new JsonWriterSettings();
			// Honouring XML serialization attributes keeps JSON member names in line with the XML
			// output.
			jsonSettings.UseXmlSerializationAttributes = true;
			jsonSettings.PrettyPrint = true;
			// Type hints are written under "__type", and DeserializeJson reads the same name so
			// derived types round-trip.
			jsonSettings.TypeHintName = "__type";
			var jsonWriter = new JsonWriter(writer, jsonSettings);
			jsonWriter.Write(toSerialize);

			writer.Close();
		}

		public static T DeserializeJson(string fileName)
		{
			var res = default(T);
			if (File.Exists(fileName))
			{
				JsonFx.Json.JsonReaderSettings jsonSettings = new JsonReaderSettings();
				jsonSettings.TypeHintName = "__type";
				var reader = new StreamReader(new FileStream(fileName, FileMode.Open));
				JsonReader jsonReader = new JsonReader(reader, jsonSettings);
				res = jsonReader.Deserialize<T>();

				reader.Close();
			}

			return res;
		}
    }
}
