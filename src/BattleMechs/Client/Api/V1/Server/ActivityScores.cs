/*
 * Three activity counters: previous week, current week and a seven-day score.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Server
{
	[ProtoContract]
	public class ActivityScores
	{
		[ProtoMember(1)]
		public int PreviousWeekScores { get; set; }
		[ProtoMember(2)]
		public int CurrentWeekScores { get; set; }
		[ProtoMember(3)]
		public int SevenDaysScores { get; set; }
	}
}
