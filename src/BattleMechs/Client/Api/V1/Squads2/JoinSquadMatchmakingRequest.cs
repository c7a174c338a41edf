/*
 * Asks the server to start matchmaking for a squad, limited to the listed game modes, as a
 * protobuf message.
 */
using System.Collections.Generic;
using BattleMechs.Client.Api.V1.Matchmaking2;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Squads2
{
	[ProtoContract]
	public class JoinSquadMatchmakingRequest
	{
		[ProtoMember(1)]
		public string SquadId { get; set; }
		[ProtoMember(2)]
		public List<GameMode> AllowedGameModes { get; set; }
	}
}
