namespace MVCS.View.Gacha.Lottery
{
	/// <summary>
	/// Stage of a lottery screen.
	/// </summary>
	public enum LuckyGachaViewState
	{
		FirstRun,
		Run,
		ExcludeItems,
		ShowNextReward,
		ShowContinue
	}
}
