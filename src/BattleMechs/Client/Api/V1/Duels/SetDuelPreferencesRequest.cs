/*
 * Sets a duel's location and optional game mode: the same two fields as DuelPreferences, sent flat
 * beside the duel id.
 */
using BattleMechs.Client.Api.V1.Matchmaking2;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Duels
{
	[ProtoContract]
	public class SetDuelPreferencesRequest
	{
		[ProtoMember(1)]
		public string DuelId { get; set; }
		[ProtoMember(2)]
		public string Location { get; set; }
		[ProtoMember(3)]
		public GameMode? GameMode { get; set; }
	}
}
