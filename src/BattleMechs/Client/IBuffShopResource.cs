/*
 * Buff shop calls, each returning an RSG promise that resolves to either the whole buff catalogue
 * or the player's buff state after a query, activation, replacement or disable-all.
 */
using BattleMechs.Client.Message;
using BattleMechs.Client.Request;

namespace BattleMechs.Client
{
	public interface IBuffShopResource
	{
		RSG.IPromise<Message.Buff.BuffsInfoMessage> All();
		RSG.IPromise<Message.Buff.PlayerBuffInfoMessage> Status();
		RSG.IPromise<Message.Buff.PlayerBuffInfoMessage> Activate(string buffId);
		RSG.IPromise<Message.Buff.PlayerBuffInfoMessage> Replace(string active, string conflict);
		RSG.IPromise<Message.Buff.PlayerBuffInfoMessage> DisableAll();
	}
}
