/*
 * Player profiles with a separately sent Total, which need not equal Players.Count.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Clans
{
	[ProtoContract]
	public class GetPlayersResponse
	{
		[ProtoMember(1)]
		public List<PlayerProfile> Players { get; set; }
		[ProtoMember(2)]
		public int Total { get; set; }
	}
}
