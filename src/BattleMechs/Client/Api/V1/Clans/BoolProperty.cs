using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Clans
{
	/// <summary>
	/// A flag that is sent only when set: IsSpecified tells whether it carries a value.
	/// </summary>
	[ProtoContract]
	public class BoolProperty
	{
		[ProtoMember(1)]
		public bool IsSpecified { get; set; }
		[ProtoMember(2)]
		public bool Value { get; set; }

		public static implicit operator BoolProperty(bool value)
		{
			return new BoolProperty { IsSpecified = true, Value = value };
		}
	}
}
