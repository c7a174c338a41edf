/*
 * Sends one text message to the given channel.
 */
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Communication
{
	[ProtoContract]
	public class PublishChatMessageCommand
	{
		[ProtoMember(1)]
		public Channel Channel { get; set; }
		[ProtoMember(2)]
		public string Message { get; set; }
	}
}
