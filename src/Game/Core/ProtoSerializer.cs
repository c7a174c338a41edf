using System;
using System.IO;
using ProtoBuf.Meta;

namespace Game.Core
{
	/// <summary>
	/// Writes and reads the hangar's protobuf payloads through protobuf-net's default type model.
	/// </summary>
	public class ProtoSerializer
	{
		public void Serialize(Stream destination, object value)
		{
			RuntimeTypeModel.Default.Serialize(destination, value);
		}

		/// <summary>
		/// Reads a message of the given type; when value is not null it is merged into.
		/// </summary>
		public object Deserialize(Stream source, object value, Type type)
		{
			return RuntimeTypeModel.Default.Deserialize(source, value, type);
		}
	}
}
