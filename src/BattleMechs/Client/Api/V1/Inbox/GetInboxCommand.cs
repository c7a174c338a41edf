/*
 * Inbox query with an optional limit, a starting message id and a date range. Each field is
 * nullable and left out of the message when null.
 */
using System;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Inbox
{
	[ProtoContract]
	public class GetInboxCommand
	{
		[ProtoMember(1)]
		public int? Limit { get; set; }
		[ProtoMember(2)]
		public string FromMessageId { get; set; }
		[ProtoMember(3)]
		public DateTime? FromDate { get; set; }
		[ProtoMember(4)]
		public DateTime? ToDate { get; set; }
	}
}
