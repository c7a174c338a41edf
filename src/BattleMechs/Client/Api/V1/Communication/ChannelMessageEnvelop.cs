/*
 * Wraps one channel message: identifier, notification type, creation time, an AvailableTo time
 * that may be null, and an opaque byte payload.
 */
using System;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Communication
{
	[ProtoContract]
	public class ChannelMessageEnvelop
	{
		[ProtoMember(1)]
		public string Id { get; set; }
		[ProtoMember(2)]
		public NotificationType Type { get; set; }
		[ProtoMember(3)]
		public DateTime CreatedAt { get; set; }
		[ProtoMember(4)]
		public DateTime? AvailableTo { get; set; }
		[ProtoMember(5)]
		public byte[] Data { get; set; }
	}
}
