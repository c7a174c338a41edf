/*
 * Summary data for a mech: ids, name, levels, rank, an emptiness flag, equipment slot pairs, and a
 * way to get its actor instance.
 */
using Game.Actor;
using System.Collections.Generic;

namespace Game.Core
{
	public interface ISimpleMechData
	{
		string Id { get; }
		string SkinId { get; }
		string Name { get; }
		int DisplayLevel { get; }
		int Level { get; }
		int Rank { get; }
		bool IsEmpty { get; }
		IActor GetInstance();
		List<BattleMechs.Client.Message.SlotsKeyValuePair> Equipment { get; }
	}
}
