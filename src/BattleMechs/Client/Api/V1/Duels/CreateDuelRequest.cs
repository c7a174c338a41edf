/*
 * Creates a duel; it has no fields, so it serializes to an empty message.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Duels
{
	[ProtoContract]
	public class CreateDuelRequest
	{
	}
}
