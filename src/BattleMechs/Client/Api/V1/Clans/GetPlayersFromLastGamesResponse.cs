/*
 * Lists players from recent battles, each with clan data and a Teammate flag.
 */
using System.Collections.Generic;
using BattleMechs.Client.Api.V1.Players;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Clans
{
	[ProtoContract]
	public class GetPlayersFromLastGamesResponse
	{
		[ProtoMember(1)]
		public List<PlayerFromLastBattle> Players { get; set; }
	}
}
