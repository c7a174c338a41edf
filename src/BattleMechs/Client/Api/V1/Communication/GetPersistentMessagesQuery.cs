/*
 * Asks for stored messages of one channel, optionally limited in count and starting from a given
 * message id.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Communication
{
	[ProtoContract]
	public class GetPersistentMessagesQuery
	{
		[ProtoMember(1)]
		public Channel Channel { get; set; }
		[ProtoMember(2)]
		public int? Limit { get; set; }
		[ProtoMember(3)]
		public string FromId { get; set; }
	}
}
