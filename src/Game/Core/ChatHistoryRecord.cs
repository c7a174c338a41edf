using System.Collections.Generic;

namespace Game.Core
{
	/// <summary>
	/// One message of a chat's history, as kept in the chat's file: a player's text, or a system
	/// text (TextKey with Args, the first of which may be a player id).
	/// </summary>
	public class ChatHistoryRecord
	{
		public string Id;
		/// <summary>Server time of the message, in milliseconds since 1970-01-01.</summary>
		public long Time;
		public string ProfileId;
		public string Text;
		public string TextKey;
		public List<string> Args;
		public bool System;
		public bool ByAdmin;
	}
}
