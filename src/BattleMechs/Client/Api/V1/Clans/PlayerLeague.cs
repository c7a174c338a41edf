/*
 * A player's league standing: the division in short form, legendary trophy count and scores as a
 * long.
 */
using BattleMechs.Client.Api.V1.Leagues;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Clans
{
	[ProtoContract]
	public class PlayerLeague
	{
		[ProtoMember(1)]
		public DivisionLite Division { get; set; }
		[ProtoMember(2)]
		public int LegendaryTrophies { get; set; }
		[ProtoMember(3)]
		public long Scores { get; set; }
	}
}
