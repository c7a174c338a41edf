/*
 * Pairs one GameMode with the list of location strings offered for it.
 */
using System.Collections.Generic;
using BattleMechs.Client.Api.V1.Matchmaking2;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Duels
{
	[ProtoContract]
	public class GameModeLocations
	{
		[ProtoMember(1)]
		public GameMode GameMode { get; set; }
		[ProtoMember(2)]
		public List<string> Location { get; set; }
	}
}
