/*
 * Season-end data: the division held last season, the reward transaction and the time the current
 * season ends.
 */
using System;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Leagues
{
	[ProtoContract]
	public class EndSeasonTransaction
	{
		[ProtoMember(1)]
		public DivisionInfo PreviousSeasonDivision { get; set; }
		[ProtoMember(2)]
		public SeasonRewardTransaction Transaction { get; set; }
		[ProtoMember(3)]
		public DateTime CurrentSeasonEndAt { get; set; }
	}
}
