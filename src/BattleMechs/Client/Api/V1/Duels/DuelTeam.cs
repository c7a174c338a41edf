/*
 * One side of a duel: leader id, ready flag, win count and a list of slots. Slots are written
 * polymorphically, with protobuf-net tagging each subtype by its include number, from 10 for
 * PendingInvite to 14 for OfflineMember. Those numbers must stay fixed for existing data to read
 * back, and they must not reuse tag 1, which Slot's own PlayerId holds.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Duels
{
	[ProtoContract]
	public class DuelTeam
	{
		[ProtoMember(1)]
		public string LeaderId { get; set; }
		[ProtoMember(2)]
		public bool Ready { get; set; }
		[ProtoMember(3)]
		public int WinCount { get; set; }
		[ProtoMember(4)]
		public List<Slot> Slots { get; set; }

		/// <summary>
		/// One place in a team; its concrete type tells the state of the place.
		/// </summary>
		[ProtoContract]
		[ProtoInclude(10, typeof(PendingInvite))]
		[ProtoInclude(11, typeof(RejectedInvite))]
		[ProtoInclude(12, typeof(ExpiredInvite))]
		[ProtoInclude(13, typeof(OnlineMember))]
		[ProtoInclude(14, typeof(OfflineMember))]
		public class Slot
		{
			[ProtoMember(1)]
			public string PlayerId { get; set; }
		}

		[ProtoContract]
		public class PendingInvite : Slot
		{
			/// <summary>
			/// Tag 1 does not collide with Slot's tag 1, because protobuf-net writes each subtype's
			/// own fields inside a nested message under its include tag.
			/// </summary>
			[ProtoMember(1)]
			public long MillisTillExpiration { get; set; }
		}

		[ProtoContract]
		public class RejectedInvite : Slot
		{
			[ProtoMember(1)]
			public InviteRejectionReason Reason { get; set; }
		}

		[ProtoContract]
		public class ExpiredInvite : Slot
		{
		}

		[ProtoContract]
		public class OnlineMember : Slot
		{
			[ProtoMember(1)]
			public bool InGame { get; set; }
		}

		[ProtoContract]
		public class OfflineMember : Slot
		{
			[ProtoMember(1)]
			public bool InGame { get; set; }
		}
	}
}
