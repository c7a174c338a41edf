/*
 * Row wrapper given to the chat list. Data holds the message fields plus the name and system-text
 * state that BaseChatUI patches when profiles arrive and ChatMessageElement caches into.
 */
using System.Collections.Generic;
using GameUI;
using BattleMechs.Client.Api.V1.Players;

public class ChatMessageListItemData : BaseListElementData
{
	public class Data
	{
		public string Id;
		public long Time;
		public string Text;
		public string TextKey;
		public string PlayerName;
		public string PlayerProfileId;
		public bool System;
		public bool ByAdmin;
		public List<string> ResolvedArgs;
		public List<string> Args;
		public bool SysTextInvalidated;
		public string SysText;
	}

	private Data _data;

	public Data data { get; set; }
}
