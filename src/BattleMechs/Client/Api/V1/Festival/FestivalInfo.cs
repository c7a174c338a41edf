/*
 * Clan progression snapshot: the current step, what the next step needs, the full list of steps
 * and the expansion prices.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Festival
{
	[ProtoContract]
	public class FestivalInfo
	{
		[ProtoMember(1)]
		public ClanLevelProgressionStep CurrentState { get; set; }
		[ProtoMember(2)]
		public ClanLevelProgressionStep NextStateRequirements { get; set; }
		[ProtoMember(3)]
		public List<ClanLevelProgressionStep> Progression { get; set; }
		[ProtoMember(4)]
		public List<ClanExpansionPrice> ExpansionPrices { get; set; }
	}
}
