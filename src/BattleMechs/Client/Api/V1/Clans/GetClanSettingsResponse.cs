/*
 * Clan rules returned in one response: prices for creating a clan and changing its name, minimum
 * levels, maximum participant count, minimum search string length, the cap on a player's open
 * requests, validation settings and the expansion window.
 */
using BattleMechs.Client.Message;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Clans
{
	[ProtoContract]
	public class GetClanSettingsResponse
	{
		[ProtoMember(1)]
		public Price ChangeNamePrice { get; set; }
		[ProtoMember(2)]
		public Price CreateClanPrice { get; set; }
		[ProtoMember(3)]
		public int CreateClanMinLevel { get; set; }
		[ProtoMember(4)]
		public int MaxClanParticipantsCount { get; set; }
		[ProtoMember(5)]
		public int MinClanParticipantLevel { get; set; }
		[ProtoMember(6)]
		public int MinSearchStringLength { get; set; }
		[ProtoMember(7)]
		public int PlayerMaxOpenRequests { get; set; }
		[ProtoMember(8)]
		public int PostmatchDetailsAvailableFrom { get; set; }
		[ProtoMember(9)]
		public ClanValidationSettings Validation { get; set; }
		[ProtoMember(10)]
		public ClanExpansionSettings ExpansionSettings { get; set; }
	}
}
