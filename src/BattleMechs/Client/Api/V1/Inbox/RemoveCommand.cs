/*
 * Removes the inbox messages whose ids are listed.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Inbox
{
	[ProtoContract]
	public class RemoveCommand
	{
		[ProtoMember(1)]
		public List<string> MessagesIds { get; set; }
	}
}
