/*
 * Empty protobuf contract for a duel player; it has no fields.
 */
using ProtoBuf;

namespace Common.Message.Api.V1.Duels
{
	[ProtoContract]
	public class DuelPlayer
	{
	}
}
