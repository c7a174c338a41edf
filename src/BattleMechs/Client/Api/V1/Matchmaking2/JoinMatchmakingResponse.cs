/*
 * Optional estimate, in milliseconds, of when matching finishes; null when not given.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Matchmaking2
{
	[ProtoContract]
	public class JoinMatchmakingResponse
	{
		[ProtoMember(1)]
		public long? MillisTillEstimatedMatchingFinish { get; set; }
	}
}
