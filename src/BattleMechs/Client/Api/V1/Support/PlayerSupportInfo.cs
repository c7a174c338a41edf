/*
 * Carries a player's support tags and key-value attributes as protobuf arrays. Each Attribute
 * pairs one string key with one string value.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Support
{
	[ProtoContract]
	public class PlayerSupportInfo
	{
		[ProtoMember(1)]
		public string[] Tags { get; set; }
		[ProtoMember(2)]
		public Attribute[] Attributes { get; set; }

		/// <summary>
		/// One support meta entry.
		/// </summary>
		[ProtoContract]
		public class Attribute
		{
			[ProtoMember(1)]
			public string Key { get; set; }
			[ProtoMember(2)]
			public string Value { get; set; }
		}
	}
}
