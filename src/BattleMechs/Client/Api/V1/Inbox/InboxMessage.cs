/*
 * One inbox entry: id, type as a string, creation time, an optional AvailbaleTo time and the data
 * as a string.
 */
using System;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Inbox
{
	[ProtoContract]
	public class InboxMessage
	{
		[ProtoMember(1)]
		public string Id { get; set; }
		[ProtoMember(2)]
		public string Type { get; set; }
		[ProtoMember(3)]
		public DateTime CreatedAt { get; set; }
		[ProtoMember(4)]
		public DateTime? AvailbaleTo { get; set; }
		[ProtoMember(5)]
		public string Data { get; set; }
	}
}
