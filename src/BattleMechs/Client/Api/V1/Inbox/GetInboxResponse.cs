/*
 * Inbox reply with no fields, so it serializes as an empty message.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Inbox
{
	[ProtoContract]
	public class GetInboxResponse
	{
	}
}
