/*
 * Networked match: adds a match id, server address, connection flag and event, and network
 * statistics to IMatch.
 */
using System;
using BattleMechs.Client.Api.V1.Matchmaking2;

namespace Game.Match
{
	public interface INetworkMatch : IMatch
	{
		string MatchId { get; set; }
		string serverAddress { get; set; }
		bool isConnected { get; }
		event Action ConnectedEvent;
		NetworkMatchStats MatchStats { get; }
	}
}
