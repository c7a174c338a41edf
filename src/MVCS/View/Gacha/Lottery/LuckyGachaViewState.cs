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
		// The monopoly lottery's names for its two stages: before the first move, and moving on.
		ShowNextReward = FirstRun,
		ShowContinue = Run
	}
}
