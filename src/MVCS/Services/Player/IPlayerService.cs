/*
 * Exposes the loaded player's data: a load flag, custom params, level, the full player record and
 * a settable list of festival infos.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Festival;

namespace MVCS.Services.Player
{
	/// <summary>
	/// The loaded player's data.
	/// </summary>
	public interface IPlayerService
	{
		bool IsLoaded { get; }

		CustomParamsMessage CustomParams { get; }

		int Level { get; }

		FullPlayer FullPlayerData { get; }

		List<FestivalInfoMessage> FestivalInfos { get; set; }
	}
}
