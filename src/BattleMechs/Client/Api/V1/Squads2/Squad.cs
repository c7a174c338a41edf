/*
 * Describes a squad's state as a protobuf message: its ordered slots, the game room, matchmaking
 * timing and the allowed game modes. Each slot is a Slot subtype. protobuf-net writes the subtype
 * under ProtoInclude tag 10 to 14, so the concrete class comes back after a round trip.
 */
using System.Collections.Generic;
using BattleMechs.Client.Api.V1.Matchmaking2;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Squads2
{
	[ProtoContract]
	public class Squad
	{
		/// <summary>
		/// The first slot is the leader's.
		/// </summary>
		[ProtoMember(1)]
		public List<Slot> Slots { get; set; }
		[ProtoMember(2)]
		public GameRoomInfo InGame { get; set; }
		/// <summary>
		/// Nullable, so an unknown timing value stays distinct from zero, and a null value is not
		/// written.
		/// </summary>
		[ProtoMember(3)]
		public long? MillisSinceMatchingStart { get; set; }
		[ProtoMember(4)]
		public long? MillisTillEstimatedMatchingFinish { get; set; }
		[ProtoMember(5)]
		public List<GameMode> MatchingAllowedGameModes { get; set; }

		/// <summary>
		/// One place in a squad; its concrete type tells the state of the place.
		/// </summary>
		[ProtoContract]
		[ProtoInclude(10, typeof(PendingInvite))]
		[ProtoInclude(11, typeof(RejectedInvite))]
		[ProtoInclude(12, typeof(ExpiredInvite))]
		[ProtoInclude(13, typeof(OnlineMember))]
		[ProtoInclude(14, typeof(OfflineMember))]
		public class Slot
		{
			/// <summary>
			/// Field 1 here and field 1 in each subtype sit in separate nested messages, so they do
			/// not clash. Subtype tags start at 10 so they stay clear of this field.
			/// </summary>
			[ProtoMember(1)]
			public string PlayerId { get; set; }
		}

		[ProtoContract]
		public class PendingInvite : Slot
		{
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
