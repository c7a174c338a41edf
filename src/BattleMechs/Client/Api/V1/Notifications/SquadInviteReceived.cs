/*
 * Squad invite notice shaped like the duel invite notices but keyed by SquadId: master server
 * address and port, responsible id, ActualTo, invite id, client version and store.
 */
using System;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Notifications
{
	[ProtoContract]
	public class SquadInviteReceived
	{
		[ProtoMember(1)]
		public string SquadId { get; set; }
		[ProtoMember(2)]
		public string MasterServerAddress { get; set; }
		[ProtoMember(3)]
		public int MasterServerPort { get; set; }
		[ProtoMember(4)]
		public string ResponsibleId { get; set; }
		[ProtoMember(5)]
		public DateTime ActualTo { get; set; }
		[ProtoMember(6)]
		public string InviteId { get; set; }
		[ProtoMember(7)]
		public string ClientVersion { get; set; }
		[ProtoMember(8)]
		public string Store { get; set; }
	}
}
