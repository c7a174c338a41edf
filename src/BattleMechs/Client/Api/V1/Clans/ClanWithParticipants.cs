/*
 * Clan message that carries the full participant list, one ClanParticipant per entry, in place of
 * a single owner. The same tag numbers mean different fields here and in Clan (tag 6 is a count
 * there and a list here), so a message of one cannot be read as the other.
 */
using System.Collections.Generic;
using BattleMechs.Client.Api.V1.Server;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Clans
{
	[ProtoContract]
	public class ClanWithParticipants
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
		public List<ClanParticipant> Participants { get; set; }
		[ProtoMember(7)]
		public long Place { get; set; }
		[ProtoMember(8)]
		public int? Capacity { get; set; }
		[ProtoMember(9)]
		public ActivityScores ActivityScores { get; set; }
		[ProtoMember(10)]
		public int CandidateMinimalRating { get; set; }
		[ProtoMember(11)]
		public string CountryFlag { get; set; }
		/// <summary>
		/// Nullable, so null means the flag was not sent.
		/// </summary>
		[ProtoMember(12)]
		public bool? HideAtRecomenndedClans { get; set; }
	}
}
