using System.Collections.Generic;
using ProtoBuf;

namespace BattleMechs.Client.Api.V1.Communication
{
	/// <summary>
	/// A chat message on a channel: a player's text, or a system text (a localization key with
	/// its arguments).
	/// </summary>
	[ProtoContract]
	public class TextMessage
	{
		[ProtoMember(1)]
		public Channel Channel { get; set; }
		[ProtoMember(2)]
		public string SenderId { get; set; }
		[ProtoMember(3)]
		public string Text { get; set; }
		[ProtoMember(4)]
		public string TextKey { get; set; }
		[ProtoMember(5)]
		public List<string> Args { get; set; }
		[ProtoMember(6)]
		public bool ByAdmin { get; set; }
	}
}
