/*
 * Buff shop contract: status update and failure events, an availability flag, stored and active
 * buff collections, and activating, replacing or disabling buffs. It also offers predicate
 * searches over buff info.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Buff;

namespace Game.Core
{
	public interface IBuffShopService
	{
		event Action OnStatusUpdated;
		event Action OnStatusFailed;
		bool IsAvailable { get; }
		Collection<StoredBuff> Stored { get; }
		Collection<ActiveBuff> Active { get; }
		List<BuffInfo> ActiveBuffs { get; }
		void Activate(string id);
		void Replace(string id, string replaceId);
		void DisableAll();
		/// <summary>
		/// Find returns a single BuffInfo and FindAll a list, both selected by the caller's
		/// predicate.
		/// </summary>
		BuffInfo Find(Predicate<BuffInfo> pred);
		List<BuffInfo> FindAll(Predicate<BuffInfo> pred);
	}
}
