/*
 * Copies the display and scheduling fields of a GarageBadgeMessage into one object. It parses the
 * preset type from its string form and builds the date range from the message's from and to times.
 * All fields except DateRange are readonly, so each Apply on a Happening creates a new snapshot.
 */
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha;
using Solvovel.App.Utils;

namespace MVCS.Services.Happenings.Containers
{
	public class HappeningSettings
	{
		public readonly string Id;
		public Range<long> DateRange;

		public readonly string EntryPoint;

		public readonly HappeningPreset.Type PresetType;

		public readonly ExternalLinks LinkSettings;

		public readonly bool HasBadge;
		public readonly bool HighlightEntryPoint;
		public readonly int MinLevel;
		public readonly bool ShowTimer;

		public HappeningSettings(GarageBadgeMessage gachaParamsMessage)
		{
			EntryPoint = gachaParamsMessage.EntryPoint;
			// HappeningFactory switches on this parsed type to choose the happening class.
			PresetType = HappeningPreset.FromString(gachaParamsMessage.GachaPresetType);
			LinkSettings = gachaParamsMessage.ExternalLinks;
			HasBadge = gachaParamsMessage.BadgeValue;
			HighlightEntryPoint = gachaParamsMessage.HighlightEntryPoint;
			Id = gachaParamsMessage.Id;
			MinLevel = gachaParamsMessage.MinLevel;
			DateRange = new Range<long>(gachaParamsMessage.DateRangeWithId.fromTime, gachaParamsMessage.DateRangeWithId.toTime);
			ShowTimer = gachaParamsMessage.IsTimerOn;
		}
	}
}
