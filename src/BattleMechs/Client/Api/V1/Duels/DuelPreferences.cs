/*
 * Chosen location and game mode; GameMode is nullable, so it can be left out entirely.
 */
using BattleMechs.Client.Api.V1.Matchmaking2;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Duels
{
	[ProtoContract]
	public class DuelPreferences
	{
		[ProtoMember(1)]
		public string Location { get; set; }
		[ProtoMember(2)]
		public GameMode? GameMode { get; set; }
	}
}
