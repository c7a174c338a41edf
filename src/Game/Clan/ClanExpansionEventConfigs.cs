/*
 * Holds the shared expansion settings awaiter and cached progress operation, each with a
 * five-second window.
 */
using System;
using BattleMechs.Client.Api.V1.Clans;

namespace Game.Clan
{
	public class ClanExpansionEventConfigs
	{
		public const int MinRequiredPackCount = 1;
		
		/// <summary>
		/// Waits, up to five seconds, for the clan controller to report settings loaded, then
		/// yields its expansion settings.
		/// </summary>
		public readonly GenericAwaiter<ClanExpansionSettings> Settings = 
			new GenericAwaiter<ClanExpansionSettings>(() => ClanController.ClanSettings.ExpansionSettings,
				() => ClanController.SettingsLoaded, TimeSpan.FromSeconds(5));

		public readonly ClanExpansionProgress ProgressInfo = new ClanExpansionProgress(TimeSpan.FromSeconds(5));
	}
}
