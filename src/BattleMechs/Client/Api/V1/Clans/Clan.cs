/*
 * Describes one clan as a protobuf-net message: identity, text fields, score and place, owner,
 * activity scores, entry rating and flag. The member numbers are the wire tags, so renumbering any
 * of them breaks reading of existing data.
 */
using BattleMechs.Client.Api.V1.Server;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Clans
{
	[ProtoContract]
	public class Clan
	{
		[ProtoMember(1)]
		public long Id { get; set; }
		[ProtoMember(2)]
		public string Name { get; set; }
		[ProtoMember(3)]
		public string Abbreviation { get; set; }
		[ProtoMember(4)]
		public string Slogan { get; set; }
		[ProtoMember(5)]
		public long Score { get; set; }
		[ProtoMember(6)]
		public long ParticipantsCount { get; set; }
		[ProtoMember(7)]
		public Players.Player Owner { get; set; }
		[ProtoMember(8)]
		public long Place { get; set; }
		/// <summary>
		/// Nullable, so an absent capacity stays null instead of reading as zero.
		/// </summary>
		[ProtoMember(9)]
		public int? Capacity { get; set; }
		[ProtoMember(10)]
		public ActivityScores ActivityScores { get; set; }
		[ProtoMember(11)]
		public int CandidateMinimalRating { get; set; }
		[ProtoMember(12)]
		public string CountryFlag { get; set; }
	}
}
