/*
 * Serializable list data for one chat message: a generated GUID id, sender profile id and name,
 * raw text and a server-time stamp. Create fills these for a new message, CreateFromXml rebuilds
 * one through AbstractResource.Deserialize, returning null when the result is not a ChatMessage.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Model.BattleServices;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Model;
using Game.Core;

using GameUI;

[Serializable]
public class ChatMessage : BaseListElementData
{
	#region Data
	public string Id;
	public string RawMessage;
	public string Name;
	public string ProfileId;
	public long Time;
	#endregion

	#region Ctor
	protected ChatMessage() { }
	public static ChatMessage Create(string profileId, string name, string message)
	{
		return new ChatMessage()
		{
			Id = Guid.NewGuid().ToString(),
			ProfileId = profileId,
			Name = name,
			RawMessage = message,
			Time = ServerTimeUtils.currentServerTime
		};
	}
	#endregion

	#region Save/Load
	public static ChatMessage CreateFromXml(string profileId, string xmlString)
	{
		ChatMessage message = AbstractResource.Deserialize<ChatMessage>(xmlString) as ChatMessage;
		if (message == null)
			return null;

		return message;
	}

	/// <summary>
	/// Two messages are equal when their Ids match; other fields are ignored.
	/// </summary>
	public virtual bool Equals(ChatMessage other)
	{
		return this.Id.Equals(other.Id);
	}
	#endregion
}
