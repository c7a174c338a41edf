/*
 * A division's scoreboard as a list of ScoreboardEntry rows.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Leagues
{
	[ProtoContract]
	public class DivisionScoreboard
	{
		[ProtoMember(1)]
		public List<ScoreboardEntry> Scoreboard { get; set; }
	}
}
