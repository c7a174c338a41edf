using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Game
{
	/// <summary>
	/// The binary format keeps a System.Type as a "System.UnitySerializationHolder" record holding the
	/// type's name and assembly, which the engine's runtime writes and reads back as the type; .NET
	/// does neither, so SerializationUtils' formatter writes the record through this surrogate and
	/// binds the record to a reader that gives the named type.
	/// </summary>
	public sealed class SerializedTypeRecord : SerializationBinder, ISurrogateSelector, ISerializationSurrogate
	{
		private const string RecordName = "System.UnitySerializationHolder";
		// The record's kind for a type (others stand for DBNull, Missing, a module...).
		private const int RuntimeTypeKind = 4;

		public static BinaryFormatter NewFormatter()
		{
			var record = new SerializedTypeRecord();
			return new BinaryFormatter { Binder = record, SurrogateSelector = record };
		}

		public override Type BindToType(string assemblyName, string typeName)
		{
			return typeName == RecordName ? typeof(Reader) : null;
		}

		public ISerializationSurrogate GetSurrogate(Type type, StreamingContext context, out ISurrogateSelector selector)
		{
			selector = this;
			return typeof(Type).IsAssignableFrom(type) ? this : null;
		}

		public void ChainSelector(ISurrogateSelector selector)
		{
			throw new NotSupportedException();
		}

		public ISurrogateSelector GetNextSelector()
		{
			return null;
		}

		public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
		{
			var type = (Type)obj;
			info.FullTypeName = RecordName;
			info.AssemblyName = "mscorlib";
			info.AddValue("Data", type.FullName);
			info.AddValue("UnityType", RuntimeTypeKind);
			info.AddValue("AssemblyName", type.Assembly.FullName);
		}

		public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
		{
			throw new NotSupportedException();
		}

		[Serializable]
		private sealed class Reader : ISerializable, IObjectReference
		{
			private readonly Type _type;

			private Reader(SerializationInfo info, StreamingContext context)
			{
				_type = Type.GetType(info.GetString("Data") + ", " + info.GetString("AssemblyName"), true);
			}

			public object GetRealObject(StreamingContext context)
			{
				return _type;
			}

			public void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				throw new NotSupportedException();
			}
		}
	}
}
