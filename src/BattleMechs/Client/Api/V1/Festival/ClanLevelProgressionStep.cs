/*
 * One progression step, pairing an experience amount with a clan capacity.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Festival
{
	[ProtoContract]
	public class ClanLevelProgressionStep
	{
		[ProtoMember(1)]
		public int Exp { get; set; }
		[ProtoMember(2)]
		public int Capacity { get; set; }
	}
}
