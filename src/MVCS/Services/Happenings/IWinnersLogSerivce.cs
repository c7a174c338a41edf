namespace MVCS.Services.Happenings
{
	/// <summary>
	/// The log of rare drops won by players, shown by happening preset.
	/// </summary>
	public interface IWinnersLogSerivce
	{
		WinnersLogUpdated WinnersLogUpdated { get; }

		bool HasNext(HappeningPreset.Type presetMask);

		WinnerLogItem GetNext(HappeningPreset.Type presetMask);
	}
}
